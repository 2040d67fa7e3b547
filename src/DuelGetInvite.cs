using Boomlagoon.JSON;


/// <summary>
/// Request to get pending duel invites. 
/// </summary>
public class DuelGetInvite : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public DuelGetInvite () {
    }

    public static DuelGetInvite Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static DuelGetInvite DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        DuelGetInvite obj = new DuelGetInvite();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    /// <summary>
    /// Body holds only the "_t" tag; the endpoint alone identifies the invite query.
    /// </summary>
    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "DuelGetInvite"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/duel/invite";
		}
	}
}
