/*
 * Asks integration/friendInfo about one user, identified by a uid and a source string, and
 * converts the request to and from JSON tagged "GetFriendInfoRequest".
 */
using System.Text;
using Boomlagoon.JSON;

public class GetFriendInfoRequest : Request
{
	public string uid;
	public string source;

	public GetFriendInfoRequest(string uid, string source)
	{
		this.uid = uid;
		this.source = source;
	}

	public GetFriendInfoRequest() {}

	public static GetFriendInfoRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// The parameter is named source like the field: inside the initializer, the left-hand source
	/// is the new object's field and the right-hand source is the JSON parameter.
	/// </summary>
	public static GetFriendInfoRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new GetFriendInfoRequest
		{ 
			uid = source.GetString("uid"), 
			source = source.GetString("source")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GetFriendInfoRequest");
		// Null strings are omitted, so an unset uid or source produces no key.
		if(uid != null) json.Add("uid", uid);
		if(source != null) json.Add("source", source);
		return json;
	}

	public override string url { get { return "integration/friendInfo"; } }

}
