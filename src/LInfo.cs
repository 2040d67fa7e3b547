using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The lobby list: the game servers (s) a device may pick from.
/// </summary>
public class LInfo
{
	public List<HostInfo> s = new List<HostInfo>();

	public static LInfo Deserialize(string text)
	{
		return DeserializeJson(JsonObject.Parse(text));
	}

	public static LInfo DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		LInfo info = new LInfo();
		JSONArray hosts = source.GetArray("s");
		if (hosts != null)
		{
			foreach (JSONValue item in hosts)
			{
				HostInfo host = HostInfo.DeserializeJson(item.Obj);
				if (host != null && !string.IsNullOrEmpty(host.url)) info.s.Add(host);
			}
		}
		return info;
	}
}
