using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The hub of a level scene. On Awake it builds the map's graph, registers the scene's prefabs and
/// itself through The.Set and creates the sides; on Start it sets up the slots, the sides' graphs,
/// the UI and the initial buildings, then starts the game (a network game starts when both peers are
/// ready). While the game runs it ticks the sides, spawns monsters, runs the waves and the computer
/// AI, drops and collects resources, keeps the pause stack, and in skirmish and network games
/// respawns heroes and ends the game when a side's main building falls.
/// </summary>
public class GameLogic : MonoBehaviour
{
    public Style style;
    public GUISkin DefaultSkin;
    public GameDimenstion Dimension = GameDimenstion._3D;
    public PrefabConfigList PrefabConfigList;
    public List<PrefabConfig> PrefabConfigs;
    /// <summary>
    /// Seconds before a fallen hero comes back in skirmish and network games.
    /// </summary>
    public float HeroRespawnDelay = 10;

    // The hacking state the save checks keep (PintHelper), as the save and prefs code reads it.
    public static bool WasHacked {
        get { return PintHelper.WasHacked; }
    }

    internal GameGUI gui;
    internal InputManager inputManager;
    internal List<BuildingSpawn> buildingSpawns = new List<BuildingSpawn>();
    internal CameraScroller cameraScroller = new CameraScroller();
    internal BackgroundCameraDialogs BackgroundCamera = new BackgroundCameraDialogs();
    internal AudioListenerFollower audioFollower;
    internal SoundQueue soundQueue;
    internal Dictionary<Race, RacePrefabConfig> raceSoundsMap = new Dictionary<Race, RacePrefabConfig>();
    internal InvisibilityRegions invisibilityRegions = new InvisibilityRegions();
    internal Dialogs dialog;
    internal FPS fps;
    internal WaveRunner waves;
    internal ExpProgressListener SkirmishListener;

    internal bool GameStarted;
    internal bool GameEnded;
    internal bool GameEndedWithCheats;
    internal bool PreWinCalled;
    internal bool WinLevelCalled;
    internal bool ResurrectWindowCalled;
    internal bool AllowAggro = true;
    internal bool AllowRessurect;
    internal bool AllowWaveSpells = true;
    internal bool SkirmishAiInCinematicEnabled;
    internal float GameTimeScale = 1;
    /// <summary>
    /// Whether kills give the hero experience (a cinematic may turn it off).
    /// </summary>
    internal bool ExpGainEnabled { get; private set; } = true;

    private NetworkLogic networkLogic;
    private UI ui;
    private NativeScenario scenario;
    private List<Slot> slots = new List<Slot>();
    private bool uiReady;
    private bool skirmishHeroAiEnabled;
    private int monsterCount;
    private int droppedGold;
    private float gameStartTime;
    private float? gameEndTime;
    private float nightK;
    private Color nightColor;
    private readonly HashSet<Player> spawnDisallowed = new HashSet<Player>();
    private readonly List<PauseEntry> pauses = new List<PauseEntry>();
    private readonly Dictionary<PlayerClass, float> heroRespawnTime = new Dictionary<PlayerClass, float>();
    private readonly HashSet<PlayerClass> sidesWithMain = new HashSet<PlayerClass>();

    private struct PauseEntry
    {
        public bool Manual;
        public bool StopTime;
    }

    public static bool NeedConsole
    {
        get { return GlobalSetup.ShowLog; }
    }

    #region start

    private void Awake()
    {
        networkLogic = GetComponent<NetworkLogic>();
        soundQueue = GetComponent<SoundQueue>();
        fps = GetComponent<FPS>();
        audioFollower = Object.FindObjectOfType(typeof(AudioListenerFollower)) as AudioListenerFollower;
        dialog = Object.FindObjectOfType(typeof(Dialogs)) as Dialogs;
        if (style == null) style = new Style();
        inputManager = GetComponent<InputManager>();
        gui = Object.FindObjectOfType(typeof(GameGUI)) as GameGUI;
        ui = Object.FindObjectOfType(typeof(UI)) as UI;
        scenario = Object.FindObjectOfType(typeof(NativeScenario)) as NativeScenario;
        waves = new WaveRunner(this);

        var sounds = Object.FindObjectOfType(typeof(SoundsSetup)) as SoundsSetup;
        if (sounds != null && sounds.Advisor != null)
        {
            foreach (var raceSounds in sounds.Advisor)
            {
                if (raceSounds != null) raceSoundsMap[raceSounds.race] = raceSounds;
            }
        }

        var graph = new Graph();
        graph.BuildGraph();
        var allGraph = new PlayerGraph(NodeKind.Waypoint);
        try
        {
            allGraph.BuildAllGraph(graph);
        }
        catch (Exception exception)
        {
            Debug.LogError("Level graph: " + exception.Message);
        }
        The.Set(this, networkLogic, PrefabConfigList, PrefabConfigs, graph, allGraph, ui);

        // Skirmish and network sides are made before the level loads; campaign and test scenes
        // make theirs here.
        if (The.Players == null || The.Players.players.Count == 0)
        {
            The.CreatePlayers();
        }
        cameraScroller.RebuildGraph();
    }

