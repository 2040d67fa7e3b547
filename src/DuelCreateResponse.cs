/*
 * Reads a duel creation reply's success flag from JSON; null JSON gives null.
 */
using Boomlagoon.JSON;

public class DuelCreateResponse
{
	public bool success;

	public static DuelCreateResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelCreateResponse { success = source.GetBoolean("success") };
	}
}
