/*
 * A request with no fields for integration/isFriendsOnline, whose JSON form holds only the "_t"
 * tag "IsFriendsOnlineRequest".
 */
using Boomlagoon.JSON;

public class IsFriendsOnlineRequest : Request
{
	public IsFriendsOnlineRequest() {}

	public static IsFriendsOnlineRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Nothing is read from the object; any non-null input yields a new empty request.
	/// </summary>
	public static IsFriendsOnlineRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new IsFriendsOnlineRequest {};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		// A collection initializer adds the single "_t" entry.
		JsonObject json = new JsonObject
		{
			{ "_t", (JSONValue)"IsFriendsOnlineRequest" }
		};
		return json;
	}

	public override string url { get { return "integration/isFriendsOnline"; } }
}
