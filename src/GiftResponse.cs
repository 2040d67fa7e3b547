/*
 * Reads and writes a received gift, its sender, uid and GiftType, as JSON tagged "GiftResponse",
 * with the type kept as its enum member name.
 */
using System;
using System.Text;
using Boomlagoon.JSON;

public class GiftResponse
{
	public string sender;
	public string uid;
	public GiftType type;

	public GiftResponse() {}

	public static GiftResponse Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static GiftResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var giftResponse = new GiftResponse();
		giftResponse.sender = source.GetString("sender");
		giftResponse.uid = source.GetString("uid");
		// LIFE is the fallback: it stays when the decoded type text is empty or cannot be parsed.
		giftResponse.type = GiftType.LIFE;
		try
		{
			// Decoding and Enum.Parse share one try, so an exception from either is logged and the
			// LIFE default kept; Enum.Parse is case-sensitive, so "life" would not match LIFE.
			string val = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("type"));
			if (val != string.Empty)
			giftResponse.type = (GiftType)Enum.Parse(typeof(GiftType), val);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Enum parse error " + e);
		}
		return giftResponse;
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GiftResponse");
		if(sender != null) json.Add("sender", sender);
		if(uid != null) json.Add("uid", uid);
		// The type is always written, even when it is the default, after passing its name through
		// Utils.EncodeNonAsciiCharacters.
		json.Add("type", Utils.EncodeNonAsciiCharacters(type.ToString()));
		return json;
	}
}
