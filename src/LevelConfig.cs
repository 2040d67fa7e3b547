/*
 * Holds one level's setup and reads its gold and experience rewards from the campaign-keyed tables
 * in GoldSetup and ExpSetup, using this level's Index and the given difficulty. EndlessIndex
 * decides whether the level is endless and what name it reports.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelConfig 
{
    public bool UnlockedByDefault;
    public DifficultyLevel DefaultDifficulty; 
    public LevelKind LevelKind = LevelKind.Campaign;
    public Dictionary<Player, InitialProgress> Players = new Dictionary<Player, InitialProgress>();
    public List<MonsterKind> AdditionalResearchedMonsters;
    public List<SpellKind> AdditionalResearchedSpells;
    public Dictionary<MonsterKind, int> AdditionalUnlockedMonsters;
    internal Dictionary<SpellKind, int> AdditionalUnlockedSpells;
    public bool LoadScene2;
    public Campaign Campaign;
    public bool DontShowUpgradeScreen;
    public int Index;
    public int EndlessIndex;
    public Dictionary<Player, GameResources> InitialResources;
    public HashSet<SpellKind> ComputerDisabledSpells = new HashSet<SpellKind>();
    public string Name;
    public bool OnlyAdditionalMonsters;
    public bool OnlyAdditionalSpells;
    public string Scene;

    public Dictionary<SpellKind, int> AdditionalComputerSpells;

    public string IntroScene;
    public string OutroScene;

    public MusicTrackKind Music;

    public MonsterKind EnemyMonster;
    public MonsterKind EnemyMonsterAlternative;
    public bool DisableHelperAi;

    /// <summary>
    /// Uses the Dictionary indexer on Campaign, so a campaign missing from the table throws
    /// KeyNotFoundException. The three methods below follow the same pattern with other tables.
    /// </summary>
    public int GetWinGoldOnce (DifficultyLevel difficultyLevel)
    {
		return GoldSetup.GoldRewardForMissionOnce[Campaign].GetIntValue(Index, difficultyLevel);
    }

	public int GetWinGoldEveryWin (DifficultyLevel difficultyLevel)
	{
		return GoldSetup.GoldRewardForMissionEveryWin[Campaign].GetIntValue(Index, difficultyLevel);
	}

	public int GetGoldDropLimit (DifficultyLevel difficultyLevel)
	{
		return GoldSetup.GoldDropLimitPerMission[Campaign].GetIntValue(Index, difficultyLevel);
	}

	public int GetWinExpOnce (DifficultyLevel difficultyLevel)
    {
		return ExpSetup.ExpRewardForMissionOnce[Campaign].GetIntValue(Index, difficultyLevel);
	}

	/// <summary>
	/// An EndlessIndex of 1 or more replaces Name with a generated one padded to three digits:
	/// NatureCampaign with EndlessIndex 7 gives "NatureCampaign Endless 007". An EndlessIndex of 0
	/// or less returns Name unchanged.
	/// </summary>
	public string GetLevelName()
	{
		if (EndlessIndex >= 1)
		{
			return string.Format ("{0} Endless {1:000}", Campaign, EndlessIndex); 
		}
		else
		{
			return Name; 
		}
	}

	/// <summary>
	/// Uses the same threshold as GetLevelName, so a level counts as endless exactly when its name
	/// is generated.
	/// </summary>
	public bool IsEndless()
	{
		return EndlessIndex >= 1;
	}
}
