/*
 * Converts a friend record between a Boomlagoon JsonObject and typed fields, in both directions.
 * DeserializeJson copies the scalar fields and builds the campaigns map only when a "campaigns"
 * object is present, so an absent object leaves the map null. SerializeJson writes a "_t" type tag
 * and skips every field still at its default (null, 0, false), so those values come back as
 * defaults after a round trip.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// A friend's data from the server: rating, lives, online state and the highest level reached in
/// each campaign (by Campaign name).
/// </summary>
public class FriendInfoResponse
{
	public string uid;
	public string name;
	public string lastName;
	public int rating;
	public int livesAmount;
	public bool online;
	public Dictionary<string, int> campaigns;

	public static FriendInfoResponse DeserializeJson(JsonObject source)
	{
		// A null source gives a null response, not an empty one.
		if (source == null) return null;
		FriendInfoResponse response = new FriendInfoResponse
		{
			uid = source.GetString("uid"),
			name = source.GetString("name"),
			lastName = source.GetString("lastName"),
			rating = (int)source.GetLong("rating"),
			livesAmount = (int)source.GetLong("livesAmount"),
			online = source.GetBoolean("online")
		};
		JsonObject campaignsJson = source.GetObject("campaigns");
		if (campaignsJson != null)
		{
			response.campaigns = new Dictionary<string, int>();
			foreach (KeyValuePair<string, JSONValue> campaign in campaignsJson)
			{
				// Each campaign value is read back through the parent object by its key and
				// narrowed from long to int.
				response.campaigns[campaign.Key] = (int)campaignsJson.GetLong(campaign.Key);
			}
		}
		return response;
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"FriendInfoResponse");
		if (uid != null) json.Add("uid", uid);
		if (name != null) json.Add("name", name);
		if (lastName != null) json.Add("lastName", lastName);
		if (rating != 0) json.Add("rating", (long)rating);
		if (livesAmount != 0) json.Add("livesAmount", (long)livesAmount);
		if (online) json.Add("online", online);
		if (campaigns != null)
		{
			JsonObject campaignsJson = new JsonObject();
			foreach (KeyValuePair<string, int> campaign in campaigns)
			{
				campaignsJson.Add(campaign.Key, (long)campaign.Value);
			}
			json.Add("campaigns", campaignsJson);
		}
		return json;
	}

	public override string ToString()
	{
		return string.Format("FriendInfoResponse: {0} {1}, rating {2}, lives {3}, online {4}", name, lastName, rating, livesAmount, online);
	}
}
