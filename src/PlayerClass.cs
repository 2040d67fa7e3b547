using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of a battle: its progress (sessionPlayer), stock of resources, hero, main building,
/// spawn and target nodes with the graphs its units and hero walk, the units and spells unlocked
/// and researched for this scene, its vision, and the statistics the skirmish AI reads.
/// GameLogic creates the graphs through ManualStart and calls Update every frame.
/// </summary>
public class PlayerClass
{
    /// <summary>
    /// Seconds between two samples of the battle statistics.
    /// </summary>
    private const float StatisticsPeriod = 1f;

    internal Player player;
    internal SessionPlayer sessionPlayer;
    internal GameInfo gameInfo;
    internal PlayerControl Control;
    internal Color Color;
    internal bool UseCampaignProgress;
    internal ProtectedResources Resources;
    internal PlayerClass Enemy;
    internal List<PlayerClass> Enemies = new List<PlayerClass>();
    internal List<PlayerClass> Allies = new List<PlayerClass>();
    internal List<MonsterGroup> Groups = new List<MonsterGroup>();

    /// <summary>
    /// Units and hero spells unlocked for this scene, with their levels.
    /// </summary>
    internal Dictionary<MonsterKind, int> MonsterLevel = new Dictionary<MonsterKind, int>();
    internal Dictionary<SpellKind, int> HeroSpellLevel = new Dictionary<SpellKind, int>();

    internal UnitBuildSpells UnitBuildContainer;
    internal SpellContainer CustomSpellContainer;
    internal VisionMap Vision;

    internal Node DefaultSpawn;
    internal Node DefaultTarget;
    internal GraphDirection DefaultDirection;
    internal PlayerGraph MobGraph;
    internal PlayerGraph HeroGraph;

    internal Monster OldHero;
    internal NetworkPlayer NetworkPlayer;
    internal bool NetworkPlayerSet;
    internal bool Ready;
    internal float LoadingProgress;
    internal bool ForceAutoResearchUnits;
    internal SkirmishAI skirmishAI;

    private Monster hero;
    private readonly List<Player> enemyKinds;
    private readonly List<Player> allyKinds;
    private readonly HashSet<MonsterKind> researchedMonsters = new HashSet<MonsterKind>();
    private readonly Dictionary<MonsterKind, float> researchingMonsters = new Dictionary<MonsterKind, float>();
    private readonly HashSet<SpellKind> researchedSpells = new HashSet<SpellKind>();
    private readonly Dictionary<SpellKind, float> researchingSpells = new Dictionary<SpellKind, float>();
    private readonly Dictionary<Building, Dictionary<ResourceType, float>> incomeRemainder = new Dictionary<Building, Dictionary<ResourceType, float>>();
    private int researchedTier = 1;
    private int spawnOffsetIndex;
    private int manualMoveFrame = -10;
    private bool manualMoving;
    private bool stockChanged;

    private bool collectStatistics;
    private float nextStatisticsTime;
    private float armyPower;
    private float deadCost;
    private float takenDamage;
    private float ownedField;
    private readonly List<float> fieldSamples = new List<float>();

    public PlayerClass(SessionPlayer sessionPlayer, PlayerControl control, Player player, GameResources initialResources,
        Color color, List<Player> allies, List<Player> enemies, bool useCampaignProgress)
    {
        this.sessionPlayer = sessionPlayer;
        this.Control = control;
        this.player = player;
        this.Color = color;
        this.allyKinds = allies ?? new List<Player>();
        this.enemyKinds = enemies ?? new List<Player>();
        this.UseCampaignProgress = useCampaignProgress;
        Resources = new ProtectedResources(initialResources);
        gameInfo = new GameInfo();
        sessionPlayer.player = this;
        sessionPlayer.gameInfo = gameInfo;
        // The skill values the hero's config and spells read (GetHeroConfigRaw, GetSkillValue).
        sessionPlayer.RecalculateSkills();
        UnitBuildContainer = new UnitBuildSpells(this);
        CustomSpellContainer = new SpellContainer(null, null, this);
        Vision = new VisionMap();
        UpdateUnlocked();
    }

    #region identity and relations

    internal string Name
    {
        get { return sessionPlayer.Name; }
        set { sessionPlayer.Name = value; }
    }

    internal Race Race
    {
        get { return sessionPlayer.Race; }
    }

    /// <summary>
    /// The peer that runs this side's units: every side in a single-player game, only the local
    /// side in a network game.
    /// </summary>
    internal bool IsOwner
    {
        get { return !NetworkLogic.IsNetworkGame() || this == The.Players.Local; }
    }

    /// <summary>
    /// The living hero; once it dies it is kept as OldHero and this reads null.
    /// </summary>
    internal Monster Hero
    {
        get
        {
            if (hero != null && !hero.IsAlive())
            {
                OldHero = hero;
                hero = null;
            }
            return hero;
        }
    }

    /// <summary>
    /// The side's standing main building, or null.
    /// </summary>
    internal Building Main
    {
        get
        {
            if (The.gameLogic == null) return null;
            foreach (var spawn in The.gameLogic.buildingSpawns)
            {
                var building = spawn.building;
                if (building != null && building.attackable.player == this && building.buildingRole == BuildingRole.Main && Building.IsAlive(building))
                {
                    return building;
                }
            }
            return null;
        }
    }

    internal int CurrentHeroLevel
    {
        get
        {
            var heroKind = sessionPlayer.HeroMonster;
            return sessionPlayer.HeroLevel.ContainsKey(heroKind) ? Math.Max(1, (int)sessionPlayer.HeroLevel[heroKind]) : 1;
        }
    }

