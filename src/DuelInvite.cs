using Boomlagoon.JSON;

/// <summary>
/// A pending duel invitation: who invites (uid), from where and with which network protocol.
/// </summary>
public class DuelInvite
{
	public string uid;
	public string ip;
	public int protocolVersion;

	public static DuelInvite DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelInvite
		{
			uid = source.GetString("uid"),
			ip = source.GetString("ip"),
			protocolVersion = (int)source.GetLong("protocolVersion")
		};
	}
}
