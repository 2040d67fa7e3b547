/*
 * A request with no fields for account/playerInfo, whose JSON form holds only the "_t" tag
 * "PlayerInfoRequest".
 */
using Boomlagoon.JSON;

public class PlayerInfoRequest : Request
{
	public PlayerInfoRequest() {}

	public static PlayerInfoRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Nothing is read from the object; a non-null input yields a new empty request.
	/// </summary>
	public static PlayerInfoRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new PlayerInfoRequest {};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		// The only entry written is the "_t" type tag.
		JsonObject json = new JsonObject
		{
			{ "_t", (JSONValue)"PlayerInfoRequest" }
		};
		return json;
	}

	public override string url { get { return "account/playerInfo"; } }

}