    public void FillEnemies()
    {
        Enemies.Clear();
        Allies.Clear();
        foreach (var pair in The.Players.players)
        {
            if (enemyKinds.Contains(pair.Key)) Enemies.Add(pair.Value);
            if (allyKinds.Contains(pair.Key)) Allies.Add(pair.Value);
        }
    }

    public bool IsEnemy(PlayerClass other)
    {
        return other != null && other != this && enemyKinds.Contains(other.player);
    }

    public bool IsFriend(PlayerClass other)
    {
        return other != null && (other == this || allyKinds.Contains(other.player));
    }

    public void SetNetworkPlayer(NetworkPlayer networkPlayer)
    {
        NetworkPlayer = networkPlayer;
        NetworkPlayerSet = true;
    }

    /// <summary>
    /// The race a network peer picked; the remote side gets the race's enemy hero so both heroes
    /// differ.
    /// </summary>
    public void SetNetworkRace(Race race)
    {
        sessionPlayer.SetSkirmishOrMultiplayerRace(race, Control != PlayerControl.Network);
        UpdateUnlocked();
    }

    public void SetInfo(string name, int rank, string photo)
    {
        Name = name;
    }

    public override string ToString()
    {
        return player + " (" + Name + ", " + Control + ")";
    }

    #endregion

    #region resources

    /// <summary>
    /// Gold is the progress's gold; every other type is the battle stock.
    /// </summary>
    public int this[ResourceType type]
    {
        get { return type == ResourceType.Gold ? sessionPlayer.CurrentGold : Resources[type]; }
        set
        {
            if (type == ResourceType.Gold)
            {
                Increase(ResourceType.Gold, value - sessionPlayer.CurrentGold);
            }
            else
            {
                Resources[type] = value;
            }
        }
    }

    // A cost as one number, crystal weighing double, as SkirmishHeroAI weighs a spell's cost.
    public static float NormResource(GameResources cost)
    {
        return cost[ResourceType.Wood] + cost[ResourceType.Crystal] * 2 + cost[ResourceType.Energy];
    }

    public static float NormResource(Dictionary<ResourceType, float> cost)
    {
        float value;
        float sum = 0;
        if (cost.TryGetValue(ResourceType.Wood, out value)) sum += value;
        if (cost.TryGetValue(ResourceType.Crystal, out value)) sum += value * 2;
        if (cost.TryGetValue(ResourceType.Energy, out value)) sum += value;
        return sum;
    }

    public void Increase(ResourceType type, int amount)
    {
        if (amount == 0) return;
        if (type == ResourceType.Gold)
        {
            if (amount > 0)
            {
                sessionPlayer.AddGold(amount);
                gameInfo.CollectedGold += amount;
            }
            else
            {
                sessionPlayer.ConsumeGold(-amount);
                gameInfo.SpentGold += -amount;
            }
        }
        else
        {
            Resources[type] = Resources[type] + amount;
        }
        stockChanged = true;
    }

    public void Increase(GameResources amount)
    {
        if (amount == null) return;
        foreach (var pair in amount)
        {
            Increase(pair.Key, pair.Value);
        }
    }

    public bool FitsGold(int amount)
    {
        return sessionPlayer.EnoughGold(amount);
    }

    /// <summary>
    /// Whether the stock covers the cost; energy is checked against the caster (a cost with energy
    /// and no caster does not fit). The lacking types are added to lacking when given.
    /// </summary>
    public bool Fits(GameResources cost, Attackable caster, HashSet<ResourceType> lacking = null)
    {
        return Fits((Dictionary<ResourceType, int>)cost, caster, lacking);
    }

    public bool Fits(Dictionary<ResourceType, int> cost, Attackable caster)
    {
        return Fits(cost, caster, null);
    }

    private bool Fits(Dictionary<ResourceType, int> cost, Attackable caster, HashSet<ResourceType> lacking)
    {
        if (cost == null) return true;
        bool fits = true;
        foreach (var pair in cost)
        {
            if (pair.Value <= 0) continue;
            bool enough;
            if (pair.Key == ResourceType.Energy)
            {
                enough = caster != null && caster.Energy >= pair.Value;
            }
            else
            {
                enough = this[pair.Key] >= pair.Value;
            }
            if (!enough)
            {
                fits = false;
                if (lacking != null) lacking.Add(pair.Key);
            }
        }
        return fits;
    }

    public bool Fits(GameResources cost, ResourceType type)
    {
        return cost == null || cost[type] <= 0 || this[type] >= cost[type];
    }

    /// <summary>
    /// Takes the cost from the stock when all of it fits (energy is the caster's business and is not
    /// taken here).
    /// </summary>
    public bool Consume(GameResources cost)
    {
        if (cost == null) return true;
        var withoutEnergy = new GameResources(cost);
        withoutEnergy[ResourceType.Energy] = 0;
        if (!Fits(withoutEnergy, null))
        {
            return false;
        }
        foreach (var pair in withoutEnergy)
        {
            if (pair.Value > 0) Increase(pair.Key, -pair.Value);
        }
        return true;
    }

    public void DropResourcesToPlayer(DroppedResource droppedResource, GameResources resources)
    {
        Increase(resources);
    }

    /// <summary>
    /// Income per second of the side's working buildings.
    /// </summary>
    public float GetResourceGenerationSpeedPerSecond(ResourceType type)
    {
        float result = 0;
        foreach (var building in OwnWorkingBuildings())
        {
            foreach (var generation in building.GetResourcesGenerationAmount(1))
            {
                if (generation.Key == type) result += generation.Value;
            }
        }
        return result;
    }

