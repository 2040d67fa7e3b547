using Boomlagoon.JSON;


/// <summary>
/// Request to deny a duel invite.
/// </summary>
public class DuelDeny : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public DuelDeny () {
    }

    public static DuelDeny Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static DuelDeny DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        DuelDeny obj = new DuelDeny();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    /// <summary>
    /// Body holds only the "_t" tag; the endpoint alone identifies the action.
    /// </summary>
    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "DuelDeny"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/duel/deny";
		}
	}
}
