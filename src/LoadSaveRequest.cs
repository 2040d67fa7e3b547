/*
 * Represents the save-load call, which carries no parameters. Its JSON is only the "_t" tag, and
 * url gives the relative path.
 */
using Boomlagoon.JSON;


/// <summary>
/// Save load request.
/// </summary>
public class LoadSaveRequest : Request {
    /// <summary>
    /// Request constructor.
    /// </summary>
    public LoadSaveRequest () {
    }

    public static LoadSaveRequest Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// A null source gives null; any other object, whatever its keys, yields a fresh empty request.
    /// </summary>
    public static LoadSaveRequest DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        LoadSaveRequest obj = new LoadSaveRequest();

        return obj;
    }
    

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        return new JsonObject() {
            {"_t", "LoadSaveRequest"}
        };
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "save/load";
		}
	}
}