    private IEnumerable<Building> OwnWorkingBuildings()
    {
        if (The.gameLogic == null) yield break;
        foreach (var spawn in The.gameLogic.buildingSpawns)
        {
            var building = spawn.building;
            if (building != null && building.attackable.player == this && Building.IsAlive(building)
                && building.state != Building.State.Construction)
            {
                yield return building;
            }
        }
    }

    /// <summary>
    /// Adds what each working building generated since the last frame; fractions are carried over,
    /// and the slot counts the amount against its limit (a generator dies when it is used up).
    /// </summary>
    private void GenerateResources(float seconds)
    {
        if (seconds <= 0 || The.gameLogic == null) return;
        foreach (var spawn in The.gameLogic.buildingSpawns)
        {
            var building = spawn.building;
            if (building == null || building.attackable.player != this || !Building.IsAlive(building)
                || building.state == Building.State.Construction)
            {
                continue;
            }
            Dictionary<ResourceType, float> remainder;
            if (!incomeRemainder.TryGetValue(building, out remainder))
            {
                remainder = new Dictionary<ResourceType, float>();
                incomeRemainder[building] = remainder;
            }
            var generated = new List<KeyValuePair<ResourceType, float>>();
            foreach (var generation in building.GetResourcesGenerationAmount(seconds))
            {
                generated.Add(new KeyValuePair<ResourceType, float>(generation.Key, generation.Value));
            }
            foreach (var generation in generated)
            {
                if (generation.Value <= 0) continue;
                float total = generation.Value;
                float carried;
                if (remainder.TryGetValue(generation.Key, out carried)) total += carried;
                int whole = (int)total;
                remainder[generation.Key] = total - whole;
                if (whole > 0)
                {
                    Increase(generation.Key, whole);
                    gameInfo.TotalResourcesGenerated.Increase(generation.Key, whole);
                }
                if (spawn.building == building && spawn.resourceLimitMap.ContainsKey(generation.Key))
                {
                    spawn.AddResourceGenerated(generation.Key, generation.Value);
                }
            }
        }
        var gone = new List<Building>();
        foreach (var building in incomeRemainder.Keys)
        {
            if (building == null || !Building.IsAlive(building)) gone.Add(building);
        }
        foreach (var building in gone)
        {
            incomeRemainder.Remove(building);
        }
    }

    #endregion

    #region unlocks and research

    /// <summary>
    /// Brings the scene's unlocks up to the progress's (after the player unlocked something in a
    /// popup, or the race changed).
    /// </summary>
    public void UpdateUnlocked()
    {
        foreach (var pair in sessionPlayer.MonsterLevel)
        {
            int level = (int)pair.Value;
            if (level > 0 && (!MonsterLevel.ContainsKey(pair.Key) || MonsterLevel[pair.Key] < level))
            {
                MonsterLevel[pair.Key] = level;
            }
        }
        foreach (var pair in sessionPlayer.HeroSpellLevel)
        {
            int level = (int)pair.Value;
            if (!HeroSpellLevel.ContainsKey(pair.Key) || HeroSpellLevel[pair.Key] < level)
            {
                HeroSpellLevel[pair.Key] = level;
            }
        }
    }

    public void UnlockMonsterForScene(MonsterKind monsterKind, int level)
    {
        int current;
        if (!MonsterLevel.TryGetValue(monsterKind, out current) || current < level)
        {
            MonsterLevel[monsterKind] = Math.Max(1, level);
        }
    }

    public void UnlockMonstersForScene(Dictionary<MonsterKind, int> monsters)
    {
        foreach (var pair in monsters)
        {
            UnlockMonsterForScene(pair.Key, pair.Value);
        }
    }

    public void UnlockSpellForScene(SpellKind spellKind, int level)
    {
        int current;
        if (!HeroSpellLevel.TryGetValue(spellKind, out current) || current < level)
        {
            HeroSpellLevel[spellKind] = Math.Max(1, level);
        }
    }

    public void UnlockSpellsForScene(Dictionary<SpellKind, int> spells)
    {
        foreach (var pair in spells)
        {
            UnlockSpellForScene(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Unlocks every unit, spell and building of the side's race for this scene (test scenes).
    /// </summary>
    public void UnlockAll()
    {
        Dictionary<int, List<MonsterKind>> monsters;
        if (TiersSetup.Monsters.TryGetValue(Race, out monsters))
        {
            foreach (var tier in monsters.Values)
            {
                foreach (var kind in tier) UnlockMonsterForScene(kind, 1);
            }
        }
        Dictionary<int, List<SpellKind>> spells;
        if (TiersSetup.Spells.TryGetValue(Race, out spells))
        {
            foreach (var tier in spells.Values)
            {
                foreach (var kind in tier) UnlockSpellForScene(kind, 1);
            }
        }
        foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole)))
        {
            if (role == BuildingRole.None || role == BuildingRole.Undefined) continue;
            var kind = GetBuildingKind(role);
            if (kind != BuildingKind.None && !sessionPlayer.IsUnlocked(kind))
            {
                sessionPlayer.UnlockBuildingRaw(kind, 1);
            }
        }
    }

    public bool IsUnlocked(MonsterKind monsterKind)
    {
        int level;
        return MonsterLevel.TryGetValue(monsterKind, out level) && level > 0;
    }

    public bool IsUnlocked(SpellKind spellKind)
    {
        return HeroSpellLevel.ContainsKey(spellKind);
    }

    /// <summary>
    /// Unlocked for this scene and a spell of that race.
    /// </summary>
    public bool IsUnlocked(SpellKind spellKind, Race race)
    {
        if (!IsUnlocked(spellKind)) return false;
        var config = SpellsSetup.GetSpellConfig(spellKind);
        return config != null && (config.Race == race || config.Race == Race.None);
    }

