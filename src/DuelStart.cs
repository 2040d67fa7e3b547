using Boomlagoon.JSON;


/// <summary>
/// Request to start a duel.
/// </summary>
public class DuelStart : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public DuelStart () {
    }

    public static DuelStart Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static DuelStart DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        DuelStart obj = new DuelStart();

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
            {"_t", "DuelStart"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/duel/start";
		}
	}
}
