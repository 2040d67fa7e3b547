/*
 * Holds the reply to a login: a token, a data string, a list of BonusResponse entries, a giftAfter
 * number and a message. DeserializeJson builds each bonus through BonusResponse.DeserializeJson,
 * and SerializeJson writes each back through its SerializeJson, so both directions nest one JSON
 * object per bonus inside the "bonuses" array.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class LoginToken
{
	public string loginToken;
	public string data;
	public List<BonusResponse> bonuses;
	public float giftAfter;
	public string message;

	public LoginToken() {}

	public static LoginToken Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static LoginToken DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var loginToken = new LoginToken();
		loginToken.loginToken = source.GetString("loginToken");
		loginToken.data = source.GetString("data");
		// A missing "bonuses" array leaves bonuses null; each element's object is handed to
		// BonusResponse.DeserializeJson, and whatever it returns is added, in order.
		var bonusesArray = source.GetArray("bonuses");
		if (bonusesArray != null)
		{
			loginToken.bonuses = new List<BonusResponse>();
			foreach (var item in bonusesArray)
			{
				BonusResponse val = BonusResponse.DeserializeJson(item.Obj);
				loginToken.bonuses.Add(val);
			}
		}
		// GetNumber's double is narrowed to float; a NaN result leaves giftAfter at its default of
		// 0.
		float val_giftAfter = (float)source.GetNumber("giftAfter");
		if (!float.IsNaN(val_giftAfter)) loginToken.giftAfter = val_giftAfter;
		loginToken.message = source.GetString("message");
		return loginToken;
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"LoginToken");
		if(loginToken != null) json.Add("loginToken", loginToken);
		if(data != null) json.Add("data", data);
		if(bonuses != null)
		{
			var bonusesArray = new JSONArray();
			foreach (var item in bonuses)
			{
				// A null bonus becomes a JSON null in the array, so the array length matches the
				// list's count.
				if(item != null) bonusesArray.Add(item.SerializeJson());
				else bonusesArray.Add(new JSONValue((JsonObject)null));
			}
			json.Add("bonuses", bonusesArray);
		}
		// A giftAfter of 0 is treated as unset and omitted; otherwise it is widened to double for
		// the JSON.
		if(giftAfter != 0f) json.Add("giftAfter", (double)giftAfter);
		if(message != null) json.Add("message", message);
		return json;
	}

	/// <summary>
	/// Only the token and the data string are printed, not the bonuses or the message.
	/// </summary>
	public override string ToString()
	{
		return String.Format("LoginToken: {0}, Data: {1}", loginToken, data);
	}
}
