/*
 * Builds the game/play request, which asks for a game of a given type with a friend, and moves it
 * between its public fields and a JSON object tagged "AskForGameRequest" under "_t".
 */
using System.Text;
using Boomlagoon.JSON;

public class AskForGameRequest : Request
{
	public string gameType;
	public string friendEmail;
	public string ip;
	public int protocolVersion;

	public AskForGameRequest() {}

	public AskForGameRequest(string gameType, string friendEmail, string ip, int protocolVersion)
	{
		this.gameType = gameType;
		this.friendEmail = friendEmail;
		this.ip = ip;
		this.protocolVersion = protocolVersion;
	}

	public static AskForGameRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// A null object gives null; otherwise each field is read from the key of the same name, and
	/// protocolVersion is narrowed from the long the reader returns to int.
	/// </summary>
	public static AskForGameRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new AskForGameRequest
		{ 
			gameType = source.GetString("gameType"), 
			friendEmail = source.GetString("friendEmail"), 
			ip = source.GetString("ip"), 
			protocolVersion = (int)source.GetLong("protocolVersion")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"AskForGameRequest");
		// Null strings and a zero protocolVersion are treated as unset and omitted, so the JSON
		// holds only the "_t" tag plus the fields that were given.
		if(gameType != null) json.Add("gameType", gameType);
		if(friendEmail != null) json.Add("friendEmail", friendEmail);
		if(ip != null) json.Add("ip", ip);
		if(protocolVersion != 0) json.Add("protocolVersion", (long)protocolVersion);
		return json;
	}

	public override string url { get { return "game/play"; } }

}
