using Boomlagoon.JSON;


/// <summary>
/// Request to check the game of a player by token.
/// </summary>
public class CheckGame : Request {
    /// <summary>
    /// Appended to the request path as is; a null token yields "game/player/".
    /// </summary>
    public string playerToken;

    /// <summary>
    /// Request constructor.
    /// </summary>
    public CheckGame () {
    }

    public static CheckGame Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static CheckGame DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        CheckGame obj = new CheckGame();

        obj.playerToken = source.GetString("playerToken");

        return obj;
    }

    public override string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        JsonObject jsonCheckGame = new JsonObject();

        jsonCheckGame.Add("_t", "CheckGame");
        if (playerToken != null) {
            jsonCheckGame.Add("playerToken", playerToken);
        }
        return jsonCheckGame;
    }

	/// <summary>
	/// Should return the url.
	/// </summary>
	/// <returns>The URL.</returns>
	public override string url {
		get {
			// The token becomes part of the path rather than the JSON body.
			return "game/player/" + playerToken;
		}
	}

}
