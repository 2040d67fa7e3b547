using Boomlagoon.JSON;

/// <summary>
/// One game server of the lobby list: its base address, to which "/rest/" is added.
/// </summary>
public class HostInfo
{
	public string url;

	public static HostInfo DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new HostInfo { url = source.GetString("url") };
	}
}
