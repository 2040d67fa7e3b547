/*
 * Keeps an integer balance per wealth type in a dictionary, where a missing type reads as 0, plus
 * the time lives last went up, and writes both to JSON and reads them back. Loading starts from a
 * new instance, so a save without lives or without a timestamp keeps full lives and the load time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Boomlagoon.JSON;

/// <summary>
/// The player's wealth (rubies, lives ...) as last agreed with the server, changed locally between
/// syncs. An enchant (premium account) is a balance of 1.
/// </summary>
public class ServerSynchronizedWealth : PlayerWealth
{
	private readonly Dictionary<WealthType, int> balances = new Dictionary<WealthType, int>();
	private DateTime lastHeartIncrease = DateTime.UtcNow;

	/// <summary>
	/// A new player's wealth: full lives, nothing else.
	/// </summary>
	public ServerSynchronizedWealth()
	{
		balances[WealthType.LIVES] = RubySetup.MaxLives;
	}

	public int Get(WealthType resourceType)
	{
		int value;
		return balances.TryGetValue(resourceType, out value) ? value : 0;
	}

	public void Set(WealthType resourceType, int amount)
	{
		balances[resourceType] = amount;
	}

	public bool Fits(WealthType resourceType, int value)
	{
		return Get(resourceType) >= value;
	}

	public bool Consume(WealthType resourceType, int value, TransactionType type)
	{
		// Negative amounts and amounts above the balance are refused with no change: with 5 held,
		// consuming 7 returns false, and consuming 5 leaves 0.
		if (value < 0 || !Fits(resourceType, value)) return false;
		Set(resourceType, Get(resourceType) - value);
		return true;
	}

	public void AddLocally(WealthType key, int amount, TransactionType txType, DateTime when)
	{
		// The amount is added as given, with no check on the result; only a positive LIVES amount
		// moves lastHeartIncrease to when.
		Set(key, Get(key) + amount);
		if (key == WealthType.LIVES && amount > 0)
		{
			lastHeartIncrease = when;
		}
	}

	public bool HasEnchant(WealthType itemType)
	{
		return Get(itemType) > 0;
	}

	public void GiveEnchant(WealthType itemType)
	{
		// The balance is set, not added, so giving an enchant twice still leaves 1. Removing an
		// enchant keeps the key at 0, so it is still written out.
		Set(itemType, 1);
	}

	public void RemoveEnchant(WealthType itemType)
	{
		Set(itemType, 0);
	}

	public DateTime LastHeartIncrease
	{
		get { return lastHeartIncrease; }
		set { lastHeartIncrease = value; }
	}

	public static ServerSynchronizedWealth Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static ServerSynchronizedWealth DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		ServerSynchronizedWealth wealth = new ServerSynchronizedWealth();
		JsonObject balancesJson = source.GetObject("balances");
		if (balancesJson != null)
		{
			foreach (KeyValuePair<string, JSONValue> balance in balancesJson)
			{
				WealthType type;
				// Keys that are not a WealthType name are skipped, and each long value is cast to
				// int without a range check.
				if (Enum.TryParse(balance.Key, out type)) wealth.balances[type] = (int)balancesJson.GetLong(balance.Key);
			}
		}
		DateTime lastIncrease;
		string lastIncreaseText = source.GetString("lastHeartIncrease");
		// Parsed with RoundtripKind to match the "o" format SerializeJson writes, so a UTC time
		// comes back as UTC. Missing or unreadable text keeps the construction time.
		if (!string.IsNullOrEmpty(lastIncreaseText)
			&& DateTime.TryParse(lastIncreaseText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out lastIncrease))
		{
			wealth.lastHeartIncrease = lastIncrease;
		}
		return wealth;
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"ServerSynchronizedWealth");
		JsonObject balancesJson = new JsonObject();
		foreach (KeyValuePair<WealthType, int> balance in balances)
		{
			balancesJson.Add(balance.Key.ToString(), (long)balance.Value);
		}
		json.Add("balances", balancesJson);
		json.Add("lastHeartIncrease", lastHeartIncrease.ToString("o", CultureInfo.InvariantCulture));
		return json;
	}
}
