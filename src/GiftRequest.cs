/*
 * Sends a gift of one type to a list of users through integration/gift, converting the request to
 * and from JSON tagged "GiftRequest" with the user ids as an array.
 */
using System.Text;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class GiftRequest : Request
{
	public List<string> uids;
	public string source;
	public string giftType;

	public GiftRequest() {}

	/// <summary>
	/// The GiftType enum is stored by member name, so the JSON carries text such as "LIFE" rather
	/// than a number.
	/// </summary>
	public GiftRequest(List<string> uids, string source, GiftType giftType)
	{
		this.uids = uids;
		this.source = source;
		this.giftType = giftType.ToString();
	}

	public static GiftRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static GiftRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var request = new GiftRequest();
		// When the "uids" key yields no array, uids stays null; otherwise each element's string
		// value is copied in order.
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
		request.source = source.GetString("source");
		request.giftType = source.GetString("giftType");
		return request;
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GiftRequest");
		// A null list is omitted, while an empty list is written as an empty array.
		if (uids != null)
		{
			var uidsArray = new JSONArray();
			foreach (var item in uids)
			{
				// Each entry must be non-null, since ToString is called on it.
				uidsArray.Add(item.ToString());
			}
			json.Add("uids", uidsArray);
		}
		if(source != null) json.Add("source", source);
		if(giftType != null) json.Add("giftType", giftType);
		return json;
	}

	public override string url { get { return "integration/gift"; } }

}
