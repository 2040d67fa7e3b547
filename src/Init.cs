/*
 * Carries six string parameters for the server's init call, round-trips them through a JSON object
 * tagged "Init", and points the call at the relative path given by url.
 */
using Boomlagoon.JSON;


/// <summary>
/// Init game server API method.
/// </summary>
public class Init : Request {
    public string uid;
    public string nick;
    public string authType;
    public string gameName;
    public string version;
    public string ip;

    public Init () {
    }

    /// <summary>
    /// Values are stored as given; nothing is validated or trimmed.
    /// </summary>
    public Init(string uid, string nick, string authType, string gameName, string version, string ip) {
        this.uid = uid;
        this.nick = nick;
        this.authType = authType;
        this.gameName = gameName;
        this.version = version;
        this.ip = ip;
    }

    public static Init Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// The GetString calls must stay in the constructor's parameter order. All six are strings, so
    /// swapping two still compiles and silently exchanges the values.
    /// </summary>
    public static Init DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        return new Init(
            source.GetString("uid"),
            source.GetString("nick"),
            source.GetString("authType"),
            source.GetString("gameName"),
            source.GetString("version"),
            source.GetString("ip")
        );
    }

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    /// <summary>
    /// Each null field is omitted, so a fresh Init() serializes to just the type tag.
    /// </summary>
    public JsonObject SerializeJson () {
        JsonObject jsonInit = new JsonObject();

        jsonInit.Add("_t", "Init");
        if (uid != null) {
            jsonInit.Add("uid", uid);
        }
        if (nick != null) {
            jsonInit.Add("nick", nick);
        }
        if (authType != null) {
            jsonInit.Add("authType", authType);
        }
        if (gameName != null) {
            jsonInit.Add("gameName", gameName);
        }
        if (version != null) {
            jsonInit.Add("version", version);
        }
        if (ip != null) {
            jsonInit.Add("ip", ip);
        }
        return jsonInit;
    }

	/// <summary>
	/// Should return the url
	/// </summary>
	/// <returns>The URL</returns>
	public override string url {
		get {
			return "init";
		}
	}
}
