/*
 * Describes a game server's session and host player and converts it to and from JSON. Strings and
 * the rank are copied directly. The three enum fields travel as their names, passed through
 * Utils.EncodeNonAsciiCharacters on output and Utils.DecodeEncodedNonAsciiCharacters on input.
 * CreateGameInfo turns a description into a FriendInfo.
 */
using Boomlagoon.JSON;

public class GameServerDescription {
    /// <summary>
    /// Name of the current location.
    /// </summary>
    public string Scene;

    /// <summary>
    /// Type of the current multiplayer session.
    /// </summary>
    public MultiplayerKind MultiplayerKind;
    
    /// <summary>
    /// Player type.
    /// </summary>
    public Race ServerPlayerRace;
    
    /// <summary>
    /// Player name.
    /// </summary>
    public string ServerPlayerName;
    
    /// <summary>
    /// Player level.
    /// </summary>
    public int ServerPlayerRank;
    
    /// <summary>
    /// Last checked connection with multiplayer server for this game server.
    /// </summary>
    public UnityEngine.ConnectionTesterStatus ServerConnection;
    
    /// <summary>
    /// URL of player's avatar.
    /// </summary>
    public string ServerPlayerPhoto;

    public GameServerDescription ()
	{
    }

    public static GameServerDescription Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static GameServerDescription DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        GameServerDescription obj = new GameServerDescription();

        obj.Scene = source.GetString("Scene");

        // Each enum starts at a default (None here) and keeps it when the decoded text is empty or
        // when reading or parsing throws; the exception is only logged. Enum.Parse is
        // case-sensitive in this form, so "none" in place of "None" fails and falls back to the
        // default.
        obj.MultiplayerKind = MultiplayerKind.None;
        try {
            string multiplayerKindStr = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("MultiplayerKind"));
            if (multiplayerKindStr != string.Empty)
                obj.MultiplayerKind = (MultiplayerKind) System.Enum.Parse(typeof(MultiplayerKind), multiplayerKindStr);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Enum parse error " + ex);
        }

        obj.ServerPlayerRace = Race.None;
        try {
            string serverPlayerRaceStr = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("ServerPlayerRace"));
            if (serverPlayerRaceStr != string.Empty)
                obj.ServerPlayerRace = (Race) System.Enum.Parse(typeof(Race), serverPlayerRaceStr);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Enum parse error " + ex);
        }

        obj.ServerPlayerName = source.GetString("ServerPlayerName");

        // GetLong is narrowed to int without a range check. A rank that fits in int, such as 42,
        // is kept as is, while a larger value wraps in the default unchecked context.
        obj.ServerPlayerRank = (int) source.GetLong("ServerPlayerRank");

        // default gives the enum member whose underlying value is 0.
        obj.ServerConnection = default(UnityEngine.ConnectionTesterStatus);
        try {
            string serverConnectionStr = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("ServerConnection"));
            if (serverConnectionStr != string.Empty)
                obj.ServerConnection = (UnityEngine.ConnectionTesterStatus) System.Enum.Parse(typeof(UnityEngine.ConnectionTesterStatus), serverConnectionStr);
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Enum parse error " + ex);
        }
        
        obj.ServerPlayerPhoto = source.GetString("ServerPlayerPhoto");
        
        return obj;
    }


    public string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        JsonObject jsonGameServerDescription = new JsonObject();

        jsonGameServerDescription.Add("_t", "GameServerDescription");
        if (Scene != null) {
            jsonGameServerDescription.Add("Scene", Scene);
        }

        // Enum fields are always written, even at their defaults. The reader therefore sees names
        // such as None and parses them back to the same values.
        jsonGameServerDescription.Add("MultiplayerKind", Utils.EncodeNonAsciiCharacters(this.MultiplayerKind.ToString()));
        jsonGameServerDescription.Add("ServerPlayerRace", Utils.EncodeNonAsciiCharacters(this.ServerPlayerRace.ToString()));
        if (ServerPlayerName != null) {
            jsonGameServerDescription.Add("ServerPlayerName", ServerPlayerName);
        }
        // A rank of 0 is omitted, just as null strings are.
        if (ServerPlayerRank != default(int)) {
            jsonGameServerDescription.Add("ServerPlayerRank", ServerPlayerRank);
        }
        jsonGameServerDescription.Add("ServerConnection", Utils.EncodeNonAsciiCharacters(this.ServerConnection.ToString()));
        if (ServerPlayerPhoto != null) {
            jsonGameServerDescription.Add("ServerPlayerPhoto", ServerPlayerPhoto);
        }
        return jsonGameServerDescription;
    }

    /// <summary>
    /// Copies only the player name, photo and rank. The rank becomes the rating of the nested
    /// FriendInfoResponse, which also gets the name. Scene and the enum fields are not carried
    /// over.
    /// </summary>
    internal FriendInfo CreateGameInfo()
    {
        return new FriendInfo()
        {
            name = this.ServerPlayerName,
            photo = this.ServerPlayerPhoto,
            friendInfoResponse = new FriendInfoResponse(){ rating = ServerPlayerRank, name = ServerPlayerName }
        };
    }
}
