/*
 * Manages one building slot: which building roles a player may place here, creating the building,
 * how much of each resource can still be mined here, and the slot's build button. Offline or on
 * the host a building is created at once; a client first pays, hides the slot and asks the server
 * by RPC, then builds only if the numbered reply says yes and refunds otherwise. The building
 * field is null while the slot is empty, and OnBuildingDie resets it. OnCreate must run before the
 * resource methods, because it fills the resource and level-limit maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class BuildingSpawn : Spawn
{
    /// <summary>
    /// Copied into resourceLimitMap in OnCreate; a resource type absent from it has nothing left to
    /// mine, so generators of that type are never offered here.
    /// </summary>
    public ResourceConfig resourceLimit = new ResourceConfig {Wood = 9000, Crystals = 3000};
    public List<BuildingRole> AllowedBuildings;
    public Player InitialPlayer;
    public BuildingRole InitialBuilding;
    public BuildingKind InitialBuildingExact;
    /// <summary>
    /// A nonzero value overrides the initial building's HP or maximum HP after it is built; zero
    /// leaves the defaults.
    /// </summary>
    public int InitialHP;
    public int MaxHP;
    public List<BuildingLevelLimit> BuildingLevelLimit;

    internal PlayerClass player;
    internal Building building;
    internal SmallBuildPanel listener;
    internal SmallUpgradeButtonVirtual upgradeButton;

    internal Dictionary<ResourceType, int> resourceLimitMap = new Dictionary<ResourceType, int>();
    /// <summary>
    /// Running total mined at this slot per resource; OnCreate sets every type to zero so the += in
    /// AddResourceGenerated finds a key.
    /// </summary>
    internal Dictionary<ResourceType, float> ResourceGenerated = new Dictionary<ResourceType, float>();
    internal Dictionary<BuildingKind, int> buildingLevelLimit = new Dictionary<BuildingKind, int>();

    /// <summary>
    /// Negative infinity until the first building here dies; OnBuildingDie then stores Time.time.
    /// </summary>
    internal float lastDieTime = float.NegativeInfinity;

    /// <summary>
    /// Shared by all slots: each created building takes the next number, which is appended to its
    /// name.
    /// </summary>
    private static int buildingCount;
    /// <summary>
    /// Shared by all slots on this peer, so request numbers differ between slots; post-increment
    /// makes the first request 0.
    /// </summary>
    private static int globalRequestNumber;
    /// <summary>
    /// Filled by AddBuildingReply and polled by AddBuildingClient; entries stay once added, and a
    /// repeated number would make Add throw.
    /// </summary>
    private readonly Dictionary<int, bool> ServerReply = new Dictionary<int, bool>();


    public bool IsAllowedToBuidNow(BuildingRole buildingRole, PlayerClass player)
    {
        // An occupied slot refuses every role, even ones IsAllowedToBuidSometimes would accept.
        if (building != null)
        {
            return false;
        }
        return IsAllowedToBuidSometimes(buildingRole, player);
    }

    public bool IsAllowedToBuidSometimes(BuildingRole buildingRole, PlayerClass player)
    {
        // A cast int can be an undefined BuildingRole; such values are rejected before any lookup.
        if (!Enum.IsDefined(typeof (BuildingRole), buildingRole))
        {
            return false;
        }

        if (!IsAllowedToBuid(player))
        {
            return false;    
        }
        // A slot whose initial building role is Main never offers construction, not even after
        // that building is gone.
        if (InitialBuilding == BuildingRole.Main)
        {
            return false;
        }

        // check whether resources can be further generated
        switch (buildingRole)
        {
            case BuildingRole.WoodGenerator:
                if (!ResourceCanBeGenerated(ResourceType.Wood))
                    return false;
                break;
            case BuildingRole.CrystalGenerator:
                if (!ResourceCanBeGenerated(ResourceType.Crystal))
                    return false;
                break;
        }

        // check all other reasons
        var kind = player.GetBuildingKind(buildingRole);
        if (!player.sessionPlayer.IsUnlocked(kind))
        {
            return false;
        }
        // With no explicit list, any role passes whose level 1 config is not a Main building and
        // belongs to the player's race; otherwise only listed roles pass.
        if (AllowedBuildings.Count == 0)
        {
            var buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(kind, 1);
            return buildingLevelConfig.BuildingRole != BuildingRole.Main && buildingLevelConfig.UnitLevelConfig.Race == player.Race;
        }
        else
        {
            return AllowedBuildings.Contains(buildingRole);
        }
    }

    /// <summary>
    /// Called for each spawn by Slot.ManualStart2. Fills the resource and level-limit maps, then
    /// creates the initial building if one is set, and finally the slot's build panel listener.
    /// </summary>
    public override void OnCreate()
    {
        foreach (ResourceType resourceType in Enum.GetValues(typeof(ResourceType)))
        {
            ResourceGenerated[resourceType] = 0;
        }
        foreach (KeyValuePair<ResourceType, int> pair in resourceLimit.Resources)
        {
            resourceLimitMap[pair.Key] = pair.Value;
        }

        // A later entry for the same building kind replaces an earlier one.
        foreach (BuildingLevelLimit limit in BuildingLevelLimit)
        {
            buildingLevelLimit[limit.building] = limit.limit;
        } 

        // An exact kind wins over a role and goes straight to AddBuildingRaw: no server request,
        // no owner check, no cost, built at once, and the HP overrides below are not applied.
        if (InitialBuildingExact != BuildingKind.Undefined)
        {
            if (InitialPlayer == Player.Undefined)
            {
                Debug.LogError("Failed to construct initial building without a player at slot " + name); 
                return;
            }
            AddBuildingRaw(InitialBuildingExact, GetInitialPlayer(), false, true);
        }
        else if (InitialBuilding != BuildingRole.Undefined)
        {
            if (InitialPlayer == Player.Undefined)
            {
                Debug.LogError("Failed to construct initial building without a player at slot " + name); 
                return;
            }
            PlayerClass initialPlayer = GetInitialPlayer();
            // Only the owner of the initial player creates it here; on other peers this branch
            // does nothing.
            if (initialPlayer.IsOwner)
            {
                ImmediateBuild(InitialBuilding, initialPlayer);
                // On a client ImmediateBuild only asks the server, so building is still null here
                // and the slot's HP settings are left out.
                if (Session.GameType == GameType.Campaign && player.player == Player.Computer && building.buildingRole == BuildingRole.Main)
                {
                    // For the computer's Main building in a campaign, HP and armor come from the
                    // campaign config for the current level index, and the inspector MaxHP is
                    // ignored.
                    building.attackable.SetMaxHpCinematic(Session.CurrentCampaignConfig.ComputerMainHP.GetValue(Session.GetCurrentLevelIndex()));
                    building.attackable.SetArmor(Session.CurrentCampaignConfig.ComputerMainArmor.GetValue(Session.GetCurrentLevelIndex()));
                }
                else if (MaxHP != 0 && building != null)
                {
                    building.attackable.SetMaxHpCinematic(MaxHP);
                }
                // override default HP if it is set in inspector
                if (InitialHP != 0 && building != null)
                {
                    // Runs after the maximum HP is set, so InitialHP is the last value written.
                    building.attackable.HP = InitialHP;
                }
            }
        }
        
        // Created even when the initial building failed to spawn, so the slot still gets its GUI.
        // Without the HUD's panel prefab the slot has no panel; the listener's callers allow that.
        if (The.gameLogic.gui.SmallBuildPanelPrefab != null) listener = The.gameLogic.gui.CreateBuildingSpawnListener(this);
    }

    private PlayerClass GetInitialPlayer()
    {
        // in multiplayer cannot just get the player from the list, should get the same enemy we are playing with
        if (NetworkLogic.IsNetworkGame())
        {
            switch (InitialPlayer)
            {
                case Player.Human:
                    return The.Players.Network1;
                case Player.Computer:
                    return The.Players.Network2;
                default:
                    throw new Exception("Unknown initial player in multiplayer " + InitialPlayer);
            }
        }
        else
        {
            return The.Players.GetPlayer(InitialPlayer);
        }
    }

    public void ImmediateBuild(BuildingRole buildingKind, PlayerClass player)
    {
        AddBuilding(buildingKind, player, false, true);
    }

    public void Build(BuildingRole buildingRole, PlayerClass player)
    {
        if (IsAllowedToBuidNow(buildingRole, player))
        {
            // Player-made construction charges the cost and starts the normal build-up instead of
            // finishing at once.
            AddBuilding(buildingRole, player, true, false);
        }
        else
        {
            Debug.LogError("Building: " + buildingRole + " Is not Allowed To Buid. building = " + building);
        }
    }

    private void AddBuilding(BuildingRole buildingRole, PlayerClass newPlayer, bool consumeResources, bool immediate)
    {
        var buildingKind = newPlayer.GetBuildingKind(buildingRole);
        if (NetworkLogic.IsClient())
        {
            // Client need to ask server to create the building, because he may lose in a race for occupying the seat
            StartCoroutine(AddBuildingClient(buildingKind, newPlayer, consumeResources, immediate));
            return;
        }
        AddBuildingRaw(buildingKind, newPlayer, consumeResources, immediate);
    }

    /// <summary>
    /// Client side of construction. The cost is charged before asking and the slot is hidden
    /// locally at once; the coroutine then polls once per frame until the reply for its request
    /// number arrives, builds without charging again if accepted, and refunds the cost if refused.
    /// </summary>
    private IEnumerator AddBuildingClient(BuildingKind buildingKind, PlayerClass newPlayer, bool consumeResources, bool immediate)
    {
        BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
        if (consumeResources && !newPlayer.Consume(buildingConfig.ConstructionCost))
        {
            yield break;
        }
        // try occupt this seat, wait for approval
        slot.SetEnabledLocal(false);
        var requestNumber = globalRequestNumber++;
        GetComponent<NetworkView>().RPC("TryConstructBuildingRPC", RPCMode.Server, (int)buildingKind,  newPlayer.NetworkPlayer, requestNumber);
        while (!ServerReply.ContainsKey(requestNumber)) // wait for the server reply
        {
            yield return null;
        }
        // On refusal the slot stays hidden, matching the server, which only refuses when its own
        // copy of the slot is already disabled.
        if (ServerReply[requestNumber])
        {
            AddBuildingRaw(buildingKind, newPlayer, false, immediate);
        }
        else
        {
            // Not builded, get back resources
            if (consumeResources)
            {
                newPlayer.Increase(buildingConfig.ConstructionCost);    
            }
        }
    }

    [RPC]
    private void TryConstructBuildingRPC(int buildingKind, NetworkPlayer newPlayer, int requestNumber)
    {
        // The first request that finds the slot enabled wins and disables it on the server at
        // once, so any later request for the same slot is refused.
        if (slot.Enabled)
        {
            GetComponent<NetworkView>().RPC("AddBuildingReply", newPlayer, requestNumber, true);
            slot.SetEnabledLocal(false);
            return;
        }
        GetComponent<NetworkView>().RPC("AddBuildingReply", newPlayer, requestNumber, false);
    }

    [RPC]
    private void AddBuildingReply(int requestNumber, bool result)
    {
        ServerReply.Add(requestNumber, result);
    }

    private void AddBuildingRaw(BuildingKind buildingKind, PlayerClass newPlayer, bool consumeResources, bool immediate)
    {
        player = newPlayer;
        var buildingPrefabConfig = PrefabLibrary.GetBuildingPrefabConfig(buildingKind);
        var buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
        int level = GameLogic.GetBuildingConstructionLevel(buildingKind, newPlayer);
        var buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, level);
        // On the host and offline the cost is charged here; the client path has already charged
        // and passes false.
        if (consumeResources && !newPlayer.Consume(buildingConfig.ConstructionCost))
        {
            return;
        }
        var buildingGO = NetworkLogic.NetworkInstantiate(buildingPrefabConfig.transform);
        building = buildingGO.GetComponent<Building>();
        // The local position handed over with the slot's node is (0, 0, Zoffset) for this kind.
        var localPosition = new Vector3(0, 0, buildingConfig.Zoffset);
        ++buildingCount;
        // For example, prefab Farm, player name P1 and counter 3 give FarmP13.
        var buildingName = buildingPrefabConfig.transform.name + player.Name + buildingCount;
        building.ConfigureBuilding(player, buildingName,
            buildingPrefabConfig, buildingConfig, buildingLevelConfig, 
            localPosition, slot.Node, immediate, level);
        if (NetworkLogic.IsNetworkGame())
        {
            // Other peers get the same name, kind, position, node id, timing flag and level to
            // configure their copy of the networked instance.
            building.GetComponent<NetworkView>().RPC(
                "ConfigureBuildingRPC", RPCMode.Others, 
                newPlayer.NetworkPlayer, buildingName, 
                (int) buildingKind, localPosition, slot.Node.Id, 
                immediate, level);
        }
        if (immediate)
        {
            building.ImmediateBuild();
        }
        else
        {
            building.StartBuilding();
        }
        // SetEnabled also informs the other peers in a network game, unlike the local-only calls
        // in the client request path.
        slot.SetEnabled(false);
        ListenerAddBuilding(buildingKind);
    }


    public void OnBuildingDie()
    {
        // Only this peer's slot is shown again; no RPC is sent here.
        building = null;
        lastDieTime = Time.time; 
        slot.SetEnabledLocal(true);
    }


    public int GetBuildingMaxLevelForScene(BuildingKind buildingKind,PlayerClass player)
    {
        int maxLevelOfPlayer = GameLogic.GetBuildingMaxLevelForMission(buildingKind, player);
        // A limit counts only when above zero. With mission max 5 and slot limit 3 the result is
        // 3; with slot limit 0 it is 5, whereas GetMaxLevel would return 0.
        if (buildingLevelLimit.ContainsKey(buildingKind) && buildingLevelLimit[buildingKind] > 0)
        {//if this slot also has upgrade level limit , then our level is the minimum of these two limits
            return Mathf.Min(buildingLevelLimit[buildingKind], maxLevelOfPlayer);
        }
        return maxLevelOfPlayer;
    }


    public GameResources GetBuildingConstructionCost(BuildingRole role, PlayerClass player)
    {
        // Depends only on the player's kind for the role; slot settings play no part.
        BuildingKind kind = player.GetBuildingKind(role);
        BuildingConfig config = BuildingsSetup.GetBuildingConfig(kind);
        return config.ConstructionCost;
    }
    


    #region ResourceGeneration

    public float ResourceLeft(ResourceType resType)
    {
        // For limit 9000 and 2500.5 generated, 6499.5 is left; a type without a limit has 0 left.
        if (!resourceLimitMap.ContainsKey(resType))
        {
            return 0;
        }
        return resourceLimitMap[resType] - ResourceGenerated[resType];
    }

    public void AddResourceGenerated(ResourceType resType, float value)
    {
        ResourceGenerated[resType] += value;

        // The check follows the building's role, not resType, so a wood generator is only killed
        // when wood runs out; a building must be present here.
        switch (building.buildingRole)
        {
            case BuildingRole.WoodGenerator:
                if (!ResourceCanBeGenerated(ResourceType.Wood))
                {
                    if (building.attackable.player == The.Players.Local)
                    {
                        The.gameLogic.soundQueue.Add(The.gameLogic.raceSoundsMap[building.attackable.player.Race].WoodDepleted, null, 20);
                    }
                    DepletedResources(BuildingRole.WoodGenerator);
                    // The generator dies as soon as its resource is used up, after the local
                    // player's sound and the listener are notified.
                    building.Die(true);
                }
                break;
            case BuildingRole.CrystalGenerator:
                if (!ResourceCanBeGenerated(ResourceType.Crystal))
                {
                    if (building.attackable.player == The.Players.Local)
                    {
                        The.gameLogic.soundQueue.Add(The.gameLogic.raceSoundsMap[building.attackable.player.Race].CrystalDepleted, null, 20);
                    }
                    DepletedResources(BuildingRole.CrystalGenerator);
                    building.Die(true);
                }
                break;
        }
    }

    private void DepletedResources(BuildingRole buildingRole)
    {
        if (listener != null) listener.DepletedResources(buildingRole);
    }

    private void ListenerAddBuilding(BuildingKind buildingKind)
    {
        if (listener != null) listener.AddBuilding(buildingKind);
    }

    /// <summary>
    /// The small margin makes a leftover such as 0.00005 count as depleted.
    /// </summary>
    private bool ResourceCanBeGenerated(ResourceType resType)
    {
        // during UpgradeLogic.Migrate resources can become negative, should not die during it
        return ResourceLeft(resType) > 0.0001f;
    }
    #endregion


    public void SetResourceGenerated(ResourceType resourceType, float amount)
    {
        // Overwrites the total without the depletion check in AddResourceGenerated, so no
        // generator is killed by this call.
        ResourceGenerated[resourceType] = amount;
    }


    public int GetMaxLevel(BuildingKind buildingKind, PlayerClass player)
    {
        int maxLevel = GameLogic.GetBuildingMaxLevelForMission(buildingKind, player);
        if (buildingLevelLimit.ContainsKey(buildingKind))
        {
            // Unlike GetBuildingMaxLevelForScene, any listed limit applies, including zero.
            maxLevel = Mathf.Min(maxLevel, buildingLevelLimit[buildingKind]);
        }
        return maxLevel;
    }


    public GameResources GetMaxIncome(BuildingKind buildingKind, PlayerClass player)
    {
        // Income is the generation speed at the highest level this slot allows for the player.
        return BuildingsSetup.GetBuildingLevelConfig(buildingKind, GetMaxLevel(buildingKind, player))
            .ResourceGenerationSpeed;
    }

    public List<BuildingRole> GetAllowedBuildings()
    {
        List<BuildingRole> list = new List<BuildingRole>();
        if (IsAllowedToBuid(The.Players.Local))
        {
            // This is the slot's own list object, not a copy, so a caller's changes alter the
            // slot's settings; an empty list falls back to the combined list from the game logic.
            list = AllowedBuildings;
            if (list.Count == 0)
            { 
                list = The.gameLogic.GetAllowedBuildingsFromSlots();
            }
        }
        return list;
    }


    public float ResourceLeftKoef(ResourceType key)
    {
        int resLimit = 0;
        if (resourceLimitMap.ContainsKey(key))
        {
            resLimit = resourceLimitMap[key];
        }
        float left = ResourceLeft(key);
        float koef = 0; 
        if (resLimit > 0)
        {
            // For limit 9000 with 6000 left the result is about 0.667; without a positive limit it
            // stays 0.
            koef = left / resLimit;
        }
        return koef;
    }

    private void Update()
    {
        // The slot's button should exist only while the slot is empty, the local player may build
        // here, the slot is visible to them and at least one defined role is allowed.
        bool isAllowed = building == null && IsAllowedToBuid(The.Players.Local) && The.Players.Local.Vision.IsVisible(this);
        if (isAllowed)
        {
            bool atLeastOneAllowed = false;
            foreach (BuildingRole buildingRole in Enum.GetValues(typeof(BuildingRole)))
            {
                if (buildingRole == BuildingRole.Undefined)
                {
                    continue;
                }
                // After the first allowed role the remaining roles are not evaluated.
                atLeastOneAllowed = atLeastOneAllowed || IsAllowedToBuidSometimes(buildingRole, The.Players.Local);
            }
            isAllowed = atLeastOneAllowed;
        }
        // The slot's button sits on the HUD's minimap; a level without the HUD has none.
        if (isAllowed && upgradeButton == null && GameUIPanel.GetMinimapPanel() != null)
        {
            upgradeButton = The.gameLogic.gui.CreateBuildingSlotButton(this);
        }
        else if (!isAllowed && upgradeButton != null)
        {
            The.gameLogic.gui.RemoveBuildingSlotButton(upgradeButton);
        }
    }


}
