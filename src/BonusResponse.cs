/*
 * Turns a bonus into JSON and back, or builds one from a Bonus and its Reward. Reading falls back
 * to ONE_TIME and GOLD when an enum name is missing or unknown. Writing adds a "_t" tag and leaves
 * out null strings, zeros and a false completed.
 */
using System;
using Boomlagoon.JSON;

/// <summary>
/// A bonus due to the player (from the server or made locally from a Bonus): its kind, the reward
/// and, for a chained daily bonus, the day. For an ITEM reward, name is the ArtifactKind.
/// </summary>
public class BonusResponse
{
	public string bonusId;
	public string name;
	public BonusType bonusType;
	public RewardType rewardType;
	public int amount;
	public int day;
	public bool completed;

	public BonusResponse() {}

	public BonusResponse(Bonus bonus, Reward reward, int day = 0)
	{
		bonusId = bonus.bonusId;
		name = bonus.bonusId;
		bonusType = bonus.bonusType;
		rewardType = reward.rewardType;
		amount = reward.amount;
		this.day = day;
		completed = true;
	}

	public static BonusResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new BonusResponse
		{
			bonusId = source.GetString("bonusId"),
			name = source.GetString("name"),
			bonusType = ParseEnum(source.GetString("bonusType"), BonusType.ONE_TIME),
			rewardType = ParseEnum(source.GetString("rewardType"), RewardType.GOLD),
			amount = (int)source.GetLong("amount"),
			day = (int)source.GetLong("day"),
			completed = source.GetBoolean("completed")
		};
	}

	private static T ParseEnum<T>(string value, T fallback) where T : struct
	{
		T result;
		// Case is ignored, and a numeric string also parses, even one outside the defined members.
		if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out result)) return result;
		return fallback;
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"BonusResponse");
		if (bonusId != null) json.Add("bonusId", bonusId);
		if (name != null) json.Add("name", name);
		json.Add("bonusType", bonusType.ToString());
		json.Add("rewardType", rewardType.ToString());
		// Zero amount, zero day and false completed are not written, so a reader must treat these
		// missing keys as those defaults.
		if (amount != 0) json.Add("amount", (long)amount);
		if (day != 0) json.Add("day", (long)day);
		if (completed) json.Add("completed", completed);
		return json;
	}

	public override string ToString()
	{
		return string.Format("BonusResponse: {0} {1} {2} x{3}, day {4}, completed {5}", bonusId, bonusType, rewardType, amount, day, completed);
	}
}
