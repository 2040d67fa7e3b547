/*
 * Runs one building's life cycle on its GameObject. ConfigureBuilding must run first: it wires the
 * Attackable, HealthBar and GraphTraveler, fills hit points, loads spells and, for the local
 * player, a HUD listener. StartBuilding or ImmediateBuild then decides how construction ends. Each
 * frame Update advances the state by the upgradeProcess timer: construction raises hit points, an
 * upgrade swaps the level config, and a working building shoots. Update calls Die once hit points
 * are almost gone. In network games the RPC methods replay configuring, upgrading and dying on
 * other peers, and the listener mirrors each step in the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building on a slot: it is built (or placed at once), upgraded level by level for in-game
/// resources, generates resources while working, shoots with its spells, and is destroyed when its
/// hit points run out or its owner removes it.
/// </summary>
public class Building : Script {
    public enum State {
        Construction,
        Upgrading,
        Working,
    }

    /// <summary>
    /// SetState notifies the listener only when the state really changes.
    /// </summary>
    internal State state = State.Construction;
    /// <summary>
    /// The level number handed to the configs' MakeLevel; FinishUpgrade raises it by one.
    /// </summary>
    internal int level;
    internal BuildingKind buildingKind;
    internal BuildingRole buildingRole;
    internal BuildingConfig config;
    internal BuildingLevelConfig levelConfig;
    internal BuildingPrefabConfig prefabConfig;
    internal Attackable attackable;
    internal HealthBar healthBar;
    internal GraphTraveler graphTraveler;
    internal Renderer childRenderer;
    internal BuildingSpawn Spawn;
    internal SpellContainer SpellContainer;
    /// <summary>
    /// Stays null for buildings that are not the local player's, or when creating the HUD button
    /// threw. Every use checks for null.
    /// </summary>
    internal IBuildingStateListener listener;

    /// <summary>
    /// The construction or the upgrade running now.
    /// </summary>
    internal Timer upgradeProcess = new Timer();

    /// <summary>
    /// Set at the start of Die so that any later call returns at once, whether it comes locally or
    /// through DieRPC.
    /// </summary>
    private bool destroyed;

    /// <summary>
    /// Unlike the instance IsAlive, which only reports whether Die has run, this one null-checks
    /// the building and asks its Attackable.
    /// </summary>
    public static bool IsAlive(Building building) {
        return building != null && Attackable.IsAlive(building.attackable);
    }

    public bool IsAlive() {
        return !destroyed;
    }

    public void ConfigureBuilding(PlayerClass player, string buildingName, BuildingPrefabConfig prefabConfig, BuildingConfig config,
        BuildingLevelConfig levelConfig, Vector3 localPosition, Node node, bool immediate, int level) {
        name = buildingName;
        // An instance of a prefab kept inactive starts inactive too.
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        this.prefabConfig = prefabConfig;
        this.config = config;
        this.levelConfig = levelConfig;
        this.level = level;
        buildingKind = config.BuildingKind;
        buildingRole = levelConfig.BuildingRole;
        // Cleared here so Update and Die are live from this call on.
        destroyed = false;
        Spawn = node != null ? node.GetComponent<BuildingSpawn>() : null;

        attackable = GetComponent<Attackable>();
        healthBar = GetComponent<HealthBar>();
        graphTraveler = GetComponent<GraphTraveler>();
        childRenderer = GetComponentInChildren<Renderer>();

        // ManualAwake runs before the fields below are set, and ManualStart runs only after
        // player, config and traveler are all in place.
        attackable.ManualAwake();
        attackable.building = this;
        attackable.player = player;
        attackable.config = levelConfig.UnitLevelConfig;
        attackable.MaxHP = levelConfig.UnitLevelConfig.MaxHP;
        // Hit points start full. StartBuilding later lowers them to a tenth, while ImmediateBuild
        // keeps them.
        attackable.HP = attackable.MaxHP;
        attackable.ClearVisibility();

        // The unit's position is read through its traveler; a building stands on its slot's node.
        if (graphTraveler == null) {
            graphTraveler = gameObject.AddComponent<GraphTraveler>();
        }
        graphTraveler.ManualAwake();
        graphTraveler.config = levelConfig.UnitLevelConfig;
        graphTraveler.player = player;
        attackable.graphTraveler = graphTraveler;
        // Without a mob graph or a node, the traveler is disabled and the building is placed by
        // its transform alone. Its position becomes the node's position plus localPosition, or its
        // current position plus localPosition when there is no node.
        if (player.MobGraph != null && node != null) {
            graphTraveler.ManualStart(player.MobGraph, node, localPosition, VolumeKind._3D);
            // A building never walks, nor is it carried by a teleport.
            graphTraveler.state = GraphTraveler.State.Other;
        } else {
            graphTraveler.enabled = false;
            transform.position = (node != null ? node.transform.position : transform.position) + localPosition;
        }

        // The flag is true only for the local player's building in a network game.
        attackable.ManualStart(player == The.Players.Local && NetworkLogic.IsNetworkGame());
        attackable.enabled = true;
        if (healthBar != null) {
            healthBar.ManualStart();
            healthBar.enabled = true;
        }

        SpellContainer = new SpellContainer(attackable, null, player);
        // A spell whose prefab is not found is skipped, so the building simply lacks it.
        foreach (var spellConfig in config.SpellConfig) {
            var spellPrefab = PrefabLibrary.GetSpellPrefabConfig(spellConfig.SpellKind, true);
            if (spellPrefab != null) {
                SpellContainer.AddSpell(spellConfig.MakeLevel(level), spellPrefab);
            }
        }

        if (The.gameLogic != null && The.gameLogic.gui != null && player == The.Players.Local) {
            // The HUD button is for show: a battle goes on without it.
            try {
                listener = The.gameLogic.gui.CreateBuildingButtonListener(buildingKind, Spawn, this);
            } catch (System.Exception exception) {
                Debug.LogException(exception);
            }
        }
    }

    [RPC]
    private void ConfigureBuildingRPC(NetworkPlayer sender, string buildingName, int kind, Vector3 localPosition, int nodeId, bool immediate, int level) {
        // Rebuilds the building on a receiving peer from plain values: kind arrives as an int cast
        // back to BuildingKind, and the node arrives by its id.
        var player = The.Players.GetPlayer(sender);
        var buildingKind = (BuildingKind)kind;
        var node = The.Graph.GetNode(nodeId);
        ConfigureBuilding(player, buildingName, PrefabLibrary.GetBuildingPrefabConfig(buildingKind), BuildingsSetup.GetBuildingConfig(buildingKind),
            BuildingsSetup.GetBuildingLevelConfig(buildingKind, level), localPosition, node, immediate, level);
        var spawn = node.GetComponent<BuildingSpawn>();
        // Links the slot to this building when the node carries a BuildingSpawn.
        if (spawn != null) {
            spawn.building = this;
        }
        // immediate chooses between a finished building at full health and a timed construction.
        if (immediate) {
            ImmediateBuild();
        } else {
            StartBuilding();
        }
    }

    /// <summary>
    /// Construction starts: the building grows from a tenth of its hit points over the
    /// construction time.
    /// </summary>
    public void StartBuilding() {
        SetState(State.Construction);
        // Replacing the timer means a second call restarts construction from zero.
        upgradeProcess = new Timer(config.ConstructionTime);
        attackable.HP = attackable.MaxHP * 0.1f;
        if (listener != null) {
            listener.OnUpgradeStart();
        }
    }

    public void ImmediateBuild() {
        upgradeProcess = new Timer();
        attackable.HP = attackable.MaxHP;
        // Takes the same finish path as a timed build; both callers here pass manually as false.
        FinishConstruction(false);
    }

    private void FinishConstruction(bool manually) {
        SetState(State.Working);
        // Only the local player's buildings are reported to gameInfo.
        if (The.Players != null && attackable.player == The.Players.Local) {
            attackable.player.gameInfo.BuildingBuilt(this);
        }
        if (listener != null) {
            listener.OnBuildingReady(manually);
        }
    }

    public GameResources GetIngameUpgradeCost() {
        return levelConfig.UpgradeIngameCost;
    }

    public bool IsMaxLevel() {
        // The cap is the lower of the slot's limit for this kind and player and the config's
        // MaxLevel; without a slot it is the config's alone. Example: the slot allows 3 and the
        // config 5, so a level 3 building is at max.
        int maxLevel = Spawn != null ? Spawn.GetMaxLevel(buildingKind, attackable.player) : config.MaxLevel;
        return level >= Mathf.Min(maxLevel, config.MaxLevel);
    }

    public bool IsConstructionOrUpgrading() {
        return state == State.Construction || state == State.Upgrading;
    }

    public bool IsAllowedToUpgrade() {
        // A dead building, one still building or upgrading, or one at max level cannot upgrade.
        return IsAlive(this) && state == State.Working && !IsMaxLevel();
    }

    /// <summary>
    /// Pays the upgrade and starts it; false when it is not allowed or not affordable.
    /// </summary>
    public bool StartUpgrade() {
        // Because of short-circuiting, Consume runs only after the checks pass, so a refused
        // upgrade charges nothing. A failed Consume starts nothing.
        if (!IsAllowedToUpgrade() || !attackable.player.Consume(GetIngameUpgradeCost())) {
            return false;
        }
        // Only the calling peer pays. StartUpgradeRPC charges nothing, and other peers just start
        // the timer.
        if (NetworkLogic.IsNetworkGame()) {
            GetComponent<NetworkView>().RPC("StartUpgradeRPC", RPCMode.Others);
        }
        StartUpgradeRPC();
        return true;
    }

    /// <summary>
    /// The upgrade runs on every peer; each finishes it when its timer ends.
    /// </summary>
    [RPC]
    private void StartUpgradeRPC() {
        SetState(State.Upgrading);
        // UpgradeTime is read from the current level's config, before level is raised.
        upgradeProcess = new Timer(levelConfig.UpgradeTime);
        if (listener != null) {
            listener.OnUpgradeStart();
        }
    }

    private void FinishUpgrade() {
        level++;
        // Reloads the level config and role, then pushes the new unit config to the Attackable.
        levelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, level);
        buildingRole = levelConfig.BuildingRole;
        attackable.SetConfig(levelConfig.UnitLevelConfig);
        // Each spell gets its config remade at the new level by matching spell kinds. A spell
        // whose kind is not in config.SpellConfig keeps its old config.
        foreach (var spell in SpellContainer.allSpells) {
            foreach (var spellConfig in config.SpellConfig) {
                if (spellConfig.SpellKind == spell.spellKind) {
                    spell.config = spellConfig.MakeLevel(level);
                }
            }
        }
        SetState(State.Working);
        if (listener != null) {
            listener.OnUpgradeFinish();
        }
    }

    /// <summary>
    /// What the building generates in the given seconds, by resource.
    /// </summary>
    public Dictionary<ResourceType, float> GetResourcesGenerationAmount(float seconds) {
        var result = new Dictionary<ResourceType, float>();
        // Returns an empty result when there is no level config or speed table, or when the period
        // is near zero, since that would divide by it.
        if (levelConfig == null || levelConfig.ResourceGenerationSpeed == null || config.ResourceGenerationPeriod <= 0.0001f) {
            return result;
        }
        foreach (var pair in levelConfig.ResourceGenerationSpeed) {
            // Speeds are per generation period. Example: a speed of 60 with a 10-second period
            // over 5 seconds gives 60 × 5 / 10 = 30.
            result[pair.Key] = pair.Value * seconds / config.ResourceGenerationPeriod;
        }
        return result;
    }

    /// <summary>
    /// The building is destroyed; destroyOwn when its owner removes it (sold or used up), which
    /// earns nothing for an enemy.
    /// </summary>
    public void Die(bool destroyOwn) {
        if (destroyed) {
            return;
        }
        destroyed = true;

        // Only the network owner tells the other peers, who run Die through DieRPC.
        if (NetworkLogic.IsNetworkGame() && attackable.IsNetworkOwner) {
            GetComponent<NetworkView>().RPC("DieRPC", RPCMode.Others, destroyOwn);
        }

        // The local player's loss is recorded whatever the cause. An enemy's building counts as
        // killed only when its owner did not remove it.
        if (The.Players != null) {
            if (attackable.player == The.Players.Local) {
                The.Players.Local.gameInfo.BuildingLost(this);
            } else if (!destroyOwn && The.Players.Local.IsEnemy(attackable.player)) {
                The.Players.Local.gameInfo.BuildingKilled(this);
            }
        }
        // The killer's reward and the resource drop, based on the construction cost, happen only
        // on a real kill.
        if (!destroyOwn && attackable.killer != null) {
            attackable.killer.OnKill(this);
        }
        if (!destroyOwn) {
            attackable.TryDropResources(config.ConstructionCost);
        }

        // Spells are cancelled and buffs ended before the Attackable and traveler die. The
        // listener and slot are told before the spells are removed and the object is
        // network-destroyed last.
        SpellContainer.CancelSpellsForced();
        attackable.buffs.Died();
        attackable.Die();
        if (graphTraveler != null) {
            graphTraveler.Die();
        }
        if (listener != null) {
            listener.OnDestroyBuilding(destroyOwn);
        }
        if (Spawn != null) {
            Spawn.OnBuildingDie();
        }
        if (prefabConfig != null && prefabConfig.Explosion != null && !destroyOwn) {
            Instantiate(prefabConfig.Explosion, transform.position, Quaternion.identity);
        }
        SpellContainer.RemoveAll();
        NetworkLogic.NetworkDestroy(gameObject);
    }

    /// <summary>
    /// The owner removes the building from its slot.
    /// </summary>
    public void DestroyOwnBuilding() {
        Die(true);
    }

    [RPC]
    private void DieRPC(bool destroyOwn) {
        Die(destroyOwn);
    }

    private void SetState(State newState) {
        if (state == newState) {
            return;
        }
        state = newState;
        if (listener != null) {
            listener.OnBuildingStateChanged(newState);
        }
    }

    private void Update() {
        if (destroyed || attackable == null) {
            return;
        }
        if (attackable.IsAlmostDead()) {
            // Only the network owner, or any copy outside a network game, decides death. Other
            // copies skip the rest of the frame and wait for DieRPC.
            if (!NetworkLogic.IsNetworkGame() || attackable.IsNetworkOwner) {
                Die(false);
            }
            return;
        }

        switch (state) {
            case State.Construction:
                // The hit points grow with the construction.
                attackable.AddHP(attackable.MaxHP * 0.9f * Time.deltaTime / Mathf.Max(config.ConstructionTime, 0.0001f));
                if (upgradeProcess.IsEnded()) {
                    FinishConstruction(false);
                }
                break;
            case State.Upgrading:
                if (upgradeProcess.IsEnded()) {
                    FinishUpgrade();
                }
                break;
            case State.Working:
                Shoot();
                break;
        }

        if (listener != null) {
            // Progress is reported only while constructing or upgrading, and 0 otherwise.
            listener.UpdateCooldownPercent(IsConstructionOrUpgrading() ? upgradeProcess.GetCompletePercent() : 0);
            listener.UpdateHealthPercent(attackable.HpPercent);
        }
    }

    /// <summary>
    /// A working building casts its spells at the best enemy in range.
    /// </summary>
    private void Shoot() {
        // Only the owning copy picks targets and casts.
        if (SpellContainer == null || !attackable.IsOwner) {
            return;
        }
        foreach (var spell in SpellContainer.allSpells) {
            if (spell == null || !spell.CanCast()) {
                continue;
            }
            Attackable target = null;
            // Among units in range for the spell's target players, this keeps the one the spell
            // rates best. Candidates that fail the targeting or the range-and-vision check are
            // ignored.
            foreach (var candidate in The.Cells.GetAttackablesInRange(spell.TargetPlayers, attackable.Position, spell.config.AttackRange)) {
                if (spell.CanBeTargeted(candidate) && spell.IsInRangeAndVision(candidate)
                    && (target == null || spell.IsBetterTarget(candidate, target))) {
                    target = candidate;
                }
            }
            if (target != null) {
                // A spell that does not want a target is cast with null.
                spell.Cast(spell.WantsTarget ? target : null, true);
            }
        }
    }
}
