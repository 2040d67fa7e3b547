/*
 * A request that carries an achievement id and value to "integration/achievement". Its JSON has
 * the same shape as the other requests: a "_t" tag, id left out when it is null, and value written
 * as a long.
 */
using Boomlagoon.JSON;

/// <summary>
/// Unlocks (or advances to value) an achievement of the player on the server.
/// </summary>
public class UnlockAchievementRequest : Request
{
	public string id;
	public int value;

	public UnlockAchievementRequest() {}

	public UnlockAchievementRequest(string id, int value)
	{
		this.id = id;
		this.value = value;
	}

	public static UnlockAchievementRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		// The long from GetLong is cast to int, so a number outside the int range wraps.
		return new UnlockAchievementRequest(source.GetString("id"), (int)source.GetLong("value"));
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"UnlockAchievementRequest");
		if (id != null) json.Add("id", id);
		json.Add("value", (long)value);
		return json;
	}

	public override string url { get { return "integration/achievement"; } }
}
