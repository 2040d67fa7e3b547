/*
 * Describes one campaign: its levels, its unlock requirements, and the starting setup of the human
 * and computer players. Its lookups scan Levels in order and return the first match. A miss comes
 * back as "None", 0 or null depending on the method. Name lookups compare against
 * LevelConfig.GetLevelName, so endless levels match by their generated name.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignConfig
{
	public Campaign Campaign;
	public CampaignGroup CampaignGroup;
    public List<Campaign> Requirements;
    public List<SpellKind> ResearchedSpells = new List<SpellKind>();
	public lfloat ComputerMainHP;
	public lfloat ComputerMainArmor;
	public Race ComputerRace;
    public int NeededRuby;
	public int NeededFriends;
	public bool NeededVip;
	public InitialProgress InitialHumanPlayer;
	public Dictionary<MonsterKind, int> MaxHumanMonsterLevel = new Dictionary<MonsterKind, int>();
	public List<LevelConfig> Levels;
	public lfloat NeededStars;
	public Dictionary<Player, SessionPlayer> DefaultPlayers;
	public int MaxDefaultHumanMonsterLevel;
	public GameResourcesLevel HumanInitialResources;
	public GameResourcesLevel ComputerInitialResources;
	public lfloat ComputerSkirmishWoodCrustalsRatio;
	public List<LevelConfig> EndlessLevel;
	public bool ComingSoon;
	public Dictionary<BuildingKind, lfloat> BuildingsMinLevel;
	public Dictionary<SpellKind, lfloat> SpellMinLevel;
	public Dictionary<MonsterKind, lfloat> MonsterMinLevel;
	public Dictionary<BuildingKind, lfloat> AiBuildingsConstructionLevel;

	public List<MusicTrackKind> MusicTrack;

	public int MnStars;

	public string OutroScene;

	public string GetLevelName(int index)
	{
		foreach (var kvp in Levels)
		{
			if (kvp.Index == index)
			{
				return kvp.GetLevelName();
			}
		}

		return "None";
	}

    /// <summary>
    /// Returns 0 when no level matches, which looks the same as finding a level whose Index is 0.
    /// </summary>
    public int GetLevelIndex(string levelName)
    {
        foreach (var kvp in Levels)
        {
            if (kvp.GetLevelName() == levelName)
            {
                return kvp.Index;
            }
        }

        return 0;
    }

    public LevelConfig GetLevelByName(string levelName)
    {
        foreach (var kvp in Levels)
        {
            if (kvp.GetLevelName() == levelName)
            {
                return kvp;
            }
        }

        return null;
    }

    /// <summary>
    /// True only when Requirements is empty and GlobalSetup.AllowedCampaigns contains this
    /// campaign.
    /// </summary>
    public bool IsUnlockedByDefault()
	{
		return Requirements.Count == 0 && GlobalSetup.AllowedCampaigns.Contains(Campaign);
	}

	public bool IsEndlessEnabled()
	{
		return EndlessLevel != null && EndlessLevel.Count > 0;
	}

	public LevelConfig GetLevelByIndex(int index)
	{
		foreach (var l in Levels)
		{
			if (l.Index == index)
			{
				return l;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads NeededStars with DifficultyLevel.None, so the requirement depends on the level index
	/// alone.
	/// </summary>
	public int GetNeededStartForLevel (int index)
	{
		return NeededStars.GetIntValue (index, DifficultyLevel.None);
	}

	/// <summary>
	/// Gives four stars per level unless MnStars is larger: 10 levels with MnStars 30 gives 40, and
	/// with MnStars 50 gives 50.
	/// </summary>
	public int GetTotalStars()
	{
		return Mathf.Max (MnStars, Levels.Count * 4);
	}
}
