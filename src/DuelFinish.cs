using Boomlagoon.JSON;


/// <summary>
/// Request to finish a duel. 
/// </summary>
public class DuelFinish : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public DuelFinish () {
    }

    public static DuelFinish Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Carries no fields, so the result is just a new instance for any non-null source.
    /// </summary>
    public static DuelFinish DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        DuelFinish obj = new DuelFinish();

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
            {"_t", "DuelFinish"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "integration/duel/finish";
		}
	}
}
