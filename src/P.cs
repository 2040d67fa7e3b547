using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Ping reply: new bonuses and gifts, the statistics level (sl, 0 = unchanged) and an optional
/// command for the client (decoded by its "_t" tag).
/// </summary>
public class P
{
	public List<BonusResponse> bonuses;
	public List<GiftResponse> gifts;
	public int sl;
	public PingCommand command;

	public P() {}

	public static P DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		P p = new P();
		JSONArray bonusesArray = source.GetArray("bonuses");
		if (bonusesArray != null)
		{
			p.bonuses = new List<BonusResponse>();
			foreach (JSONValue item in bonusesArray)
			{
				BonusResponse bonus = BonusResponse.DeserializeJson(item.Obj);
				if (bonus != null) p.bonuses.Add(bonus);
			}
		}
		JSONArray giftsArray = source.GetArray("gifts");
		if (giftsArray != null)
		{
			p.gifts = new List<GiftResponse>();
			foreach (JSONValue item in giftsArray)
			{
				GiftResponse gift = GiftResponse.DeserializeJson(item.Obj);
				if (gift != null) p.gifts.Add(gift);
			}
		}
		p.sl = (int)source.GetLong("sl");
		JsonObject commandJson = source.GetObject("command");
		if (commandJson != null)
		{
			p.command = AutoJsonDecoder.DeserializeJson(commandJson, commandJson.GetString("_t")) as PingCommand;
		}
		return p;
	}
}
