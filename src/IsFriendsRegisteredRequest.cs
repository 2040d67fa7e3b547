/*
 * Asks integration/isFriendsRegistered about a list of user ids, converting the request to and
 * from JSON tagged "IsFriendsRegisteredRequest" with the ids as an array.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

public class IsFriendsRegisteredRequest : Request
{
	public List<string> uids;
	public IsFriendsRegisteredRequest() { }

	/// <summary>
	/// The list is stored by reference, so later changes by the caller show up in the next
	/// Serialize.
	/// </summary>
	public IsFriendsRegisteredRequest(List<string> uids)
	{
		this.uids = uids;
	}

	public static IsFriendsRegisteredRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static IsFriendsRegisteredRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var request = new IsFriendsRegisteredRequest();
		// When "uids" yields no array, uids stays null; otherwise each element's string value is
		// copied in order.
		var uidsArray = source.GetArray("uids");
		if (uidsArray != null)
		{
			request.uids = new List<string>();
			foreach (var item in uidsArray)
			{
				string val = item.Str;
				request.uids.Add(val);
			}
		}
		return request;
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"IsFriendsRegisteredRequest");
		// A null list is left out, but an empty list is written as an empty array; every entry
		// must be non-null, because ToString is called on it.
		if (uids != null)
		{
			var uidsArray = new JSONArray();
			foreach (var item in uids)
			{
				uidsArray.Add(item.ToString());
			}
			json.Add("uids", uidsArray);
		}
		return json;
	}

	public override string url { get { return "integration/isFriendsRegistered"; } }

}
