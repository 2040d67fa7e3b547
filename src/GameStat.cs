using System;
using System.Globalization;
using System.Reflection;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// One statistics event. Its context (player's gold, level, times, partner) is taken when it is
/// made; subclasses add their own public fields, which the default SerializeJson writes (leaving
/// out empty and zero values, as the hand-written ones do). url is the path the event is filed
/// under by the statistics reporter.
/// </summary>
public class GameStat
{
	public string evnt;
	public int gold;
	public string levelName;
	public int levelIndex;
	public float time;
	public string date;
	public float sceneTime;
	public string partner;

	public GameStat()
	{
	}

	public GameStat(string evnt)
	{
		this.evnt = evnt;
		time = Time.realtimeSinceStartup;
		sceneTime = Time.time;
		date = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
		levelName = Application.loadedLevelName;
		if (Session.CurrentLevel != null) levelIndex = Session.CurrentLevel.Index;
		if (Session.sessionPlayer != null) gold = Session.sessionPlayer.CurrentGold;
		partner = PartnerSetup.Partner.ToString();
	}

	/// <summary>
	/// For stats that set evnt themselves: the context is taken as usual, and a non-zero gold
	/// replaces the player's.
	/// </summary>
	public GameStat(int gold) : this((string)null)
	{
		if (gold != 0) this.gold = gold;
	}

	public virtual string url
	{
		get { return "stats"; }
	}

	public virtual string Serialize()
	{
		return SerializeJson().ToString();
	}

	public virtual JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)GetType().Name);
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = field.GetValue(this);
			if (value == null) continue;
			if (value is string) json.Add(field.Name, (string)value);
			else if (value is bool) { if ((bool)value) json.Add(field.Name, true); }
			else if (value is int || value is long) { if (Convert.ToInt64(value) != 0) json.Add(field.Name, Convert.ToInt64(value)); }
			else if (value is float || value is double) { if (Convert.ToDouble(value) != 0) json.Add(field.Name, Convert.ToDouble(value)); }
			else if (value is Enum) json.Add(field.Name, value.ToString());
		}
		return json;
	}

	public override string ToString()
	{
		return string.Format("{0} {1} at {2} ({3})", GetType().Name, evnt, date, levelName);
	}
}