    private void Start()
    {
        foreach (Slot slot in Object.FindObjectsOfType(typeof(Slot)))
        {
            slot.ManualStart();
            slots.Add(slot);
            if (slot.buildingSpawn != null) buildingSpawns.Add(slot.buildingSpawn);
        }
        if (NetworkLogic.IsNetworkGame() && !NetworkLogic.IsClient())
        {
            foreach (var node in The.Graph.nodes)
            {
                node.SyncronizeId();
            }
        }

        foreach (var pair in The.Players.players)
        {
            Node spawn, target;
            FindSpawnAndTarget(pair.Value, out spawn, out target);
            pair.Value.ManualStart(spawn, target);
        }

        try
        {
            ui.ManualAwake();
            ui.ManualStart();
            uiReady = true;
            gui.ManualStartAndAddBottomPanel();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }

        foreach (var slot in slots)
        {
            slot.ManualStart2();
        }

        if (scenario != null)
        {
            scenario.OnGuiStart();
        }
        if (!NetworkLogic.IsNetworkGame())
        {
            StartGame();
        }
    }

    /// <summary>
    /// A side starts at its main building's slot and heads for the other side's; without main
    /// buildings the human side starts at the leftmost waypoint and the computer side at the
    /// rightmost.
    /// </summary>
    private void FindSpawnAndTarget(PlayerClass side, out Node spawn, out Node target)
    {
        Node humanMain = FindMainSlotNode(Player.Human);
        Node computerMain = FindMainSlotNode(Player.Computer);
        Node left = null, right = null;
        foreach (var node in The.Graph.nodes)
        {
            if (node.NodeKind != NodeKind.Waypoint) continue;
            if (left == null || node.transform.position.x < left.transform.position.x) left = node;
            if (right == null || node.transform.position.x > right.transform.position.x) right = node;
        }
        Node humanSide = humanMain ?? left;
        Node computerSide = computerMain ?? right;
        if (IsHumanSide(side.player))
        {
            spawn = humanSide;
            target = computerSide;
        }
        else
        {
            spawn = computerSide;
            target = humanSide;
        }
    }

    private static bool IsHumanSide(Player side)
    {
        return side == Player.Human || side == Player.HumanAlly || side == Player.Network1;
    }

    private Node FindMainSlotNode(Player side)
    {
        foreach (var spawn in buildingSpawns)
        {
            if (spawn.InitialPlayer != side || spawn.slot == null) continue;
            bool main = spawn.InitialBuilding == BuildingRole.Main;
            if (!main && spawn.InitialBuildingExact != BuildingKind.Undefined && spawn.InitialBuildingExact != BuildingKind.None)
            {
                main = BuildingsSetup.GetBuildingConfig(spawn.InitialBuildingExact).BuildingRole == BuildingRole.Main;
            }
            if (main) return spawn.slot.Node;
        }
        return null;
    }

    /// <summary>
    /// Skirmish and network games, and test scenes without a scenario, are run by GameLogic itself:
    /// heroes, the computer's AI and the end when a main building falls.
    /// </summary>
    private bool RunsSidesItself
    {
        get
        {
            return Session.GameType == GameType.Skirmish || Session.GameType == GameType.Network
                   || Session.GameType == GameType.Dev && scenario == null;
        }
    }

    /// <summary>
    /// Starts the game: scenario scripts begin once GameStarted is set.
    /// </summary>
    internal void StartGame()
    {
        if (GameStarted) return;
        GameStarted = true;
        gameStartTime = Time.time;
        // Equipped artifacts wear from here, not from the time spent in the menus.
        if (Session.sessionPlayer != null) Session.sessionPlayer.OnGameStart();
        // A campaign level or a network game takes a life; FinishLevel gives it back after a win or a network game.
        var service = Session.IntegrationService;
        if ((Session.GameType == GameType.Campaign || Session.GameType == GameType.Network) && service != null && !service.IsPremiumAccount())
        {
            service.Consume(WealthType.LIVES, 1, TransactionType.SpendLife);
        }
        if (RunsSidesItself)
        {
            foreach (var side in MainSides())
            {
                if (!side.IsOwner) continue;
                // Each side starts with its race's default attack researched, so its hero can shoot.
                List<SpellKind> spells;
                if (MultiplayerSetup.InitialSpells.TryGetValue(side.Race, out spells)) side.ResearchDefaultAttack(spells);
                side.AddHero();
                if (side.Control == PlayerControl.Computer && side.skirmishAI == null)
                {
                    AddComputerAI(side, new SkirmishConfig());
                }
            }
        }
        if (Session.GameType == GameType.Campaign && scenario != null)
        {
            scenario.OnStartLevel();
        }
    }

    private IEnumerable<PlayerClass> MainSides()
    {
        var local = The.Players.Local;
        if (local != null)
        {
            yield return local;
            if (local.Enemy != null) yield return local.Enemy;
        }
    }

    #endregion

    #region frame

