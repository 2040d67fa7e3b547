using Boomlagoon.JSON;


/// <summary>
/// Request to cancel pending challenge. 
/// </summary>
public class DuelCancel : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public DuelCancel () {
    }

    public static DuelCancel Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static DuelCancel DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        DuelCancel obj = new DuelCancel();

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
            {"_t", "DuelCancel"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/duel/cancel";
		}
	}
}
