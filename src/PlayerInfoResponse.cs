/*
 * Holds the player info returned for account/playerInfo, namely rating, league, division, nick and
 * photo, and converts it to and from JSON tagged "PlayerInfoResponse".
 */
using System.Text;
using Boomlagoon.JSON;

public class PlayerInfoResponse
{
	public long rating;
	public long leagueId;
	public int division;
	public string nick;
	public string photo;

	public PlayerInfoResponse() {}

	public static PlayerInfoResponse Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static PlayerInfoResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		// rating and leagueId keep the full long from the reader, while division is narrowed to
		// int.
		return new PlayerInfoResponse
		{ 
			rating = source.GetLong("rating"), 
			leagueId = source.GetLong("leagueId"), 
			division = (int)source.GetLong("division"), 
			nick = source.GetString("nick"), 
			photo = source.GetString("photo")
		};
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"PlayerInfoResponse");
		// Zero numbers and null strings are treated as unset and omitted.
		if(rating != 0L) json.Add("rating", rating);
		if(leagueId != 0L) json.Add("leagueId", leagueId);
		if(division != 0) json.Add("division", (long)division);
		if(nick != null) json.Add("nick", nick);
		if(photo != null) json.Add("photo", photo);
		return json;
	}

	/// <summary>
	/// Builds a multi-line text, one field per line; a null nick or photo prints as empty text.
	/// </summary>
	public override string ToString()
	{
		return "Player info response:" + "\nNick: " + nick + "\nRating: " + rating + "\nPhoto: " + photo + "\nLeague: " + leagueId + "\nDivision: " + division + " ";
	}
}
