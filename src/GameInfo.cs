/*
 * Collects the statistics of one battle for a player: gold and experience rewards, resources
 * generated, counts of monsters, buildings and heroes built, killed or lost, and artifacts broken
 * or collected. Game code reports events through the Monster and Building methods, each of which
 * bumps a per-kind counter and remembers a level, while the Total methods sum those counters.
 * GenerateStats turns the data into localized result text whose lines depend on Session.GameType,
 * and the Get*Xp methods expose the experience figures.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GameInfo
{
    public int lastWinGoldOnce;
    public int lastWinExpOnce;
    public int lastWinGoldEveryWin;


    public int CollectedGold;

    public int RewardStars;
    public int SpentGold;
    public int heroKilled;
    public int heroLost;

    public int RewardStarsOld = 0;
    public int AddExpByArtifact;
    public int AddExpByHeroSkill;
    public int TotalAddedExp;
    public int ExpForKillsWithoutBonusses;
    /// <summary>
    /// Indexed by ResourceType; GenerateStats reads the wood and crystal entries of this player
    /// and, in network games, of the enemy.
    /// </summary>
    internal GameResources TotalResourcesGenerated = new GameResources();

    /// <summary>
    /// Each map counts events per kind. The fields are readonly so the instances stay the same,
    /// while their contents change as events are reported.
    /// </summary>
    internal readonly Dictionary<MonsterKind, int> monstersKilled = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<MonsterKind, int> monstersLost = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<MonsterKind, int> monstersBuilt = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<BuildingKind, int> buildingsBuilt = new Dictionary<BuildingKind, int>();
    internal readonly Dictionary<BuildingKind, int> buildingsLost = new Dictionary<BuildingKind, int>();
    internal readonly Dictionary<BuildingKind, int> buildingsKilled = new Dictionary<BuildingKind, int>();

    /// <summary>
    /// These record the level of the most recent unit or building of each kind in the matching
    /// event, overwriting earlier values rather than keeping a maximum.
    /// </summary>
    internal readonly Dictionary<MonsterKind, int> MonsterLevelBuilt = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<MonsterKind, int> MonsterLevelKilled = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<MonsterKind, int> MonsterLevelLost = new Dictionary<MonsterKind, int>();
    internal readonly Dictionary<BuildingKind, int> BuildingsLevelBuilt = new Dictionary<BuildingKind, int>();
    internal readonly Dictionary<BuildingKind, int> BuildingsLevelLost = new Dictionary<BuildingKind, int>();
    internal readonly Dictionary<BuildingKind, int> BuildingsLevelKilled = new Dictionary<BuildingKind, int>();

    public List<Artifact> BrokenArtifacts = new List<Artifact>();
    public Dictionary<BuildingKind, int> NewBuildings = new Dictionary<BuildingKind, int>();
    public Dictionary<MonsterKind, int> NewMonsters = new Dictionary<MonsterKind, int>();
    public Dictionary<SpellKind, int> NewSpells = new Dictionary<SpellKind, int>();
    public List<Artifact> CollectedArtifacts = new List<Artifact>();


    public int TotalGold
    {
        get
        {
            // Gold won plus gold collected minus gold spent: 100 once, 50 per win, 30 collected
            // and 20 spent give 160.
            return lastWinGoldOnce + lastWinGoldEveryWin + CollectedGold - SpentGold;
        }
    }

    internal void MonsterKilled(Monster monster)
    {
        // The first event of a kind creates the entry with 1, and later ones add to it; the same
        // pattern holds in every counting method below.
        if (monstersKilled.ContainsKey(monster.MonsterKind))
        {
            monstersKilled[monster.MonsterKind]++;
        }
        else
        {
            monstersKilled[monster.MonsterKind] = 1;
        }
        // Recorded after the count, so a level 3 kill after a level 5 kill leaves 3.
        MonsterLevelKilled[monster.MonsterKind] = monster.level;
    }

    internal void MonsterLost(Monster monster)
    {
        if (monstersLost.ContainsKey(monster.MonsterKind))
        {
            monstersLost[monster.MonsterKind]++;
        }
        else
        {
            monstersLost[monster.MonsterKind] = 1;
        }
        MonsterLevelLost[monster.MonsterKind] = monster.level;
    }

    internal int TotalKilled()
    {
        // Sums the counts over all kinds; with no recorded kills the result is 0.
        int sum = 0;
        foreach (KeyValuePair<MonsterKind, int> v in monstersKilled)
        {
            sum += v.Value;
        }
        return sum;
    }

    internal int TotalLost()
    {
        int sum = 0;
        foreach (KeyValuePair<MonsterKind, int> v in monstersLost)
        {
            sum += v.Value;
        }
        return sum;
    }

    internal void MonsterBuilt(Monster monster)
    {
        if (monstersBuilt.ContainsKey(monster.MonsterKind))
        {
            monstersBuilt[monster.MonsterKind]++;
        }
        else
        {
            monstersBuilt[monster.MonsterKind] = 1;
        }
        MonsterLevelBuilt[monster.MonsterKind] = monster.level;

        // Only MonsterBuilt also reports the event to StatisticCollector; none of the other event
        // methods do.
        StatisticCollector.UnitBuilt(monster);
    }

    internal int TotalBuilt()
    {
        int sum = 0;
        foreach (KeyValuePair<MonsterKind, int> v in monstersBuilt)
        {
            sum += v.Value;
        }
        return sum;
    }

    internal void BuildingBuilt(Building building)
    {
        if (buildingsBuilt.ContainsKey(building.buildingKind))
        {
            buildingsBuilt[building.buildingKind]++;
        }
        else
        {
            buildingsBuilt[building.buildingKind] = 1;
        }
        BuildingsLevelBuilt[building.buildingKind] = building.level;
    }

    internal int TotalBuildingsBuilt()
    {
        int sum = 0;
        foreach (KeyValuePair<BuildingKind, int> v in buildingsBuilt)
        {
            sum += v.Value;
        }
        return sum;
    }

    internal void BuildingLost(Building building)
    {
        if (buildingsLost.ContainsKey(building.buildingKind))
        {
            buildingsLost[building.buildingKind]++;
        }
        else
        {
            buildingsLost[building.buildingKind] = 1;
        }
        BuildingsLevelLost[building.buildingKind] = building.level;
    }

    internal int TotalBuildingsLost()
    {
        int sum = 0;
        foreach (KeyValuePair<BuildingKind, int> v in buildingsLost)
        {
            sum += v.Value;
        }
        return sum;
    }

    internal void BuildingKilled(Building building)
    {
        if (buildingsKilled.ContainsKey(building.buildingKind))
        {
            buildingsKilled[building.buildingKind]++;
        }
        else
        {
            buildingsKilled[building.buildingKind] = 1;
        }
        BuildingsLevelKilled[building.buildingKind] = building.level;
    }

    internal int TotalBuildingsKilled()
    {
        int sum = 0;
        foreach (KeyValuePair<BuildingKind, int> v in buildingsKilled)
        {
            sum += v.Value;
        }
        return sum;
    }

    public void HeroKilled()
    {
        heroKilled++;
    }

    public void HeroLost()
    {
        heroLost++;
    }

    public string GenerateStats()
    {
        StringBuilder result = new StringBuilder();
        // Stays 0 when no game logic exists, so the time line then reads zero minutes and zero
        // seconds.
        float escapedTime = 0;
        if (The.gameLogic != null)
        {
            escapedTime = The.gameLogic.GetGameDuration();
        }
        // Minutes and seconds from a duration in seconds: 125.7 gives 2 and 5.
        result.AppendLocalizeFormatLine("LevelTime", (int)(escapedTime / 60f), (int)(escapedTime % 60f));
        // Crystals are shown if any were generated or in network modes; otherwise only wood is
        // listed.
        if (TotalResourcesGenerated[ResourceType.Crystal] != 0 || Session.GameType == GameType.Network || Session.GameType == GameType.AfterNetwork)
        {
            result.AppendLocalizeFormatLine("CollectedWoodCrystals", TotalResourcesGenerated[ResourceType.Wood], TotalResourcesGenerated[ResourceType.Crystal]);
        }
        else
        {
            result.AppendLocalizeFormatLine("CollectedWood", TotalResourcesGenerated[ResourceType.Wood]);
        }

        if (Session.GameType == GameType.Network || Session.GameType == GameType.AfterNetwork)
        {
            // Taken from the enemy of the local player in The.Players, the only place this reads
            // another player's statistics.
            result.AppendLocalizeFormatLine("EnemyCollectedWoodCrystals", The.Players.Local.Enemy.gameInfo.TotalResourcesGenerated[ResourceType.Wood], The.Players.Local.Enemy.gameInfo.TotalResourcesGenerated[ResourceType.Crystal]);
        }
        // The gold breakdown appears only in campaign games, ending with the TotalGold result.
        if (Session.GameType == GameType.Campaign)
        {
            result.AppendLocalizeFormatLine("MissionBonusRewardGold", lastWinGoldOnce);
            result.AppendLocalizeFormatLine("MissionRewardGold", lastWinGoldEveryWin);
            result.AppendLocalizeFormatLine("EarnedGold", CollectedGold);
            result.AppendLocalizeFormatLine("SpentGold", SpentGold);
            result.AppendLocalizeFormatLine("TotalGold", TotalGold);
        }
        if (Session.GameType == GameType.Network || Session.GameType == GameType.AfterNetwork)
        {
            result.AppendLocalizeFormatLine("HeroStat", heroLost, heroKilled);
        }

        result.AppendLocalizeFormatLine("UnitsStat", TotalKilled(), TotalBuilt(), TotalLost());
        result.AppendLocalizeFormatLine("BuildingsStat", TotalBuildingsBuilt(), TotalBuildingsLost(), TotalBuildingsKilled());

        // One line per artifact, named through the localization of its ArtifactKind.
        foreach (Artifact item in BrokenArtifacts)
        {
            result.AppendLocalizeFormatLine("BrokenArtifact", Localization.Get(item.ArtifactKind.ToString()));
        }

        foreach (Artifact item in CollectedArtifacts)
        {
            result.AppendLocalizeFormatLine("CollectedArtifact", Localization.Get(item.ArtifactKind.ToString()));
        }

        // Lives are reported for campaign and network games but not after-network ones; a premium
        // account gets a line without a count.
        if (Session.GameType == GameType.Campaign || Session.GameType == GameType.Network)
        {
            if (Session.IntegrationServiceExists())
            {
                if (!Session.IntegrationService.IsPremiumAccount())
                {
                    result.AppendLocalizeFormatLine("LivesLeft", Session.IntegrationService.Get(WealthType.LIVES));
                }
                else
                {
                    result.AppendLocalizeFormatLine("LivesLeftVip");
                }
            }
            else
            {
                // Without the service the lives line is omitted and only a warning is logged.
                Debug.LogWarning("Integration service is null -  unable to get Lives");
            }
        }

        return result.ToString();
    }


    public int GetBattleOnceRewardXp()
    {
        return lastWinExpOnce;
    }

    public int GetArtifactXp()
    {
        return AddExpByArtifact;
    }

    public int GetSkillXp()
    {
        return AddExpByHeroSkill;
    }

    public int GetXpForKillWithourBonusses()
    {
        return ExpForKillsWithoutBonusses;
    }

    /// <summary>
    /// TotalAddedExp is returned as stored; it is not computed from the other experience fields
    /// here.
    /// </summary>
    public int GetTotalXp()
    {
        return TotalAddedExp;
    }

}
