/*
 * Maps races to localization keys, with Race.None shown as Random, and reads a stored race index
 * from prefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class Types
{
	public static string RaceString(Race race)
	{
		return Localization.Get(RaceKey(race));
	}

	public static string RaceKey(Race race)
	{
		if (race == Race.None)
		{
			return "Random";
		}

		return race.ToString();
	}

	public static Race GetRaceFromPrefs(string key)
	{
		List<Race> races = new List<Race>() { Race.None };
		races.AddRange(GlobalSetup.AllowedRaces);

		PrefsInt playerRace = new PrefsInt(key, (int) Race.None);

		Race race = Race.None;

		// Index 0 is Race.None and index i is AllowedRaces[i - 1]; a stored index past the end
		// falls back to None.
		if (races.Count > playerRace)
		{
			race = races[playerRace];
		}
		else
		{
			Debug.Log("Current race not found:" + playerRace);
		}
		return race;
	}
}
