using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// A batch of statistics events filed under one path, as the statistics reporter sends it.
/// </summary>
public class GameUpdate
{
	public string path;
	public string deviceId;
	public string version;
	public List<GameStat> stats;

	public GameUpdate(string path, List<GameStat> stats)
	{
		this.path = path;
		this.stats = stats;
		deviceId = GlobalSetup.DeviceID;
		version = GlobalSetup.GameVersion;
	}

	public string Serialize()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GameUpdate");
		if (path != null) json.Add("path", path);
		if (deviceId != null) json.Add("deviceId", deviceId);
		if (version != null) json.Add("version", version);
		JSONArray array = new JSONArray();
		foreach (GameStat stat in stats)
		{
			array.Add(stat.SerializeJson());
		}
		json.Add("stats", array);
		return json.ToString();
	}
}
