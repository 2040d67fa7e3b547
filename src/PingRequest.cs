/*
 * A request with no fields for the ping url, whose JSON form holds only the "_t" tag
 * "PingRequest".
 */
using Boomlagoon.JSON;

public class PingRequest : Request
{
	public PingRequest() {}

	public static PingRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Any non-null object yields a new PingRequest; no keys are read.
	/// </summary>
	public static PingRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new PingRequest {};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		// The single "_t" entry is added with a collection initializer.
		JsonObject json = new JsonObject
		{
			{ "_t", (JSONValue)"PingRequest" }
		};
		return json;
	}

	public override string url { get { return "ping"; } }
}
