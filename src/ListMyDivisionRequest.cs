using Boomlagoon.JSON;


/// <summary>
/// Request for the members of the player's division.
/// </summary>
public class ListMyDivisionRequest : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public ListMyDivisionRequest () {
    }

    public static ListMyDivisionRequest Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static ListMyDivisionRequest DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        ListMyDivisionRequest obj = new ListMyDivisionRequest();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    /// <summary>
    /// Body holds only the "_t" tag; the endpoint alone selects the division list.
    /// </summary>
    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "ListMyDivisionRequest"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "game/divisionMembers";
		}
	}
}