    /// <summary>
    /// Whether the player can still act on this unit (research it, or unlock it with gold).
    /// </summary>
    public bool IsCanUnlock(MonsterKind monsterKind)
    {
        if (IsMonsterResearched(monsterKind) || IsMonsterResearching(monsterKind)) return false;
        return IsUnlocked(monsterKind) || UseCampaignProgress && sessionPlayer.CanUnlockMonster(monsterKind);
    }

    public bool IsCanUnlock(SpellKind spellKind)
    {
        if (IsSpellResearched(spellKind) || researchingSpells.ContainsKey(spellKind)) return false;
        return IsUnlocked(spellKind) || UseCampaignProgress && sessionPlayer.CanUnlockSpell(spellKind);
    }

    public int GetCurrentTier()
    {
        var main = Main;
        if (main != null && main.level > researchedTier && !IsUpgrading(main))
        {
            researchedTier = main.level;
        }
        return researchedTier;
    }

    /// <summary>
    /// The last tier of the race, capped by how far the main building may be upgraded here.
    /// </summary>
    internal int MaxTier
    {
        get
        {
            int max = 1;
            Dictionary<int, List<MonsterKind>> monsters;
            if (TiersSetup.Monsters.TryGetValue(Race, out monsters))
            {
                foreach (var tier in monsters.Keys) max = Math.Max(max, tier);
            }
            var mainKind = GetBuildingKind(BuildingRole.Main);
            if (mainKind != BuildingKind.None)
            {
                max = Math.Min(max, Math.Max(1, GameLogic.GetBuildingMaxLevelForMission(mainKind, this)));
            }
            return Math.Max(max, researchedTier);
        }
    }

    public bool IsTierResearched(int tier)
    {
        return tier <= GetCurrentTier();
    }

    /// <summary>
    /// A tier is researched by upgrading the main building.
    /// </summary>
    public bool IsTierReserching()
    {
        var main = Main;
        return main != null && IsUpgrading(main);
    }

    private static bool IsUpgrading(Building building)
    {
        return building.state == Building.State.Upgrading;
    }

    public bool IsAllowedToResearchTier()
    {
        var main = Main;
        return main != null && !IsUpgrading(main) && GetCurrentTier() < MaxTier && main.IsAllowedToUpgrade();
    }

    public GameResources GetNextTierResearchCost()
    {
        var main = Main;
        return main != null ? main.GetIngameUpgradeCost() : new GameResources();
    }

    public bool StartResearchTier()
    {
        if (!IsAllowedToResearchTier()) return false;
        return Main.StartUpgrade();
    }

    public int GetCurrentUnlockedTierForScene(Dictionary<int, List<MonsterKind>> monsters, Dictionary<int, List<SpellKind>> spells)
    {
        int result = 0;
        if (monsters != null)
        {
            foreach (var tier in monsters)
            {
                foreach (var kind in tier.Value)
                {
                    if (IsUnlocked(kind)) result = Math.Max(result, tier.Key);
                }
            }
        }
        if (spells != null)
        {
            foreach (var tier in spells)
            {
                foreach (var kind in tier.Value)
                {
                    if (IsUnlocked(kind)) result = Math.Max(result, tier.Key);
                }
            }
        }
        return result;
    }

    public bool IsInResearchedTier(MonsterKind monsterKind)
    {
        return TiersSetup.GetMonsterTier(Race, monsterKind) <= GetCurrentTier();
    }

    private bool IsInResearchedTier(SpellKind spellKind)
    {
        return TiersSetup.GetSpellTier(Race, spellKind) <= GetCurrentTier();
    }

    public bool IsMonsterResearched(MonsterKind monsterKind)
    {
        return researchedMonsters.Contains(monsterKind);
    }

    public bool IsMonsterResearching(MonsterKind monsterKind)
    {
        return researchingMonsters.ContainsKey(monsterKind);
    }

    public bool IsSpellResearched(SpellKind spellKind)
    {
        return researchedSpells.Contains(spellKind);
    }

    public bool IsAvailableForResearch(MonsterKind monsterKind)
    {
        return IsUnlocked(monsterKind) && !IsMonsterResearched(monsterKind) && !IsMonsterResearching(monsterKind)
               && IsInResearchedTier(monsterKind);
    }

    public bool IsAvailableForResearch(SpellKind spellKind)
    {
        return IsUnlocked(spellKind) && !IsSpellResearched(spellKind) && !researchingSpells.ContainsKey(spellKind)
               && IsInResearchedTier(spellKind);
    }

    public bool IsAllowedToResearchSpell(SpellKind spellKind)
    {
        return IsAvailableForResearch(spellKind);
    }

    private int GetMonsterLevel(MonsterKind monsterKind)
    {
        int level;
        return MonsterLevel.TryGetValue(monsterKind, out level) && level > 0 ? level : 1;
    }

    private int GetSpellLevel(SpellKind spellKind)
    {
        int level;
        return HeroSpellLevel.TryGetValue(spellKind, out level) && level > 0 ? level : 1;
    }

    public GameResources GetMonsterBuyCost(MonsterKind monsterKind)
    {
        return MonstersSetup.GetMonsterLevelConfig(monsterKind, GetMonsterLevel(monsterKind)).BuyCost;
    }

    public GameResources GetMonsterResearchCost(MonsterKind monsterKind)
    {
        return MonstersSetup.GetMonsterLevelConfig(monsterKind, GetMonsterLevel(monsterKind)).ResearchCost;
    }

