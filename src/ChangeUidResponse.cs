/*
 * Reads a UID change reply's success flag from JSON; null JSON gives null.
 */
using Boomlagoon.JSON;

public class ChangeUidResponse
{
	public bool success;

	public static ChangeUidResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new ChangeUidResponse { success = source.GetBoolean("success") };
	}
}
