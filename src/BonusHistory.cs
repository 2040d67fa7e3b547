/*
 * Holds a bonus's last-use time, chained-use count and one-time flag, and converts them to and
 * from Boomlagoon JSON objects, writing a "_t" tag and only the fields that differ from their
 * defaults.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;

public class BonusHistory
{
	public BonusHistory()
	{
	}

	public BonusHistory(DateTime lastUsed, int chainedUse)
	{
		this.lastUsed = lastUsed;
		this.chainedUse = chainedUse;
	}

	public static BonusHistory Deserialize(string s)
	{
		return BonusHistory.DeserializeJson(JsonObject.Parse(s));
	}

	public static BonusHistory DeserializeJson(JsonObject source)
	{
		if (source == null)
		{
			return null;
		}
		BonusHistory bonusHistory = new BonusHistory();
		// A missing or unparsable date leaves lastUsed at DateTime.MinValue, which SerializeJson
		// treats as unset and omits.
		if (!string.IsNullOrEmpty(source.GetString("lastUsed")))
		{
			try
			{
				bonusHistory.lastUsed = DateTime.Parse(source.GetString("lastUsed"));
			}
			catch (FormatException)
			{
				Debug.Log("Wrong date format: " + source.GetString("lastUsed"));
			}
		}
		// Values beyond int range are truncated by the cast.
		bonusHistory.chainedUse = (int)source.GetLong("chainedUse");
		bonusHistory.oneTimeAllowed = source.GetBoolean("oneTimeAllowed");
		return bonusHistory;
	}

	public string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject jsonObject = new JsonObject();
		jsonObject.Add("_t", "BonusHistory");
		if (this.lastUsed != default(DateTime))
		{
			// Written in the current culture's date format, which DateTime.Parse in
			// DeserializeJson expects to read back.
			jsonObject.Add("lastUsed", this.lastUsed.ToString());
		}
		if (this.chainedUse != 0)
		{
			jsonObject.Add("chainedUse", (long)this.chainedUse);
		}
		if (this.oneTimeAllowed)
		{
			jsonObject.Add("oneTimeAllowed", this.oneTimeAllowed);
		}
		return jsonObject;
	}

	public DateTime lastUsed = DateTime.MinValue;

	public int chainedUse;

	public bool oneTimeAllowed;
}