    /// <summary>
    /// Pays the research cost and researches the unit over its research time; without consuming
    /// resources it is researched at once (level set-up, test scenes). A researched unit gets its
    /// build spell.
    /// </summary>
    public bool ResearchMonster(MonsterKind monsterKind, bool consumeResources = true)
    {
        if (IsMonsterResearched(monsterKind) || IsMonsterResearching(monsterKind)) return false;
        if (consumeResources)
        {
            if (!IsAvailableForResearch(monsterKind)) return false;
            if (!Consume(GetMonsterResearchCost(monsterKind))) return false;
            var config = MonstersSetup.GetMonsterConfig(monsterKind, true);
            float time = config != null && config.UnitConfig != null ? config.UnitConfig.ResearchTime : 0;
            if (time > 0)
            {
                researchingMonsters[monsterKind] = Time.time + time;
                return true;
            }
        }
        else
        {
            UnlockMonsterForScene(monsterKind, GetMonsterLevel(monsterKind));
        }
        CompleteMonsterResearch(monsterKind);
        return true;
    }

    public void ResearchMonsters(List<MonsterKind> monsters)
    {
        foreach (var monsterKind in monsters)
        {
            ResearchMonster(monsterKind, false);
        }
    }

    private void CompleteMonsterResearch(MonsterKind monsterKind)
    {
        researchingMonsters.Remove(monsterKind);
        researchedMonsters.Add(monsterKind);
        if (UnitBuildContainer.GetUnitBuidSpell(monsterKind) == null)
        {
            AddMonsterBuildSpell(monsterKind, GetMonsterLevel(monsterKind), SpellKind.BuildUnit, false, null);
        }
    }

    /// <summary>
    /// Pays the research cost and researches the hero spell over its research time; without
    /// consuming resources it is researched at once. A researched spell is given to the hero.
    /// </summary>
    public bool ResearchSpell(SpellKind spellKind, bool consumeResources = true)
    {
        if (researchingSpells.ContainsKey(spellKind)) return false;
        if (IsSpellResearched(spellKind))
        {
            GiveSpellToHero(spellKind);
            return !consumeResources;
        }
        if (consumeResources)
        {
            if (!IsAvailableForResearch(spellKind)) return false;
            var config = SpellsSetup.GetSpellConfig(spellKind);
            if (config == null || !Consume(config.ResearchCost)) return false;
            if (config.ResearchTime > 0)
            {
                researchingSpells[spellKind] = Time.time + config.ResearchTime;
                return true;
            }
        }
        else
        {
            UnlockSpellForScene(spellKind, GetSpellLevel(spellKind));
        }
        CompleteSpellResearch(spellKind);
        return true;
    }

    public void ResearchSpells(List<SpellKind> spells)
    {
        foreach (var spellKind in spells)
        {
            ResearchSpell(spellKind, false);
        }
    }

    /// <summary>
    /// Researches the race's starting spells (default attacks) at once.
    /// </summary>
    public void ResearchDefaultAttack(IEnumerable<SpellKind> spells)
    {
        foreach (var spellKind in spells)
        {
            ResearchSpell(spellKind, false);
        }
    }

    private void CompleteSpellResearch(SpellKind spellKind)
    {
        researchingSpells.Remove(spellKind);
        researchedSpells.Add(spellKind);
        GiveSpellToHero(spellKind);
    }

    /// <summary>
    /// Gives the hero an unlocked spell before it is researched, so its AI can watch it; it becomes
    /// usable once researched.
    /// </summary>
    public void PreResearchSpell(SpellKind spellKind)
    {
        GiveSpellToHero(spellKind);
    }

    public void AllowSkirmishSpell(SpellKind spellKind)
    {
        if (skirmishAI != null) skirmishAI.AllowSkirmishSpell(spellKind);
    }

    public void ReserveForSkirmishSpells(GameResources reserved)
    {
        if (skirmishAI != null) skirmishAI.ReserveForSpells(reserved);
    }

    private void UpdateResearch()
    {
        if (researchingMonsters.Count > 0)
        {
            foreach (var kind in new List<MonsterKind>(researchingMonsters.Keys))
            {
                if (researchingMonsters[kind] <= Time.time) CompleteMonsterResearch(kind);
            }
        }
        if (researchingSpells.Count > 0)
        {
            foreach (var kind in new List<SpellKind>(researchingSpells.Keys))
            {
                if (researchingSpells[kind] <= Time.time) CompleteSpellResearch(kind);
            }
        }
        if (ForceAutoResearchUnits || GlobalSetup.AllowAutoResearchUnits && Control == PlayerControl.Human)
        {
            foreach (var kind in new List<MonsterKind>(MonsterLevel.Keys))
            {
                if (IsAvailableForResearch(kind)) ResearchMonster(kind, !ForceAutoResearchUnits);
            }
        }
    }

    #endregion

    #region buildings

    public BuildingKind GetBuildingKind(BuildingRole role)
    {
        return BuildingsSetup.GetBuildingKind(Race, role);
    }

    #endregion

    #region units and spells

    /// <summary>
    /// Casts or queues the unit's build spell (it pays and builds when cast); without a build spell
    /// the unit is paid for and built at once.
    /// </summary>
    public bool BuildMonster(MonsterKind monsterKind)
    {
        if (!IsMonsterResearched(monsterKind)) return false;
        var spell = UnitBuildContainer.GetUnitBuidSpell(monsterKind);
        if (spell != null)
        {
            // As a build button does (UI.TryCastSpell): cast now if possible, else queue it.
            if (spell.IsCasting()) return false;
            if (spell.CanCast(false) && spell.Cast(null, true)) return true;
            return spell.spellContainer.Enqueue(spell);
        }
        if (!Consume(GetMonsterBuyCost(monsterKind))) return false;
        return BuildMonsterRaw(monsterKind) != null;
    }

