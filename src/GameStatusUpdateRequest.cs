/*
 * Carries a multiplayer game's result to the server as a Request. Serialize turns the fields into
 * JSON text with a "_t" type tag, and url appends urlStatus to "game/", so "started" addresses
 * "game/started".
 */
using Boomlagoon.JSON;

/// <summary>
/// Tells the server how a matched multiplayer game goes: status STARTED, COMPLETE or FAILED, sent to
/// "game/started" or "game/finished" (urlStatus).
/// </summary>
public class GameStatusUpdateRequest : Request
{
	public string gameId;
	public bool isWinner;
	public string status;
	public string urlStatus;

	public GameStatusUpdateRequest() {}

	public GameStatusUpdateRequest(string gameId, bool isWinner, string status, string urlStatus)
	{
		this.gameId = gameId;
		this.isWinner = isWinner;
		this.status = status;
		this.urlStatus = urlStatus;
	}

	public static GameStatusUpdateRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new GameStatusUpdateRequest(source.GetString("gameId"), source.GetBoolean("isWinner"),
			source.GetString("status"), source.GetString("urlStatus"));
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GameStatusUpdateRequest");
		if (gameId != null) json.Add("gameId", gameId);
		// Only a true isWinner and non-null strings are written, so a losing request carries no
		// isWinner key at all.
		if (isWinner) json.Add("isWinner", isWinner);
		if (status != null) json.Add("status", status);
		if (urlStatus != null) json.Add("urlStatus", urlStatus);
		return json;
	}

	/// <summary>
	/// urlStatus is not checked here; a null value yields just "game/".
	/// </summary>
	public override string url { get { return "game/" + urlStatus; } }
}