    private void Update()
    {
        if (The.Players == null) return;
        BackgroundCamera.dialogs.RemoveAll(d => d == null);
        if (!GameStarted) return;
        foreach (var side in new List<PlayerClass>(The.Players.players.Values))
        {
            // One side's failure is logged and does not stop the other sides' frame.
            try
            {
                side.Update();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
        if (uiReady)
        {
            ui.ManualUpdate();
        }
        if (RunsSidesItself && !GameEnded)
        {
            RespawnHeroes();
            CheckMainBuildings();
        }
    }

    private void LateUpdate()
    {
        cameraScroller.LateUpdate(The.camera);
    }

    private void OnDestroy()
    {
        if (The.gameLogic == this)
        {
            The.OnGameEnd();
        }
    }

    private void RespawnHeroes()
    {
        foreach (var side in MainSides())
        {
            if (!side.IsOwner || side.Hero != null || side.Main == null || !IsSpawnAllowed(side)) continue;
            float time;
            if (!heroRespawnTime.TryGetValue(side, out time))
            {
                heroRespawnTime[side] = Time.time + HeroRespawnDelay;
            }
            else if (Time.time >= time)
            {
                heroRespawnTime.Remove(side);
                side.AddHero();
            }
        }
    }

    /// <summary>
    /// The side whose main building fell loses; in a network game the server decides.
    /// </summary>
    private void CheckMainBuildings()
    {
        foreach (var side in MainSides())
        {
            if (side.Main != null)
            {
                sidesWithMain.Add(side);
                continue;
            }
            if (!sidesWithMain.Contains(side)) continue;
            if (NetworkLogic.IsNetworkGame())
            {
                if (!NetworkLogic.IsClient()) networkLogic.SetLoser(side);
            }
            else
            {
                Session.FinishLevel(side == The.Players.Local ? FinishState.Lose : FinishState.Win);
            }
            return;
        }
    }

    #endregion

    #region monsters

    /// <summary>
    /// Spawns a monster for player at spawn (its spawn node by default). The level is level if
    /// given, else monsterWaveLevel, else the player's level of that unit. With checkAllowSpawn,
    /// nothing is spawned while spawning is disallowed for the player.
    /// </summary>
    public Monster AddMonster(PlayerClass player, MonsterKind monsterKind, Node spawn = null, bool idle = false,
        int? level = null, bool checkAllowSpawn = false, int? monsterWaveLevel = null)
    {
        if (player == null) return null;
        if (checkAllowSpawn && !IsSpawnAllowed(player)) return null;
        int monsterLevel = level ?? monsterWaveLevel ?? (player.MonsterLevel.ContainsKey(monsterKind) ? player.MonsterLevel[monsterKind] : 1);
        return SpawnMonster(player, monsterKind, spawn, idle, monsterLevel, false);
    }

    internal Monster SpawnMonster(PlayerClass player, MonsterKind monsterKind, Node spawn, bool idle, int level, bool hero)
    {
        var prefabConfig = PrefabLibrary.GetMonsterPrefabConfig(monsterKind, true);
        var monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind, true);
        if (prefabConfig == null || monsterConfig == null) return null;
        level = Mathf.Clamp(level, 1, Mathf.Max(1, MonstersSetup.GetMaxLevel(monsterKind)));
        MonsterLevelConfig levelConfig = hero && player.UseCampaignProgress
            ? player.sessionPlayer.GetHeroConfigRaw()
            : MonstersSetup.GetMonsterLevelConfig(monsterKind, level);

        var node = spawn ?? player.DefaultSpawn;
        var position = node != null ? node.transform.position : prefabConfig.transform.position;
        var instance = NetworkLogic.NetworkInstantiate(prefabConfig.transform, position, Quaternion.identity);
        var monster = instance.GetComponent<Monster>();
        if (monster == null)
        {
            Debug.LogError("Prefab of " + monsterKind + " has no Monster");
            Object.Destroy(instance.gameObject);
            return null;
        }
        if (!instance.gameObject.activeSelf) instance.gameObject.SetActive(true);

        monsterCount++;
        var monsterName = monsterKind + " " + player.Name + " " + monsterCount;
        var unitConfig = levelConfig.UnitLevelConfig;
        Vector3 offset = unitConfig.PositionOffset + new Vector3(0, 0, -player.GetBestOffset(unitConfig.MinZ, unitConfig.MaxZ));
        monster.ConfigureComponents(player, monsterKind, levelConfig, monsterName, level, hero, node, idle, offset);
        if (NetworkLogic.IsNetworkGame())
        {
            monster.GetComponent<NetworkView>().RPC("ConfigureMonsterRPC", RPCMode.Others, player.NetworkPlayer,
                (int)monsterKind, level, monsterName, offset, hero);
        }

        monster.SpellContainer = new SpellContainer(monster.attackable, monster.animator, player);
        foreach (var spellConfig in monsterConfig.SpellConfig)
        {
            // A hero's other spells come from research (PlayerClass.ResearchSpell).
            if (hero && !spellConfig.DefaultAttack) continue;
            var spellPrefab = PrefabLibrary.GetSpellPrefabConfig(spellConfig.SpellKind, true);
            if (spellPrefab == null) continue;
            monster.SpellContainer.AddSpell(hero ? spellConfig.MakeLevel(level, player.CurrentHeroLevel) : spellConfig.MakeLevel(level), spellPrefab);
        }
        if (monsterConfig.DeathSpell != null)
        {
            var deathPrefab = PrefabLibrary.GetSpellPrefabConfig(monsterConfig.DeathSpell.SpellKind, true);
            if (deathPrefab != null)
            {
                monster.DeathSpellContainer.AddSpell(monsterConfig.DeathSpell.MakeLevel(level), deathPrefab);
            }
        }

        The.Cells.Add(monster.attackable);
        player.AddToNewGroup(monster.attackable);

        if (hero)
        {
            if (player.Control == PlayerControl.Human && !skirmishHeroAiEnabled)
            {
                monster.AddAI<HeroAI>();
            }
            else
            {
                monster.AddAI<SkirmishHeroAI>();
            }
        }
        else if (monster.ai == null)
        {
            monster.AddAI<MobAI>();
        }
        else
        {
            var ai = monster.ai;
            ai.ManualAwake();
            ai.monster = monster;
            ai.attackable = monster.attackable;
            monster.attackable.ai = ai;
            ai.SpellContainer = monster.SpellContainer;
            ai.enabled = true;
            ai.ManualStart(idle);
        }
        return monster;
    }

    /// <summary>
    /// The level of a unit in a campaign level: the player's own units keep their progress level;
    /// the computer's follow the campaign's table for the level plus the difficulty's added levels.
    /// </summary>
    public int DetectMonsterLevel(Campaign campaign, Player side, MonsterKind monsterKind, int levelIndex)
    {
        int level = 1;
        if (IsHumanSide(side))
        {
            if (Session.sessionPlayer != null) level = Session.sessionPlayer.GetMonsterLevel(monsterKind);
        }
        else
        {
            CampaignConfig config;
            if (CampaignSetup.Campaigns.TryGetValue(campaign, out config) && config.MonsterMinLevel != null && config.MonsterMinLevel.ContainsKey(monsterKind))
            {
                level = config.MonsterMinLevel[monsterKind].GetIntValue(levelIndex);
            }
            if (Session.sessionPlayer != null) level += Session.sessionPlayer.GetMonsterAddLevel();
        }
        return Mathf.Clamp(level, 1, Mathf.Max(1, MonstersSetup.GetMaxLevel(monsterKind)));
    }

    public Monster FindAnyMonster(Player side, MonsterKind monsterKind)
    {
        foreach (var attackable in The.Cells.GetAllUnits())
        {
            var monster = attackable.monster;
            if (monster != null && monster.IsAlive() && attackable.player != null && attackable.player.player == side && monster.MonsterKind == monsterKind)
            {
                return monster;
            }
        }
        return null;
    }

    public Building FindAnyBuilding(Player side, BuildingRole role)
    {
        foreach (var spawn in buildingSpawns)
        {
            var building = spawn.building;
            if (building != null && Building.IsAlive(building) && building.buildingRole == role && building.attackable.player.player == side)
            {
                return building;
            }
        }
        return null;
    }

    public void AllowSpawn(Player side)
    {
        spawnDisallowed.Remove(side);
    }

    public void DisallowSpawn(Player side)
    {
        spawnDisallowed.Add(side);
    }

    public bool IsSpawnAllowed(PlayerClass player)
    {
        return player != null && !spawnDisallowed.Contains(player.player);
    }

    public bool IsVisible(PlayerClass viewer, Attackable target, Attackable observer)
    {
        // A unit inside an invisibility region is seen only by someone inside one too.
        return invisibilityRegions.IsVisible(target.Position) || observer != null && !invisibilityRegions.IsVisible(observer.Position);
    }

    public void AddInvisibleRegion(Vector3 center, float radius, float duration, float delay)
    {
        invisibilityRegions.AddInvisibleRegion(center, radius, duration, delay);
    }

    public void EnableExpGain()
    {
        ExpGainEnabled = true;
    }

    public void DisableExpGain()
    {
        ExpGainEnabled = false;
    }

    #endregion

    #region computer AI

    public SkirmishAI AddComputerAI(PlayerClass player, SkirmishConfig config)
    {
        RemoveSkimishAI(player);
        var holder = new GameObject("SkirmishAI " + player.player);
        holder.transform.parent = transform;
        var ai = holder.AddComponent<SkirmishAI>();
        player.skirmishAI = ai;
        ai.ManualStart(player, config);
        return ai;
    }

    public void RemoveSkimishAI(PlayerClass player)
    {
        if (player.skirmishAI != null)
        {
            Object.Destroy(player.skirmishAI.gameObject);
            player.skirmishAI = null;
        }
    }

    /// <summary>
    /// The hero of that side is controlled by hand again.
    /// </summary>
    public void RemoveSkirmishHeroAi(PlayerClass player)
    {
        var hero = player.Hero;
        if (hero != null && hero.ai is SkirmishHeroAI)
        {
            hero.AddAI<HeroAI>();
        }
    }

    public bool IsSkirmishAiEnabled()
    {
        return skirmishHeroAiEnabled;
    }

    /// <summary>
    /// Lets the AI play the local hero, or gives it back to the player.
    /// </summary>
    public void TogleSkirmishAI()
    {
        skirmishHeroAiEnabled = !skirmishHeroAiEnabled;
        var hero = The.Players.Local.Hero;
        if (hero != null)
        {
            if (skirmishHeroAiEnabled)
            {
                hero.AddAI<SkirmishHeroAI>();
            }
            else
            {
                hero.AddAI<HeroAI>();
            }
        }
        if (SkirmishListener != null)
        {
            SkirmishListener.NotifySkirmishChange(skirmishHeroAiEnabled);
        }
    }

    public void DisableSkirmishAi()
    {
        if (skirmishHeroAiEnabled)
        {
            TogleSkirmishAI();
        }
    }

    #endregion

    #region resources and drops

    /// <summary>
    /// Drops amount of a resource at a graph position, split between count pickups.
    /// </summary>
    public void DropResource(ResourceType resourceType, int amount, GraphPosition position, int count)
    {
        if (resourceType == ResourceType.Gold)
        {
            // Gold drops only in a campaign level, in one play no more than its limit for the difficulty played.
            amount = Session.GameType != GameType.Campaign ? 0
                : Math.Min(amount, Session.CurrentLevel.GetGoldDropLimit(Session.sessionPlayer.DifficultyLevel) - droppedGold);
            if (amount <= 0) return;
            droppedGold += amount;
        }
        count = Math.Max(1, count);
        var prefab = Resources.Load("DroppedResource" + resourceType, typeof(DroppedResource)) as DroppedResource;
        if (prefab == null)
        {
            Debug.LogError("No dropped resource prefab for " + resourceType);
            return;
        }
        for (int i = 0; i < count; i++)
        {
            int part = amount / count + (i == 0 ? amount % count : 0);
            var drop = Object.Instantiate(prefab) as DroppedResource;
            drop.gameObject.SetActive(true);
            var resources = new GameResources();
            resources[resourceType] = part;
            drop.ManualStart(resources, position, resourceType, i);
        }
    }

    public void CollectResource(PlayerClass walker, DroppedResource droppedResource, GameResources resources)
    {
        droppedResource.CollectResource(walker, resources);
    }

    /// <summary>
    /// Gives the local player every pickup still lying on the map.
    /// </summary>
    public static void CollectAllResources()
    {
        if (The.Players == null || The.Players.Local == null) return;
        foreach (AbstractDroppedResource drop in Object.FindObjectsOfType(typeof(AbstractDroppedResource)))
        {
            drop.Collect(The.Players.Local);
        }
    }

    /// <summary>
    /// Rolls each artifact's drop chance (at the given level) and drops the ones that come up.
    /// </summary>
    public void TryDropArtifacts(Dictionary<ArtifactKind, lfloat> drops, GraphPosition position, int level)
    {
        if (drops == null) return;
        int index = 0;
        foreach (var drop in drops)
        {
            // Only a kind the player doesn't own drops, its chance multiplied by the Luck of the player; it gets its serial
            // (0 marks an empty slot) as a new artifact.
            var owner = The.Players.Local.sessionPlayer;
            if (drop.Value == null || !owner.CanDropArtifact(drop.Key) || Random.value >= drop.Value.GetValue(level) * owner.GetDropMultiplier()) continue;
            var prefab = Resources.Load("ArtifactObject", typeof(ArtifactObject)) as ArtifactObject;
            if (prefab == null) return;
            var artifactObject = Object.Instantiate(prefab) as ArtifactObject;
            artifactObject.gameObject.SetActive(true);
            artifactObject.ManualStart(owner.CreateArtifact(drop.Key, Math.Max(1, level)), position, index++);
        }
    }

    #endregion

    #region buildings

    /// <summary>
    /// The building roles the local player may build on the map's slots.
    /// </summary>
    public List<BuildingRole> GetAllowedBuildingsFromSlots()
    {
        var result = new List<BuildingRole>();
        var local = The.Players.Local;
        if (local == null) return result;
        foreach (var spawn in buildingSpawns)
        {
            if (!spawn.IsAllowedToBuid(local)) continue;
            if (spawn.AllowedBuildings.Count > 0)
            {
                foreach (var role in spawn.AllowedBuildings)
                {
                    if (!result.Contains(role) && local.sessionPlayer.IsUnlocked(local.GetBuildingKind(role))) result.Add(role);
                }
            }
            else
            {
                foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole)))
                {
                    if (role == BuildingRole.None || role == BuildingRole.Main || role == BuildingRole.Undefined) continue;
                    if (!result.Contains(role) && spawn.IsAllowedToBuidSometimes(role, local)) result.Add(role);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A new building starts at level 1, except the computer's in a campaign, which follow the
    /// campaign's table for the level.
    /// </summary>
    public static int GetBuildingConstructionLevel(BuildingKind buildingKind, PlayerClass player)
    {
        int level = 1;
        if (Session.GameType == GameType.Campaign && player.Control == PlayerControl.Computer && Session.CurrentCampaignConfig != null)
        {
            var table = Session.CurrentCampaignConfig.AiBuildingsConstructionLevel;
            if (table != null && table.ContainsKey(buildingKind))
            {
                level = table[buildingKind].GetIntValue(Session.GetCurrentLevelIndex());
            }
        }
        return Mathf.Clamp(level, 1, Mathf.Max(1, GetBuildingMaxLevelForMission(buildingKind, player)));
    }

    /// <summary>
    /// How far a building may be upgraded in this level: the level the side's progress unlocked,
    /// within the building's own maximum.
    /// </summary>
    public static int GetBuildingMaxLevelForMission(BuildingKind buildingKind, PlayerClass player)
    {
        int max = BuildingsSetup.GetMaxLevel(buildingKind);
        int unlocked = player.sessionPlayer.GetBuildingUnlockedLevel(buildingKind);
        return Mathf.Clamp(unlocked, 1, Mathf.Max(1, max));
    }

    #endregion

    #region pause, time and the end

    public void PushPause(bool manual, bool stopTime)
    {
        pauses.Add(new PauseEntry { Manual = manual, StopTime = stopTime });
        ApplyTimeScale();
    }

    public void PopPause()
    {
        if (pauses.Count > 0)
        {
            pauses.RemoveAt(pauses.Count - 1);
        }
        ApplyTimeScale();
    }

    public void ResetPause()
    {
        pauses.Clear();
        ApplyTimeScale();
    }

    public bool IsPausedManual()
    {
        foreach (var pause in pauses)
        {
            if (pause.Manual) return true;
        }
        return false;
    }

    private void ApplyTimeScale()
    {
        foreach (var pause in pauses)
        {
            if (pause.StopTime)
            {
                Time.timeScale = 0;
                return;
            }
        }
        Time.timeScale = GameTimeScale;
    }

    public float GetGameDuration()
    {
        if (!GameStarted) return 0;
        return (gameEndTime ?? Time.time) - gameStartTime;
    }

    public void SetEndGameTime()
    {
        if (gameEndTime == null) gameEndTime = Time.time;
    }

    public void EndGame(FinishState finishState)
    {
        if (GameEnded) return;
        Debug.Log("EndGame " + finishState);
        GameEnded = true;
        SetEndGameTime();
        waves.Stop();
        foreach (var side in The.Players.players.Values)
        {
            if (side.skirmishAI != null) side.skirmishAI.StopAllCoroutines();
        }
    }

    /// <summary>
    /// Leaving the level by hand: the waves and AIs stop, time runs again, and a network peer tells
    /// the other one that it gave up.
    /// </summary>
    public void OnQuit()
    {
        waves.Stop();
        foreach (var side in The.Players.players.Values)
        {
            if (side.skirmishAI != null) side.skirmishAI.StopAllCoroutines();
        }
        ResetPause();
        if (NetworkLogic.IsNetworkGame() && !GameEnded)
        {
            GetComponent<NetworkView>().RPC("SetLoserRPC", RPCMode.Others, (int)The.Players.Local.player);
        }
    }

    /// <summary>
    /// Developer keys (with GlobalSetup.Cheats): F9 gives the local side resources, F11 counts the
    /// level as won by cheating.
    /// </summary>
    public void Cheats()
    {
        if (!GlobalSetup.Cheats || NetworkLogic.IsNetworkGame()) return;
        if (Utils.GetKeyDown(KeyCode.F9))
        {
            The.Players.Local.Increase(new GameResources(1000, 1000));
        }
        if (Utils.GetKeyDown(KeyCode.F11))
        {
            GameEndedWithCheats = true;
        }
    }

    /// <summary>
    /// In a network game only the local side's stock can be changed: F9 gives it resources.
    /// </summary>
    public void NetworkCheats()
    {
        if (!GlobalSetup.Cheats || !NetworkLogic.IsNetworkGame()) return;
        if (Utils.GetKeyDown(KeyCode.F9))
        {
            The.Players.Local.Increase(new GameResources(1000, 1000));
        }
    }

    /// <summary>
    /// Night strength (0 day .. 1 night) and its ambient colour; the stand-in renderer keeps them.
    /// </summary>
    public void SetNight(float k, Color ambientColor)
    {
        nightK = Mathf.Clamp01(k);
        nightColor = ambientColor;
    }

    public void RemoveNight()
    {
        nightK = 0;
    }

    #endregion

    /// <summary>
    /// The dialog clouds shown over the level, kept until they close.
    /// </summary>
    internal class BackgroundCameraDialogs
    {
        internal List<DialogCloud> dialogs = new List<DialogCloud>();
    }

    /// <summary>
    /// Moves the main camera along x after a target (the local hero by default), within the x
    /// range of the map's camera nodes, and shakes it on demand.
    /// </summary>
    internal class CameraScroller
    {
        private Transform target;
        private Monster heroTarget;
        private float speed = 1;
        private float power = 2;
        private float shakeUntil;
        private float minX = float.NegativeInfinity;
        private float maxX = float.PositiveInfinity;

        public void FollowHero(Monster hero, float flySpeed, float velocityPower)
        {
            heroTarget = hero;
            target = hero != null ? hero.transform : null;
            speed = flySpeed;
            power = velocityPower;
        }

        public void Follow(Transform newTarget, float scrollSpeed, float scrollPower)
        {
            heroTarget = null;
            target = newTarget;
            speed = scrollSpeed;
            power = scrollPower;
        }

        public void Shake(float seconds)
        {
            shakeUntil = Mathf.Max(shakeUntil, Time.time + seconds);
        }

        /// <summary>
        /// Re-reads the x range of the camera nodes (after the map changed).
        /// </summary>
        public void RebuildGraph()
        {
            minX = float.PositiveInfinity;
            maxX = float.NegativeInfinity;
            if (The.Graph != null)
            {
                foreach (var node in The.Graph.nodes)
                {
                    if (node.NodeKind != NodeKind.Camera) continue;
                    minX = Mathf.Min(minX, node.transform.position.x);
                    maxX = Mathf.Max(maxX, node.transform.position.x);
                }
            }
            if (minX > maxX)
            {
                minX = float.NegativeInfinity;
                maxX = float.PositiveInfinity;
            }
        }

        internal void LateUpdate(Camera camera)
        {
            if (camera == null) return;
            if (heroTarget != null && !heroTarget.IsAlive()) heroTarget = null;
            if (target == null && The.Players != null && The.Players.Local != null && The.Players.Local.Hero != null)
            {
                FollowHero(The.Players.Local.Hero, speed, power);
            }
            var position = camera.transform.position;
            if (target != null)
            {
                float wanted = Mathf.Clamp(target.position.x, minX, maxX);
                position.x = Mathf.Lerp(position.x, wanted, Mathf.Clamp01(Time.deltaTime * speed * power));
            }
            if (Time.time < shakeUntil)
            {
                position += Random.insideUnitSphere * 0.1f;
            }
            camera.transform.position = position;
        }
    }

    /// <summary>
    /// Runs a level's WaveConfig: timed waves and spells, waves and spells on the computer's main
    /// building losing HP, and waves and spells each time a computer or human building falls.
    /// </summary>
    internal class WaveRunner
    {
        private const float TriggerCheckPeriod = 0.25f;

        private readonly GameLogic logic;
        private bool running;
        private readonly HashSet<MonsterKind> reportedKinds = new HashSet<MonsterKind>();

        public WaveRunner(GameLogic logic)
        {
            this.logic = logic;
        }

        public void StartWaves(WaveConfig config)
        {
            running = true;
            foreach (var wave in config.Waves) logic.StartCoroutine(RunWave(wave));
            foreach (var spell in config.Spells) logic.StartCoroutine(RunSpell(spell));
            if (config.ComputerMainTriggerWaves.Count + config.ComputerMainTriggerSpells.Count
                + config.ComputerBuildingTriggerWaves.Count + config.ComputerBuildingTriggerSpells.Count
                + config.HumanBuildingTriggerWaves.Count + config.HumanBuildingTriggerSpells.Count > 0)
            {
                logic.StartCoroutine(WatchTriggers(config));
            }
        }

        public void Stop()
        {
            running = false;
        }

        private IEnumerator RunWave(Wave wave)
        {
            yield return new WaitForSeconds(wave.StartTime);
            for (int run = 1; running; run++)
            {
                yield return logic.StartCoroutine(SpawnGroup(wave.MonsterKind, wave.Player, null, wave.GetLevelAdd(run), wave.GetCount(run), wave.GetDelay(run)));
                if (wave.RepeatInterval <= 0) yield break;
                yield return new WaitForSeconds(wave.RepeatInterval);
            }
        }

        private IEnumerator RunSpell(SpellWaveConfig config)
        {
            yield return new WaitForSeconds(config.StartTime);
            while (running)
            {
                var computer = The.Players.Computer;
                if (logic.AllowWaveSpells && computer != null && computer.DefaultSpawn != null)
                {
                    var hero = computer.Hero;
                    CastNear(computer, config.SpellKind, hero != null ? hero.transform.position.x : computer.DefaultSpawn.transform.position.x);
                }
                if (config.Interval <= 0) yield break;
                yield return new WaitForSeconds(config.Interval);
            }
        }

        private IEnumerator SpawnGroup(MonsterKind monsterKind, Player side, Node node, int levelAdd, int count, float delay)
        {
            for (int i = 0; i < count && running; i++)
            {
                SpawnWaveMonster(monsterKind, side, node, levelAdd);
                if (delay > 0) yield return new WaitForSeconds(delay);
            }
        }

        private IEnumerator Delayed(float delay, IEnumerator then)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);
            if (running) yield return logic.StartCoroutine(then);
        }

        private void SpawnWaveMonster(MonsterKind monsterKind, Player side, Node node, int levelAdd)
        {
            if (!Enum.IsDefined(typeof(MonsterKind), monsterKind))
            {
                if (reportedKinds.Add(monsterKind)) Debug.LogWarning("Wave of unknown monster kind " + (int)monsterKind);
                return;
            }
            var player = The.Players.GetPlayer(side);
            if (player == null) return;
            int level;
            if (Session.GameType == GameType.Campaign && Session.CurrentCampaignConfig != null)
            {
                level = logic.DetectMonsterLevel(Session.CurrentCampaignConfig.Campaign, side, monsterKind, Session.GetCurrentLevelIndex());
            }
            else
            {
                level = player.MonsterLevel.ContainsKey(monsterKind) ? player.MonsterLevel[monsterKind] : 1;
            }
            logic.AddMonster(player, monsterKind, node, false, Mathf.Max(1, level + levelAdd), true);
        }

        /// <summary>
        /// Casts a spell of the side's hero at the enemy nearest to x, if the hero has it.
        /// </summary>
        private void CastNear(PlayerClass caster, SpellKind spellKind, float x)
        {
            var hero = caster.Hero;
            if (hero == null || hero.SpellContainer == null || hero.SpellContainer.Get(spellKind) == null) return;
            Attackable best = null;
            foreach (var enemy in The.Cells.GetEnemies(caster))
            {
                if (!Attackable.IsAlive(enemy)) continue;
                if (best == null || Mathf.Abs(enemy.Position.x - x) < Mathf.Abs(best.Position.x - x)) best = enemy;
            }
            caster.Cast(spellKind, best, false);
        }

        private IEnumerator WatchTriggers(WaveConfig config)
        {
            var mainWaveTriggers = new Dictionary<ComputerMainTriggerWave, int>();
            var mainSpellTriggers = new Dictionary<ComputerMainTriggerSpells, int>();
            var computerBuildings = new Dictionary<Building, Node>();
            var humanBuildings = new Dictionary<Building, Node>();
            int computerLost = 0, humanLost = 0;
            while (running)
            {
                var computer = The.Players.Computer;
                var main = computer != null ? computer.Main : null;
                if (main != null)
                {
                    float hp = main.attackable.HpPercent;
                    foreach (var wave in config.ComputerMainTriggerWaves)
                    {
                        int fired;
                        mainWaveTriggers.TryGetValue(wave, out fired);
                        while ((fired == 0 || wave.HpStep > 0) && wave.GetThreshold(fired + 1) > 0 && hp <= wave.GetThreshold(fired + 1))
                        {
                            fired++;
                            logic.StartCoroutine(SpawnGroup(wave.MonsterKind, wave.Player, null, wave.GetLevel(fired), wave.GetCount(fired), wave.GetDelay(fired)));
                        }
                        mainWaveTriggers[wave] = fired;
                    }
                    foreach (var spell in config.ComputerMainTriggerSpells)
                    {
                        int fired;
                        mainSpellTriggers.TryGetValue(spell, out fired);
                        while (fired < spell.Count && (fired == 0 || spell.HpStep > 0) && spell.GetThreshold(fired + 1) > 0 && hp <= spell.GetThreshold(fired + 1))
                        {
                            fired++;
                            var caster = The.Players.GetPlayer(spell.Player);
                            if (caster != null && logic.AllowWaveSpells) CastNear(caster, spell.SpellKind, main.transform.position.x + spell.Offset);
                        }
                        mainSpellTriggers[spell] = fired;
                    }
                }
                computerLost += CountFallen(Player.Computer, computerBuildings, (node, n) => OnBuildingFell(config.ComputerBuildingTriggerWaves, config.ComputerBuildingTriggerSpells, node, n), computerLost);
                humanLost += CountFallen(Player.Human, humanBuildings, (node, n) => OnBuildingFell(config.HumanBuildingTriggerWaves.ConvertAll(w => (ComputerBuildingTriggerWave)w),
                    config.HumanBuildingTriggerSpells.ConvertAll(s => (ComputerBuildingTriggerSpells)s), node, n), humanLost);
                yield return new WaitForSeconds(TriggerCheckPeriod);
            }
        }

        /// <summary>
        /// Notes the side's standing buildings (not its main building) and reports each one that
        /// has fallen since the last check, numbering the falls from lostBefore + 1.
        /// </summary>
        private int CountFallen(Player side, Dictionary<Building, Node> known, Action<Node, int> onFall, int lostBefore)
        {
            foreach (var spawn in logic.buildingSpawns)
            {
                var building = spawn.building;
                if (building != null && Building.IsAlive(building) && building.buildingRole != BuildingRole.Main
                    && building.attackable.player != null && building.attackable.player.player == side && !known.ContainsKey(building))
                {
                    known[building] = spawn.slot.Node;
                }
            }
            int lost = 0;
            foreach (var building in new List<Building>(known.Keys))
            {
                if (building != null && Building.IsAlive(building)) continue;
                var node = known[building];
                known.Remove(building);
                lost++;
                onFall(node, lostBefore + lost);
            }
            return lost;
        }

        private void OnBuildingFell(List<ComputerBuildingTriggerWave> waves, List<ComputerBuildingTriggerSpells> spells, Node node, int trigger)
        {
            foreach (var wave in waves)
            {
                int count = wave.GetCount(trigger);
                if (count > 0)
                {
                    logic.StartCoroutine(Delayed(wave.StartDelay, SpawnGroup(wave.MonsterKind, wave.Player, node, wave.Level, count, wave.GetDelay(trigger))));
                }
            }
            foreach (var spell in spells)
            {
                var delay = spell.GetCastDelay(trigger);
                if (delay == null) continue;
                logic.StartCoroutine(DelayedCast(delay.Value, spell, node != null ? node.transform.position.x : 0));
            }
        }

        private IEnumerator DelayedCast(float delay, ComputerBuildingTriggerSpells spell, float x)
        {
            if (delay > 0) yield return new WaitForSeconds(delay);
            var caster = The.Players.GetPlayer(spell.Player);
            if (running && caster != null && logic.AllowWaveSpells) CastNear(caster, spell.SpellKind, x + spell.Offset);
        }
    }
}