    /// <summary>
    /// Spawns a unit built by this side at its spawn node and counts it.
    /// </summary>
    public Monster BuildMonsterRaw(MonsterKind monsterKind)
    {
        var monster = The.gameLogic.AddMonster(this, monsterKind, null, false, GetMonsterLevel(monsterKind), true);
        if (monster != null)
        {
            gameInfo.MonsterBuilt(monster);
        }
        return monster;
    }

    /// <summary>
    /// Adds a spell that builds monsterKind at the given level: cast time, cooldown and cost come
    /// from the unit's level config; every unit it builds is handed to monsterDelegate.
    /// </summary>
    public UnitBuildSpell AddMonsterBuildSpell(MonsterKind monsterKind, int level, SpellKind buildSpellKind, bool autoEnqueue,
        UnitBuildSpell.MonsterSpawnDelegate monsterDelegate)
    {
        var existing = UnitBuildContainer.GetUnitBuidSpell(monsterKind);
        if (existing != null) return existing;
        var prefab = PrefabLibrary.GetSpellPrefabConfig(buildSpellKind, true);
        if (prefab == null) return null;
        var levelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, Math.Max(1, level));
        var spellConfig = new SpellConfig
        {
            SpellKind = buildSpellKind,
            CastTime = levelConfig.BuildTime,
            CooldownDelay = levelConfig.BuildCooldown,
            CastCost = new GameResources(levelConfig.BuyCost),
            Race = Race,
        };
        // The HUD's unit button knows the spell by its unit.
        var spell = AddSpellTo(UnitBuildContainer, spellConfig.MakeLevel(Math.Max(1, level)), prefab, s =>
        {
            var build = s as UnitBuildSpell;
            if (build != null) build.monsterKind = monsterKind;
        }) as UnitBuildSpell;
        if (spell == null) return null;
        spell.monsterDelegate = monsterDelegate ?? (m => { });
        if (autoEnqueue)
        {
            UnitBuildContainer.Enqueue(spell);
        }
        return spell;
    }

    /// <summary>
    /// Adds a spell whose effect is a callback (test scenes); the icon replaces the spell's own.
    /// </summary>
    public CustomSpell AddCustomSpell(CustomSpell.Callback effect, CustomSpell.Callback onEnqueue, Texture2D icon)
    {
        var prefab = PrefabLibrary.GetSpellPrefabConfig(SpellKind.CustomSpell, true);
        if (prefab == null) return null;
        var spellConfig = new SpellConfig { SpellKind = SpellKind.CustomSpell, Race = Race };
        var spell = AddSpellTo(CustomSpellContainer, spellConfig.MakeLevel(1), prefab) as CustomSpell;
        if (spell == null) return null;
        spell.EffectCallback = effect ?? (() => { });
        spell.EnqueueCallback = onEnqueue ?? (() => { });
        if (icon != null && spell.prefabConfig != null)
        {
            spell.prefabConfig.Icon = icon;
        }
        return spell;
    }

    /// <summary>
    /// Adds a spell to a container and returns the spell object it created.
    /// </summary>
    internal static Spell AddSpellTo(SpellContainer container, SpellLevelConfig config, SpellPrefabConfig prefab, Action<Spell> setUp = null)
    {
        var before = new HashSet<Spell>();
        foreach (Spell spell in container.allSpells) before.Add(spell);
        container.AddSpell(config, prefab, setUp);
        foreach (Spell spell in container.allSpells)
        {
            if (!before.Contains(spell)) return spell;
        }
        return null;
    }

    /// <summary>
    /// Spawns the side's hero (at its spawn node unless given) with the researched spells.
    /// </summary>
    public Monster AddHero(Node spawn = null)
    {
        var current = Hero;
        if (current != null) return current;
        hero = The.gameLogic.SpawnMonster(this, sessionPlayer.HeroMonster, spawn, false, CurrentHeroLevel, true);
        if (hero != null)
        {
            foreach (var spellKind in researchedSpells)
            {
                GiveSpellToHero(spellKind);
            }
        }
        return hero;
    }

    private void GiveSpellToHero(SpellKind spellKind)
    {
        var current = Hero;
        if (current == null || current.SpellContainer == null || current.SpellContainer.Get(spellKind) != null) return;
        var config = SpellsSetup.GetSpellConfig(spellKind);
        var prefab = PrefabLibrary.GetSpellPrefabConfig(spellKind, true);
        if (config == null || prefab == null) return;
        current.SpellContainer.AddSpell(config.MakeLevel(GetSpellLevel(spellKind), CurrentHeroLevel), prefab);
    }

    /// <summary>
    /// Re-reads the hero's spell configs (after a hero level-up changed them).
    /// </summary>
    public void ApplySpellConfigs()
    {
        var current = Hero;
        if (current == null || current.SpellContainer == null) return;
        foreach (Spell spell in current.SpellContainer.allSpells)
        {
            var config = SpellsSetup.GetSpellConfig(spell.spellKind);
            if (config != null)
            {
                spell.config = config.MakeLevel(GetSpellLevel(spell.spellKind), CurrentHeroLevel);
            }
        }
    }

    /// <summary>
    /// Gives the hero the config its skills make (skills were already recalculated).
    /// </summary>
    public void ApplySkillsNoCalculate()
    {
        var current = Hero;
        if (current != null && UseCampaignProgress)
        {
            current.SetConfig(sessionPlayer.GetHeroConfigRaw());
        }
    }

    public void OnHeroLevelUp()
    {
        if (The.gameLogic != null && The.gameLogic.gui != null && this == The.Players.Local)
        {
            The.gameLogic.gui.ShowLevelUpParticles();
        }
    }

    /// <summary>
    /// Casts one of the hero's spells; with consumeResources false its cost is not taken.
    /// </summary>
    public bool Cast(SpellKind spellKind, Attackable target = null, bool consumeResources = false)
    {
        var current = Hero;
        Spell spell = current != null && current.SpellContainer != null ? current.SpellContainer.Get(spellKind) : null;
        if (spell == null)
        {
            spell = CustomSpellContainer.Get(spellKind);
        }
        if (spell == null)
        {
            Debug.LogWarning(player + " has no spell " + spellKind + " to cast");
            return false;
        }
        return spell.Cast(target, ignoreCost: !consumeResources);
    }

    /// <summary>
    /// Keyboard moves of the local hero.
    /// </summary>
    public void ProcessInput()
    {
        if (cInput.GetKey("Left"))
        {
            MoveHeroOneFrame(GraphDirection.Left);
        }
        else if (cInput.GetKey("Right"))
        {
            MoveHeroOneFrame(GraphDirection.Right);
        }
    }

    /// <summary>
    /// Walks the hero in a direction for this frame; it stops when no move is asked the next frame.
    /// </summary>
    public void MoveHeroOneFrame(GraphDirection direction)
    {
        var current = Hero;
        if (current == null || !current.CanMove()) return;
        if (!manualMoving || current.graphTraveler.state != GraphTraveler.State.Walk || current.graphTraveler.WantDirection != direction)
        {
            // A non-automatic start walks two frames and is not renewed by the same call again, so
            // the hero walks on by itself until Update sees the calls stop.
            current.StartMove(direction, true);
        }
        manualMoving = true;
        manualMoveFrame = Time.frameCount;
    }

    public void ShootHero()
    {
        var current = Hero;
        if (current == null || current.SpellContainer == null) return;
        var spell = current.SpellContainer.DefaultSpell;
        if (spell != null && !spell.IsCasting())
        {
            The.ui.TryCastSpell(spell);
        }
    }

    /// <summary>
    /// A depth offset for a new unit between minZ and maxZ, spread so units walking one path do not
    /// overlap.
    /// </summary>
    public float GetBestOffset(float minZ, float maxZ)
    {
        spawnOffsetIndex++;
        float share = (spawnOffsetIndex * 0.618034f) % 1f;
        return minZ + (maxZ - minZ) * share;
    }

    public IEnumerable<Monster> GetMonstersOnGraphWithin(GraphPosition position, float distance, PlayerClass owner)
    {
        var center = position.GetRealPosition();
        foreach (var attackable in The.Cells.GetAllUnitsForPlayer(owner))
        {
            var monster = attackable.monster;
            if (monster != null && monster.IsAlive() && Mathf.Abs(attackable.Position.x - center.x) < distance)
            {
                yield return monster;
            }
        }
    }

    public void AddToNewGroup(Attackable attackable)
    {
        if (attackable == null || attackable.monster == null) return;
        var group = new MonsterGroup();
        group.Add(attackable.monster);
        Groups.Add(group);
    }

    public void OnDie(GameResources cost)
    {
        if (cost != null) deadCost += cost.GetTotalResources();
    }

    #endregion

    #region statistics

    /// <summary>
    /// Starts sampling the statistics the skirmish AI compares with its enemy's.
    /// </summary>
    public void CalculateStatistics()
    {
        collectStatistics = true;
        SampleStatistics();
    }

    internal float AverageArmyPower { get; private set; }

    internal float MedianOwnedField
    {
        get
        {
            if (fieldSamples.Count == 0) return ownedField;
            var sorted = new List<float>(fieldSamples);
            sorted.Sort();
            return sorted[sorted.Count / 2];
        }
    }

    internal bool LosingArmyPower
    {
        get { return Enemy != null && AverageArmyPower < Enemy.AverageArmyPower; }
    }

    internal bool LosingDeadCost
    {
        get { return Enemy != null && deadCost > Enemy.deadCost; }
    }

    internal bool LosingField
    {
        get { return Enemy != null && ownedField < Enemy.ownedField; }
    }

    internal bool LosingTakenDamage
    {
        get { return Enemy != null && takenDamage > Enemy.takenDamage; }
    }

    private void SampleStatistics()
    {
        if (The.Cells == null || DefaultSpawn == null || DefaultTarget == null) return;
        armyPower = 0;
        float spawnX = DefaultSpawn.transform.position.x;
        float width = DefaultTarget.transform.position.x - spawnX;
        float front = 0;
        foreach (var attackable in The.Cells.GetAllUnitsForPlayer(this))
        {
            if (attackable.monster == null) continue;
            armyPower += attackable.HP;
            if (Mathf.Abs(width) > 0.0001f)
            {
                front = Mathf.Max(front, Mathf.Clamp01((attackable.Position.x - spawnX) / width));
            }
        }
        ownedField = front;
        fieldSamples.Add(front);
        if (fieldSamples.Count > 30) fieldSamples.RemoveAt(0);
        AverageArmyPower = AverageArmyPower * 0.8f + armyPower * 0.2f;
        takenDamage = 0;
        foreach (var building in OwnWorkingBuildings())
        {
            takenDamage += building.attackable.MaxHP - building.attackable.HP;
        }
    }

    #endregion

    #region frame

    /// <summary>
    /// Builds the side's graphs between its spawn and target nodes, and opens its vision around the
    /// spawn.
    /// </summary>
    internal void ManualStart(Node spawn, Node target)
    {
        DefaultSpawn = spawn;
        DefaultTarget = target;
        if (spawn != null && target != null)
        {
            DefaultDirection = Graph.GetDirection(spawn, target);
        }
        MobGraph = MakeGraph(false);
        HeroGraph = MakeGraph(true);
        if (spawn != null)
        {
            Vision.UpdateVision(spawn.transform, VisionMap.InitialRange);
        }
    }

    private PlayerGraph MakeGraph(bool forHero)
    {
        var graph = new PlayerGraph(NodeKind.Waypoint) { Graph = The.Graph, player = this, ForHero = forHero };
        try
        {
            graph.ManualStart(DefaultSpawn, DefaultTarget);
            graph.BuildGraph();
        }
        catch (Exception exception)
        {
            Debug.LogError("Cannot build the graph of " + player + ": " + exception.Message);
        }
        return graph;
    }

    internal void Update()
    {
        // In a network game the other peer runs its own side's economy.
        if (IsOwner)
        {
            GenerateResources(Time.deltaTime);
            UpdateResearch();
        }
        // The HUD's counters and buttons show the local stock once a frame, not in the middle of a
        // purchase that changes it.
        if (stockChanged && this == The.Players.Local && The.gameLogic.gui != null)
        {
            stockChanged = false;
            The.gameLogic.gui.NotifyResourcesGathered();
        }
        if (manualMoving && Time.frameCount - manualMoveFrame > 1)
        {
            manualMoving = false;
            var current = Hero;
            if (current != null) current.StopMove();
        }
        if (collectStatistics && Time.time >= nextStatisticsTime)
        {
            nextStatisticsTime = Time.time + StatisticsPeriod;
            SampleStatistics();
        }
        // Monsters of one kind walking together are stacked into groups.
        for (int i = Groups.Count - 1; i >= 0; i--)
        {
            Groups[i].Update();
            if (Groups[i].IsEmpty())
            {
                Groups.RemoveAt(i);
            }
            else
            {
                Groups[i].AttachNearest(this);
            }
        }
    }

    /// <summary>
    /// Drops the side's scene objects when the scene ends.
    /// </summary>
    public void Clear()
    {
        Groups.Clear();
        hero = null;
        OldHero = null;
        skirmishAI = null;
        incomeRemainder.Clear();
        if (sessionPlayer.player == this)
        {
            sessionPlayer.player = null;
        }
    }

    /// <summary>
    /// Which progress a side of a campaign level uses: the level's own settings for it over the
    /// campaign's default, merged onto a blank progress; a side neither names gets a blank one.
    /// </summary>
    public static SessionPlayer AutoMerge(Player side, Dictionary<Player, SessionPlayer> defaults, Dictionary<Player, InitialProgress> levelPlayers)
    {
        SessionPlayer result;
        if (defaults != null && defaults.ContainsKey(side))
        {
            result = defaults[side].Clone();
            // As Players does for the computer's default: the bare default gets its progress entries.
            result.CheckHero();
        }
        else
        {
            result = new InitialProgress().Clone(Campaign.None);
        }
        if (levelPlayers != null && levelPlayers.ContainsKey(side))
        {
            result.Merge(levelPlayers[side]);
        }
        return result;
    }

    #endregion

    /// <summary>
    /// The side's unit build spells, one per researched unit.
    /// </summary>
    internal class UnitBuildSpells : SpellContainer
    {
        public UnitBuildSpells(PlayerClass owner) : base(null, null, owner)
        {
        }

        public UnitBuildSpell GetUnitBuidSpell(MonsterKind monsterKind)
        {
            foreach (Spell spell in allSpells)
            {
                var buildSpell = spell as UnitBuildSpell;
                if (buildSpell != null && buildSpell.monsterKind == monsterKind) return buildSpell;
            }
            return null;
        }
    }

    /// <summary>
    /// What a side has seen of the map, along x: it starts around the spawn and grows where its
    /// units look; it can be shared between allies or turned off.
    /// </summary>
    internal class VisionMap
    {
        internal const float InitialRange = 15f;
        private const float FadeWidth = 2f;

        private bool fogDisabled;
        private bool any;
        private float minX;
        private float maxX;

        public void DisableFog()
        {
            fogDisabled = true;
        }

        public void UpdateVision(Transform center, float range)
        {
            if (center == null) return;
            Open(center.position.x - range, center.position.x + range);
        }

        /// <summary>
        /// Opens everything up to x from what is already seen.
        /// </summary>
        public void SetVision(float x)
        {
            if (!any)
            {
                Open(x, x);
                return;
            }
            Open(Mathf.Min(minX, x), Mathf.Max(maxX, x));
        }

        private void Open(float from, float to)
        {
            if (!any)
            {
                minX = from;
                maxX = to;
                any = true;
                return;
            }
            minX = Mathf.Min(minX, from);
            maxX = Mathf.Max(maxX, to);
        }

        public bool IsVisible(Vector3 position)
        {
            return fogDisabled || any && position.x >= minX && position.x <= maxX;
        }

        public bool IsVisible(BuildingSpawn spawn)
        {
            return spawn != null && IsVisible(spawn.transform.position);
        }

        /// <summary>
        /// 1 inside what is seen, fading to 0 over FadeWidth units outside it.
        /// </summary>
        public float GetVisionK(Vector3 position)
        {
            if (fogDisabled) return 1;
            if (!any) return 0;
            float outside = Mathf.Max(minX - position.x, position.x - maxX);
            if (outside <= 0) return 1;
            return Mathf.Clamp01(1 - outside / FadeWidth);
        }
    }
}
