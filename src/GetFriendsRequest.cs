using Boomlagoon.JSON;


/// <summary>
/// Request for getting player's friends list.
/// </summary>
public class GetFriendsRequest : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public GetFriendsRequest () {
    }

    public static GetFriendsRequest Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static GetFriendsRequest DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        GetFriendsRequest obj = new GetFriendsRequest();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    /// <summary>
    /// Body holds only the "_t" tag; the endpoint alone identifies the friends request.
    /// </summary>
    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "GetFriendsRequest"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/getFriends";
		}
	}
}
