using Boomlagoon.JSON;

/// <summary>
/// One balance of the wealth reply: the WealthType name, the amount and the seconds until the next
/// income (lives).
/// </summary>
public class W
{
	public string type;
	public int balance;
	public long secondsTillNext;

	public static W DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new W
		{
			type = source.GetString("type"),
			balance = (int)source.GetLong("balance"),
			secondsTillNext = source.GetLong("secondsTillNext")
		};
	}
}
