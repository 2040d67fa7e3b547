/// <summary>
/// Request to cancel a game for one player token, whose url embeds that token; the token is not
/// written to or read from JSON, so the JSON holds only the "_t" tag and a deserialized instance
/// has a null token.
/// </summary>
public class CancelGameRequest : Request
{
	public CancelGameRequest()
	{
	}

	public CancelGameRequest(string token)
	{
		this.playerToken = token;
	}

	public static CancelGameRequest Deserialize(string s)
	{
		return CancelGameRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static CancelGameRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new CancelGameRequest
		{
		} : null;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "CancelGameRequest");
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "game/player/" + this.playerToken + "/cancel";
		}
	}

	private string playerToken;
}
