/*
 * Represents the save-info call with no parameters. Serialization yields only the type tag, and
 * url names the relative endpoint.
 */
using Boomlagoon.JSON;


/// <summary>
/// Save info request.
/// </summary>
public class SaveInfoRequest : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public SaveInfoRequest () {
    }

    public static SaveInfoRequest Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Nothing is read from source, so only the null check affects the result: null in, null out,
    /// otherwise a new instance.
    /// </summary>
    public static SaveInfoRequest DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        SaveInfoRequest obj = new SaveInfoRequest();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "SaveInfoRequest"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "save/info";
		}
	}
}
