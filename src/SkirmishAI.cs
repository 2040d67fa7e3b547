/*
 * Runs a computer opponent for a skirmish match as four coroutines that ManualStart launches and
 * that share state through fields. Strategy moves through phases (build wood income, then crystal
 * income, then research the allowed tier, then an endless attack loop) and only sets per-goal
 * priorities. GoalImplementStep, called from GoalImplementor, carries out the goals in descending
 * priority. Each goal either spends resources or reserves them, so lower-priority goals cannot
 * spend what higher ones are saving for. CheckTier refreshes currentIncome and moves the tier cap
 * maxAllowedTier, which SetTier turns into monster lists and income targets. CheckUnitPriority
 * reorders buildMonsters, the list the unit goals walk through.
 */
using System.Collections.Generic;
using System;

public class SkirmishAI : Script {
    /// <summary>
    /// Both are assigned in ManualStart; enemy is taken from player.Enemy and is used only for tier
    /// comparison and statistics.
    /// </summary>
    internal PlayerClass player;
    internal PlayerClass enemy;

    /// <summary>
    /// ManualStart creates one entry per value in goalPriority, failedGoals and reservedResources,
    /// so those dictionaries can be indexed by any Goal without a key check. GoalImplementStep
    /// dispatches on these values in a switch.
    /// </summary>
    enum Goal {
        ResourcesWood,
        UpgradeWood,
        ResourcesCrystal,
        Units,
        WoodUnits,
        ResearchTier,
        DefenceTower,
        RallyPoint,
        Spells,
        SpellResearch
    }

    /// <summary>
    /// In GoalImplementStep, Completed and Failed both drop the goal's priority to 0, while Wait
    /// leaves the priority as it is. Failed also releases the goal's reservation and increments
    /// failedGoals.
    /// </summary>
    enum ActionResult {
        Completed,
        Wait,
        Failed
    }

    /// <summary>
    /// neededIncome is a per-minute target built by SetTier, and currentIncome is refreshed by
    /// CheckTier from owned resource buildings. The gap between the two drives the Strategy phases.
    /// neededResources is one purchase of each target monster.
    /// </summary>
    GameResources neededIncome = new GameResources();
    GameResources currentIncome = new GameResources();
    GameResources neededResources = new GameResources();
    /// <summary>
    /// Each goal's share and the total must change together: ReserveResources increases both, and
    /// CancelReservation subtracts one goal's share from the total. GoalImplementStep clears all of
    /// them at the start of every step, so a reservation lasts only until the next step re-creates
    /// it.
    /// </summary>
    Dictionary<Goal, GameResources> reservedResources = new Dictionary<Goal, GameResources>();
    GameResources totalReservedResources = new GameResources();

    /// <summary>
    /// resourceSpawns holds every building spawn ordered by NearBase, nearest to the own base
    /// first. towerSpawns and rallySpawns are filled by SelectSpecialSlots.
    /// </summary>
    List<BuildingSpawn> resourceSpawns;
    List<BuildingSpawn> towerSpawns;
    List<BuildingSpawn> rallySpawns;

    /// <summary>
    /// SetTier fills all three lists. targetMonsters covers only the newest allowed tier range and
    /// drives the income targets. allMonsters and buildMonsters both span tier 1 to the cap, so
    /// they hold the same kinds, which CheckUnitPriority depends on. buildMonsters is reordered in
    /// place by CheckUnitPriority.
    /// </summary>
    List<MonsterKind> targetMonsters;
    List <MonsterKind> allMonsters;
    List<MonsterKind> buildMonsters;

    /// <summary>
    /// Cooldown between tier-cap changes in CheckTier: it is renewed with 30 after raising the cap
    /// and with 15 after cancelling.
    /// </summary>
    Timer changeStrategyTimer = new Timer();
    /// <summary>
    /// A value ending in .5 permits the units of the tier below it but not researching the next
    /// tier. For example, with the current tier at 2, a cap of 2.5 gives (int) 2, so ResearchTier's
    /// check 3 &gt; 2 fails. A cap of 3.5 gives 3 and lets the research go ahead.
    /// </summary>
    float maxAllowedTier;
    /// <summary>
    /// Set by Strategy after its tier phase or by CheckTier when falling behind. Once true, the
    /// opening loops in Strategy exit and CheckTier's "rich" tier raise is checked.
    /// </summary>
    bool defaultStrategyEnded;
    bool autoResearchNextTier;

    SkirmishConfig config;

    /// <summary>
    /// A priority of 0 means inactive. GoalImplementStep stops at the first goal in sorted order
    /// whose priority is below 0.0001.
    /// </summary>
    Dictionary<Goal, float> goalPriority = new Dictionary<Goal, float>();
    Dictionary<Goal, int> failedGoals = new Dictionary<Goal, int>();

    /// <summary>
    /// Created once in ManualStart and reused on every yield. Each interval gets 0.1 s added; all
    /// but UnitPriorityCheckDelay are also scaled by QualityDetection.DelayScale.
    /// </summary>
    UnityEngine.YieldInstruction StrategyReaction;
    UnityEngine.YieldInstruction GoalImplementorDelay;
    UnityEngine.YieldInstruction NextTierCheckDelay;
    UnityEngine.YieldInstruction UnitPriorityCheckDelay;    

    /// <summary>
    /// Set by ReserveForSpells with energy zeroed, and reserved again on every step by the Spells
    /// goal.
    /// </summary>
    GameResources reserverForSpells = new GameResources();
    HashSet<SpellKind> targetSpells = new HashSet<SpellKind>();

    /// <summary>
    /// Maps an empty resource slot to the generator role it is planned for. A role can be built
    /// only on a slot that is unreserved or reserved for that same role. CheckReservedSlots removes
    /// an entry once something stands on the slot and rebalances the roles.
    /// </summary>
    Dictionary<BuildingSpawn, BuildingRole> reservedSlots = new Dictionary<BuildingSpawn, BuildingRole>();


    /// <summary>
    /// The order matters. The goal dictionaries must exist before any coroutine runs, and
    /// ReserveResourceSlots sets resourceSpawns, which CheckTier reads on its first pass. SetTier
    /// must fill buildMonsters before CheckUnitPriority iterates it. Unity runs each started
    /// coroutine up to its first yield, so CheckTier computes currentIncome before Strategy first
    /// compares incomes. Calling this method twice throws, because Dictionary.Add rejects keys that
    /// already exist.
    /// </summary>
    public void ManualStart(PlayerClass player1, SkirmishConfig config1) {
        foreach (var goal in Enum.GetValues(typeof(Goal))) {
            failedGoals.Add((Goal)goal, 0);
            goalPriority.Add((Goal)goal, 0);
            reservedResources.Add((Goal)goal, new GameResources());
        }
		
        player = player1;
        config = config1;
        enemy = player.Enemy;

        StrategyReaction = new UnityEngine.WaitForSeconds(QualityDetection.DelayScale * (0.1f + config.StrategyCheckInterval));
        GoalImplementorDelay = new UnityEngine.WaitForSeconds(QualityDetection.DelayScale * (0.1f + config.GoalImplementorInterval));
        NextTierCheckDelay = new UnityEngine.WaitForSeconds(QualityDetection.DelayScale * (0.1f + config.NextTierCheckInterval));
        UnitPriorityCheckDelay = new UnityEngine.WaitForSeconds(0.1f + config.UnitPriorityCheckInterval);

        player1.CalculateStatistics();
        enemy.CalculateStatistics();       

        ReserveResourceSlots();
        SelectSpecialSlots();
        SetTier(config1.InitialTier);		
        StartCoroutine(CheckTier());
        StartCoroutine(Strategy());
        StartCoroutine(GoalImplementor());
        StartCoroutine(CheckUnitPriority());
    }

    GameResources GetReservedResources() {
        return totalReservedResources;
    }

    /// <summary>
    /// Checks the cost on top of everything already reserved this step. For example, with 100 wood
    /// reserved, a cost of 40 wood and 130 wood owned, the check 130 &gt;= 140 fails even though
    /// the cost alone would fit. A wood-only cost is compared on wood alone; otherwise energy is
    /// zeroed and the whole bundle goes to player.Fits.
    /// </summary>
    bool IsAllowedToConsume(GameResources cost) {
        var checkedReserved = new GameResources(GetReservedResources());
        checkedReserved.Increase(cost);
        if (cost[ResourceType.Crystal] == 0) {
            return player.Resources[ResourceType.Wood] >= checkedReserved[ResourceType.Wood];
        } else {
            checkedReserved[ResourceType.Energy] = 0;
            return player.Fits(checkedReserved, null);
        }
    }

    /// <summary>
    /// Crystals are always reserved in full. When the player holds more wood than crystals, the
    /// wood share is cut in proportion to the unreserved crystals. For example, for a cost of 100
    /// wood and 50 crystals, with 20 free crystals: 1.5*100*20/50 = 60 wood is reserved. If no
    /// crystals are free, the wood share is 0.
    /// </summary>
    void ReserveResources(Goal goal, GameResources cost) {
        var needed = cost[ResourceType.Wood];
        var neededCrystals = cost[ResourceType.Crystal];
        if (player.Resources[ResourceType.Wood] > player.Resources[ResourceType.Crystal] && neededCrystals > 0) {            
            needed = (int)UnityEngine.Mathf.Clamp(1.5f * needed * (player.Resources[ResourceType.Crystal] - totalReservedResources[ResourceType.Crystal]) / neededCrystals, 0, needed);
        }
        reservedResources[goal].Increase(ResourceType.Wood, needed);
        reservedResources[goal].Increase(ResourceType.Crystal, neededCrystals);
        totalReservedResources.Increase(ResourceType.Wood, needed);
        totalReservedResources.Increase(ResourceType.Crystal, neededCrystals);
    }

    /// <summary>
    /// Removes only this goal's share from the total, which keeps the total equal to the sum of the
    /// per-goal entries.
    /// </summary>
    void CancelReservation(Goal goal) {
        totalReservedResources.Decrease(reservedResources[goal]);
        reservedResources[goal].Clear();
    }

    /// <summary>
    /// Used only in log messages.
    /// </summary>
    float GetTotalPriority() {
        float result = 0;
        foreach(var goal in goalPriority) {
            result += goal.Value;
        }
        return result;
    }
	
	private void Log(string s) {		
	}

    /// <summary>
    /// Position along x as a fraction of the way from the own default spawn (0) to the default
    /// target (1). Slots behind the base come out negative.
    /// </summary>
    float NearBase(BuildingSpawn spawn) {
        return (spawn.transform.position.x - player.DefaultSpawn.transform.position.x) / (player.DefaultTarget.transform.position.x - player.DefaultSpawn.transform.position.x);
    }

    /// <summary>
    /// Distance along x from a point 40% of the way from the own spawn to the target, which is what
    /// GetMidPoint returns.
    /// </summary>
    float InMiddle(BuildingSpawn spawn) {
        return UnityEngine.Mathf.Abs(spawn.transform.position.x - GetMidPoint());
    }

    private float GetMidPoint() {
        return player.DefaultTarget.transform.position.x * 0.4f + player.DefaultSpawn.transform.position.x * 0.6f;
    }

    /// <summary>
    /// A slot is refused during BuildingReconstructionDelay after its last building died. Otherwise
    /// nearby monsters are counted: a friendly hero adds 1+5*HpPercent and an enemy hero 3 more
    /// than that, with the hero bonus truncated to an int. For example, with HpPercent at 1, a lone
    /// enemy hero scores 9, so friends must total at least 10. The place is safe when no enemies
    /// are counted or when friends outnumber them.
    /// </summary>
    bool IsSafePlaceForBuilding(BuildingSpawn spawn) {
        if (spawn.lastDieTime + config.BuildingReconstructionDelay > UnityEngine.Time.time) {
            return false;
        }
        int friendCount = 0;
        int enemyCount = 0;
        foreach(var attackable in The.Cells.GetAttackablesInRangeAllPlayers(spawn.transform.position, 8, 8)) {
            if (attackable.monster != null) {
                if (attackable.player.IsFriend(player)) {
                    friendCount++;
                    if (attackable.IsHero()) {
                        friendCount += (int)(5 * attackable.HpPercent);
                    }
                } else if (attackable.player.IsEnemy(player)) {
                    enemyCount++;
                    if (attackable.IsHero()) {
                        enemyCount += 3 + (int)(5 * attackable.HpPercent);
                    }
                }
            }
        }
        return enemyCount == 0 || enemyCount < friendCount;
    }

    /// <summary>
    /// Lets Strategy's income phases end when no slot can take or upgrade this role any more.
    /// </summary>
    bool CanUpgradeResource(BuildingRole buildingRole, List<BuildingSpawn> spawns) {
        foreach(var spawn in spawns) {
            if (CanBuildOrUpgradeSometimes(spawn, buildingRole)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A new building is tried only when no upgrade candidate exists (Failed). When an upgrade is
    /// waiting for resources, the Wait result stops a new building from being started.
    /// </summary>
    ActionResult ImproveResources(Goal goal, BuildingRole buildingRole, List<BuildingSpawn> spawns) {
        ActionResult result = ImproveResourcesUpgrade(goal, buildingRole, spawns);
        if (result != ActionResult.Failed) {
            return result;
        }
        result = ImproveResourcesBuildNew(goal, buildingRole, spawns);
        return result;
    }

    /// <summary>
    /// Candidates are own buildings of the role that are below max level and on safe slots,
    /// upgraded lowest level first. An upgradable but unaffordable building reserves its cost, and
    /// the loop continues, so one goal can hold several reservations. The result is Wait if any
    /// candidate was upgradable and Failed if none was.
    /// </summary>
    ActionResult ImproveResourcesUpgrade(Goal goal, BuildingRole buildingRole, List<BuildingSpawn> spawns) {
        var spawnsFiltered = new List<BuildingSpawn>();
        foreach(var spawn in spawns) {
            if (CanUpgradeSometimes(spawn, buildingRole)) {
                spawnsFiltered.Add(spawn);
            }
        }
        spawnsFiltered.Sort((x, y) => x.building.level - y.building.level);
        var result = false;
        foreach(var spawn in spawnsFiltered) {
            if (spawn.building.IsAllowedToUpgrade()) {
                result = true;
                var cost = spawn.building.GetIngameUpgradeCost();
                if (IsAllowedToConsume(cost)) {
                    if (spawn.building.StartUpgrade()) {
                        return ActionResult.Completed;
                    } else {
                        // IsAllowedToUpgrade and the affordability check passed, so a refused
                        // upgrade is treated as an error instead of a wait.
                        throw new Exception("Failed to upgrade building, even if all reqs were fullfilled: " + spawn.building.name);
                    }
                } else {
                    ReserveResources(goal, cost);
                }
            }
        }
        return result ? ActionResult.Wait : ActionResult.Failed;
    }

    /// <summary>
    /// Walks the slots in list order, which for resourceSpawns means nearest to the own base first.
    /// It acts on the first empty, visible, safe slot that fits the reservation and is buildable
    /// now. Affordability here uses player.Fits, which does not count other goals' reservations. If
    /// the building is too expensive, its cost is reserved and the method returns Wait without
    /// trying further slots.
    /// </summary>
    ActionResult ImproveResourcesBuildNew(Goal goal, BuildingRole buildingRole, List<BuildingSpawn> spawns) {
        foreach (var spawn in spawns) {
            if (spawn.building == null && player.Vision.IsVisible(spawn) && IsSafePlaceForBuilding(spawn) && (!reservedSlots.ContainsKey(spawn) || reservedSlots[spawn] == buildingRole)) {
                if (spawn.IsAllowedToBuidNow(buildingRole, player)) {
                    var cost = spawn.GetBuildingConstructionCost(buildingRole, player);
                    if (player.Fits(cost, null)) {
                        spawn.Build(buildingRole, player);
                        return ActionResult.Completed;
                    } else {
                        ReserveResources(goal, cost);
                        return ActionResult.Wait;
                    }
                }
            }
        }
        return ActionResult.Failed;
    }

    /// <summary>
    /// Does not check IsAllowedToUpgrade; that timing condition is checked later in
    /// ImproveResourcesUpgrade.
    /// </summary>
    bool CanUpgradeSometimes(BuildingSpawn spawn, BuildingRole role) {
        return spawn.building != null 
            && spawn.building.attackable.player == player 
            && spawn.building.buildingRole == role 
            && !spawn.building.IsMaxLevel() 
            && IsSafePlaceForBuilding(spawn);
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this means (buildable now, safe, visible and
    /// matching the reservation) or upgradable.
    /// </summary>
    bool CanBuildOrUpgradeSometimes(BuildingSpawn spawn, BuildingRole role) {
        return spawn.IsAllowedToBuidNow(role, player) && IsSafePlaceForBuilding(spawn) && player.Vision.IsVisible(spawn) && (!reservedSlots.ContainsKey(spawn) || reservedSlots[spawn] == role) 
            || CanUpgradeSometimes(spawn, role);
    }

    /// <summary>
    /// Negative values become 0. A change smaller than 0.0001 is ignored.
    /// </summary>
    void SetGoalPriority(Goal goal, float priority) {
        if (priority < 0) {
            priority = 0;
        }
        if (Math.Abs(goalPriority[goal] - priority) > 0.0001f) {
            goalPriority[goal] = priority;
        }
    }

    /// <summary>
    /// Adds up 60 seconds of generation from own buildings on resource slots, which gives a
    /// per-minute figure comparable with neededIncome. Each amount is truncated to an int before it
    /// is added.
    /// </summary>
    GameResources GetEstimatedResourceGenerationPerMinute() {
        var result = new GameResources();
        foreach(var spawn in resourceSpawns) {
            if (spawn.building != null && spawn.building.attackable.player == player) {
                foreach(var generation in spawn.building.GetResourcesGenerationAmount(60)) {
                    result.Increase(generation.Key, (int)generation.Value);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The local config shadows the field of the same name.
    /// </summary>
    bool PriceInCrystals(MonsterKind monster) {
        var config = MonstersSetup.GetMonsterConfig(monster, true);
        return config.BuyCost[ResourceType.Crystal] > 0;
    }

    /// <summary>
    /// Handles only wood-priced monsters, researching them when possible and buying every
    /// affordable one in buildMonsters order. It always returns Wait, so the low priority that
    /// Strategy gives WoodUnits stays in place across steps.
    /// </summary>
    ActionResult BuildWoodUnits(Goal goal) {
        bool actionPerformed = false;
        foreach (var monster in buildMonsters) {
            if (PriceInCrystals(monster)) continue;
            if (player.IsAvailableForResearch(monster)) {
                var cost = player.GetMonsterResearchCost(monster);
                if (IsAllowedToConsume(cost) && player.ResearchMonster(monster, true)) {
                    Log("Researching " + monster);
                } else if (CanStashResources(cost)) {
                    ReserveResources(goal, cost);
                }
            }
            if (IsAllowedToConsume(player.GetMonsterBuyCost(monster))) {
                actionPerformed = player.BuildMonster(monster) || actionPerformed;
            }
        }
        return ActionResult.Wait;
    }

    /// <summary>
    /// Handles crystal-priced monsters. A research that starts returns Completed at once and resets
    /// the Units priority; Strategy's attack loop sets it to 10 again on its next tick. When a
    /// researched monster cannot be bought, the reservation is built from its cost and from
    /// progress, which is 1 minus the cooldown percent of that monster's build spell.
    /// </summary>
    ActionResult BuildUnits(Goal goal) {
        bool actionPerformed = false;
        foreach(var monster in buildMonsters) {
            if (!PriceInCrystals(monster)) continue;
            if (player.IsAvailableForResearch(monster)) {
                var cost = player.GetMonsterResearchCost(monster);
                if (IsAllowedToConsume(cost) && player.ResearchMonster(monster, true)) {
                    Log("Researching " + monster);
                    return ActionResult.Completed;
                } else if (CanStashResources(cost)) {
                    ReserveResources(goal, cost);
                }

            }
            if (player.IsMonsterResearched(monster)) {
                var cost = player.GetMonsterBuyCost(monster);
                if (IsAllowedToConsume(cost) && player.BuildMonster(monster)) {                    
                    actionPerformed = true;
                } else {
                    var progress = 1 - player.UnitBuildContainer.GetUnitBuidSpell(monster).GetCooldownPercent();
                    var reservedCost2 = new GameResources(cost, progress);
                    if (CanStashResources(reservedCost2)) {
                        ReserveResources(goal, reservedCost2);
                    }
                }
            }
        }
        return actionPerformed ? ActionResult.Completed : ActionResult.Wait;
    }

    /// <summary>
    /// Fails at once when the next tier is beyond the integer part of the cap; see maxAllowedTier
    /// for how .5 values block research. If the cost can be stashed within a minute of crystal
    /// income, it waits; otherwise it fails.
    /// </summary>
    ActionResult ResearchTier(Goal goal) {
	
        if (player.GetCurrentTier() + 1 > (int)maxAllowedTier || !player.IsAllowedToResearchTier()) {
            return ActionResult.Failed;
        }
        var cost = player.GetNextTierResearchCost();
        if (IsAllowedToConsume(cost) && player.StartResearchTier()) {
            return ActionResult.Completed;
        } else if (CanStashResources(cost)) {
            ReserveResources(goal, cost);
            return ActionResult.Wait;
        } else {
            return ActionResult.Failed;
        }
    }

    /// <summary>
    /// Counts allied buildings as well as own ones, so the rally-point goal does nothing while any
    /// friendly rally point stands.
    /// </summary>
    int GetFriendBuildingCount(BuildingRole role) {
        var result = 0;
        foreach (var spawn in The.gameLogic.buildingSpawns) {
            if (spawn.building != null && spawn.building.attackable.player.IsFriend(player) && spawn.building.buildingRole == role) {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Only crystals are checked. The shortfall (reserved + amount - owned) must be covered by one
    /// minute of crystal income. For example, with 30 reserved, 50 asked and 40 owned, the
    /// shortfall is 40: an income of 60 per minute allows it, 30 does not, and 0 refuses any
    /// shortfall.
    /// </summary>
    bool CanStashResources(GameResources amount) {
        var needed = totalReservedResources[ResourceType.Crystal] + amount[ResourceType.Crystal] - player.Resources[ResourceType.Crystal];        
        if (needed > 0) {
            if (currentIncome[ResourceType.Crystal] == 0 || (float)needed / currentIncome[ResourceType.Crystal] > 1) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The delay comes before each step, so nothing is implemented immediately on start.
    /// </summary>
    System.Collections.IEnumerator GoalImplementor() {
        while (true) {
            yield return GoalImplementorDelay;
            GoalImplementStep();
        }
    }

    /// <summary>
    /// Reservations are rebuilt from scratch on each step in priority order, so higher-priority
    /// goals reserve first and lower ones see those reservations in IsAllowedToConsume. The goals
    /// are sorted by descending priority.
    /// </summary>
    void GoalImplementStep() {
        if (!Enabled()) {
            return;
        }
        totalReservedResources.Clear();        
        foreach(var kv in reservedResources) {
            kv.Value.Clear();
        }
        var orderedGoals = new List<Goal>();
        foreach (var goal in goalPriority.Keys) {
            orderedGoals.Add(goal);
        }
        orderedGoals.Sort((x, y) => (int)UnityEngine.Mathf.Sign(goalPriority[y] - goalPriority[x]));

        foreach (var step in orderedGoals) {
            if (goalPriority[step] < 0.0001f) {
                // The list is sorted in descending order, so every remaining goal is also
                // inactive.
                break;
            }
            ActionResult result = ActionResult.Failed;
            switch (step) {
                case Goal.Spells: result = Spells(step); break;
                case Goal.SpellResearch: result = SpellResearch(step); break;
                case Goal.ResourcesWood: result = ImproveResources(step, BuildingRole.WoodGenerator, resourceSpawns); break;
                case Goal.UpgradeWood: result = ImproveResourcesUpgrade(step, BuildingRole.WoodGenerator, resourceSpawns); break;
                case Goal.ResourcesCrystal: result = ImproveResources(step, BuildingRole.CrystalGenerator, resourceSpawns); break;
                case Goal.RallyPoint:
                    if (GetFriendBuildingCount(BuildingRole.RallyPoint) == 0) {
                        result = ImproveResources(step, BuildingRole.RallyPoint, rallySpawns);
                    } else {
                        result = ActionResult.Failed;
                    }
                    break;
                case Goal.DefenceTower: result = ImproveResources(step, BuildingRole.DefenseTower, towerSpawns); break;
                // When units or tier research are disabled in config, the result stays Failed,
                // which zeroes the priority and counts a failure.
                case Goal.Units: if (!config.UnitsBuildingDisabled) result = BuildUnits(step); break;
                case Goal.WoodUnits: if (!config.UnitsBuildingDisabled) result = BuildWoodUnits(step); break;
                case Goal.ResearchTier: if (!config.ResearchTierDisabled) result = ResearchTier(step); break;
            }
            switch (result) {
                case ActionResult.Completed:
                    goalPriority[step] = 0;
                    break;
                // Releasing the reservation here lets lower-priority goals later in the same step
                // use those resources.
                case ActionResult.Failed:
                    CancelReservation(step);                    
                    goalPriority[step] = 0;
                    failedGoals[step] += 1;
                    break;
                case ActionResult.Wait:
                    break;
            }
        }
    }

    /// <summary>
    /// The AI of the local player pauses while UI input is blocked; AIs of other players are not
    /// affected.
    /// </summary>
    bool Enabled() {
        return player != The.Players.Local || !UI.InputIsBlocked();
    }

    /// <summary>
    /// Strategy only sets priorities and never acts directly. WoodUnits gets 0.01 once and keeps
    /// it, because BuildWoodUnits returns Wait unless unit building is disabled.
    /// </summary>
    System.Collections.IEnumerator Strategy() {
        Log(">>>>> Wood <<<<");
        var resourceTimer = new Timer(0);
        SetGoalPriority(Goal.ResourcesWood, 1);
        SetGoalPriority(Goal.ResourcesCrystal, 0);
        SetGoalPriority(Goal.ResearchTier, 0);
        SetGoalPriority(Goal.Units, 0);
        SetGoalPriority(Goal.DefenceTower, 0);
        SetGoalPriority(Goal.RallyPoint, 0);
        SetGoalPriority(Goal.WoodUnits, 0.01f);

        Log("Needed wood income = " + neededIncome[ResourceType.Wood]);
        Log("Needed Crystal income = " + neededIncome[ResourceType.Crystal]);
        do {
            CheckReservedSlots();
            SetGoalPriority(Goal.ResourcesWood, 1);
            yield return StrategyReaction;
        } while (currentIncome[ResourceType.Wood] < neededIncome[ResourceType.Wood] && !defaultStrategyEnded && CanUpgradeResource(BuildingRole.WoodGenerator, resourceSpawns));
        SetGoalPriority(Goal.ResourcesWood, 0);
        Log("Wood income " + currentIncome[ResourceType.Wood] + "; goals = " + GetTotalPriority());
        Log(">>>>> Crystals <<<<");

        // Skipped entirely when the target monsters need no crystal income.
        SetGoalPriority(Goal.ResourcesCrystal, (neededIncome[ResourceType.Crystal] > 0) ? 1 : 0);
        while (currentIncome[ResourceType.Crystal] < neededIncome[ResourceType.Crystal] && !defaultStrategyEnded && CanUpgradeResource(BuildingRole.CrystalGenerator, resourceSpawns)) {
            CheckReservedSlots();
            SetGoalPriority(Goal.ResourcesCrystal, 1);
            yield return StrategyReaction;
        }
        SetGoalPriority(Goal.ResourcesCrystal, 0);
        Log("Crystal income = " + currentIncome[ResourceType.Crystal] + "; goals = " + GetTotalPriority());
        Log(">>>>> Tier <<<<");
        SetGoalPriority(Goal.ResourcesCrystal, 0);
        SetGoalPriority(Goal.ResourcesWood, 0);
        // For example, with cap 3.5 and current tier 2, the check 2 < 3 keeps the loop running.
        // Once tier-3 research starts, the first clause fails and 3 < 3 fails, so the loop exits.
        // With cap 2.5 at tier 2, the loop exits at once.
        while ((!player.IsTierReserching() && player.GetCurrentTier() < (int)maxAllowedTier || player.GetCurrentTier() + 1 < (int)maxAllowedTier) && !defaultStrategyEnded) {
			CheckReservedSlots();
            SetGoalPriority(Goal.ResearchTier, 20);
            yield return StrategyReaction;
        }
        SetGoalPriority(Goal.ResearchTier, 0);
        defaultStrategyEnded = true;
        Log(">>>>> Attack <<<<");
        // SpellResearch and Units are raised again on every tick, because completing or failing
        // resets them to 0. Resource priorities are re-rolled only when resourceTimer has ended,
        // and the timer is then recreated with 5.
        while (true) {
            SetGoalPriority(Goal.SpellResearch, 15);
            SetGoalPriority(Goal.Units, 10);
            CheckReservedSlots();
            if (resourceTimer.IsEnded()) {
                resourceTimer = new Timer(5);
                var needWood = UnityEngine.Mathf.Max(0, neededIncome[ResourceType.Wood] - currentIncome[ResourceType.Wood]);
                var needCrystals = UnityEngine.Mathf.Max(0, neededIncome[ResourceType.Crystal] - currentIncome[ResourceType.Crystal]);
                // The larger shortfall gets the larger random weights. A weight of 15 ties
                // SpellResearch and beats Units at 10, while 7 or less runs after both.
                if (needCrystals > needWood) {
                    SetGoalPriority(Goal.UpgradeWood, UnityEngine.Random.value < 0.1 ? 7 : 0.1F);
                    SetGoalPriority(Goal.ResourcesCrystal, UnityEngine.Random.value < 0.5 ? 15 : 1);
                } else if (needWood > needCrystals) {
                    SetGoalPriority(Goal.ResourcesWood, UnityEngine.Random.value < 0.5 ? 15 : 1);
                    SetGoalPriority(Goal.ResourcesCrystal, UnityEngine.Random.value < 0.1 ? 5 : 0.1f);
                } else {
                    SetGoalPriority(Goal.UpgradeWood, 0);
                    SetGoalPriority(Goal.ResourcesWood, UnityEngine.Random.value < 0.3 ? 15 : 0.25f);
                    SetGoalPriority(Goal.ResourcesCrystal, UnityEngine.Random.value < 0.3 ? 15 : 0.5f);
                    SetGoalPriority(Goal.RallyPoint, UnityEngine.Random.value < 0.1 ? 15 : 0.25f);
                    SetGoalPriority(Goal.DefenceTower, UnityEngine.Random.value < 0.1 ? 15 : 0.5f);
                }
            }
            yield return StrategyReaction;
        }
    }

    /// <summary>
    /// Tower and rally slots are slots that can never hold a wood or crystal generator. Tower slots
    /// are ordered nearest to the own base first. Rally slots are ordered by distance from the
    /// midpoint, rounded to an int, so slots within about half a unit compare as equal.
    /// </summary>
    void SelectSpecialSlots() {
        towerSpawns = new List<BuildingSpawn>();
        rallySpawns = new List<BuildingSpawn>();

        var sortedSpawns = new List<BuildingSpawn>(The.gameLogic.buildingSpawns);
        sortedSpawns.Sort((x, y) => NearBase(x).CompareTo(NearBase(y)));

        foreach (var spawn in sortedSpawns) {
            if (!spawn.IsAllowedToBuidSometimes(BuildingRole.CrystalGenerator, player)
                && !spawn.IsAllowedToBuidSometimes(BuildingRole.WoodGenerator, player)
                && spawn.IsAllowedToBuidSometimes(BuildingRole.DefenseTower, player)) {
                towerSpawns.Add(spawn);
            }
        }

        sortedSpawns.Sort((x, y) => UnityEngine.Mathf.RoundToInt(InMiddle(x) - InMiddle(y)));
        foreach (var spawn in sortedSpawns) {
            if (!spawn.IsAllowedToBuidSometimes(BuildingRole.CrystalGenerator, player)
                && !spawn.IsAllowedToBuidSometimes(BuildingRole.WoodGenerator, player)
                && spawn.IsAllowedToBuidSometimes(BuildingRole.RallyPoint, player)) {
                rallySpawns.Add(spawn);
            }
        }
    }

    /// <summary>
    /// Counts owned generators plus empty slots still reserved. An entry is dropped when any
    /// building, own or not, stands on its slot. Reserved roles are then flipped until wood lies
    /// between crystal and crystal+1. For example, 3 owned wood and 2 reserved wood against 0
    /// crystal gives 5/0; one flip gives 4/1 and a second gives 3/2, which stops the loop.
    /// </summary>
    void CheckReservedSlots() {
        var woodSlots = 0;
        var crystalSlots = 0;
        foreach (var spawn in resourceSpawns) {
            if (spawn.building != null && spawn.building.attackable.player == player) {
                switch (spawn.building.buildingRole) {
                    case BuildingRole.WoodGenerator: woodSlots++; break;
                    case BuildingRole.CrystalGenerator: crystalSlots++; break;
                }
            }
        }
        // Loops over a copy of the keys so the dictionary can be changed inside the loop.
        var slots = new List<BuildingSpawn>(reservedSlots.Keys);
        foreach (var slot in slots) {
            if (slot.building != null) {
                reservedSlots.Remove(slot);
            } else {
                switch (reservedSlots[slot]) {
                    case BuildingRole.WoodGenerator: woodSlots++; break;
                    case BuildingRole.CrystalGenerator: crystalSlots++; break;
                }
            }            
        }
        if (woodSlots < crystalSlots) {
            var reservedKeys = new List<BuildingSpawn>(reservedSlots.Keys);
            foreach (var spawn in reservedKeys) {
                if ( spawn.building == null && reservedSlots[spawn] == BuildingRole.CrystalGenerator) {
                    Log("Unreserving for wood use " + spawn);
                    reservedSlots[spawn] = BuildingRole.WoodGenerator;
                    woodSlots++;
                    crystalSlots--;
                    if (woodSlots >= crystalSlots) {
                        break;
                    }
                }
            }
        }
        if (crystalSlots + 1 < woodSlots) {
            var reservedKeys = new List<BuildingSpawn>(reservedSlots.Keys);
            foreach (var spawn in reservedKeys) {
                if (spawn.building == null && reservedSlots[spawn] == BuildingRole.WoodGenerator) {
                    Log("Unreserving for crystals use " + spawn);
                    reservedSlots[spawn] = BuildingRole.CrystalGenerator;
                    woodSlots--;
                    crystalSlots++;
                    if (crystalSlots + 1 >= woodSlots) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// resourceSpawns keeps every spawn in NearBase order. The candidates are empty slots allowed
    /// to hold a generator within half the mob graph width of the own spawn. Wood candidates are
    /// reversed to farthest first; since only a strictly smaller delta replaces the best, that
    /// order decides ties.
    /// </summary>
    void ReserveResourceSlots() {
        var sortedSpawns = new List<BuildingSpawn>(The.gameLogic.buildingSpawns);
        sortedSpawns.Sort((x, y) => NearBase(x).CompareTo(NearBase(y)));        
        resourceSpawns = new List<BuildingSpawn>(sortedSpawns);
        var woodSpawns = new List<BuildingSpawn>();
        var crystalSpawns = new List<BuildingSpawn>();
        var bothSpawns = new List<BuildingSpawn>();

        sortedSpawns.Sort((x, y) => UnityEngine.Mathf.RoundToInt(UnityEngine.Vector3.Distance(x.transform.position, player.DefaultSpawn.transform.position)- UnityEngine.Vector3.Distance(y.transform.position, player.DefaultSpawn.transform.position)));

        foreach (var spawn in sortedSpawns) {
            var dist = UnityEngine.Vector3.Distance(spawn.transform.position, player.DefaultSpawn.transform.position) / player.MobGraph.GetGraphWidth();
            if (dist > 0.5f) {
                continue;
            }
            if (CanUseGenrator(spawn, BuildingRole.WoodGenerator)) {
                woodSpawns.Add(spawn);
            }
            if (CanUseGenrator(spawn, BuildingRole.CrystalGenerator)) {
                crystalSpawns.Add(spawn);
            }
            if (CanUseGenrator(spawn, BuildingRole.WoodGenerator) || CanUseGenrator(spawn, BuildingRole.CrystalGenerator)) {
                bothSpawns.Add(spawn);
            }
        }
        woodSpawns.Reverse();
        var totalWood = 0;
        var totalCrystal = 0;
        // The starting totals come from the maximum income of the generators the player already
        // owns.
        foreach (var spawn in resourceSpawns) {
            if (spawn.building != null && spawn.building.attackable.player == player) {
                totalWood += spawn.GetMaxIncome(spawn.building.buildingKind, player)[ResourceType.Wood];
                totalCrystal += spawn.GetMaxIncome(spawn.building.buildingKind, player)[ResourceType.Crystal];
            }
        }
        // Each pass greedily reserves the one unreserved slot and role that brings wood/crystal
        // closest to config.WoodCrystalsRatio on a log scale. Crystal slots are scored first, so
        // they win an exact tie. For example, with target 2 and totals 10/5: a crystal slot adding
        // 5 gives 1, with delta 0.69; a wood slot adding 10 gives 20/6, with delta 0.51; so wood
        // wins. At most 100 slots are reserved.
        for (int iter = 0; iter < 100; iter++) {
            BuildingRole bestRole = BuildingRole.None;
            BuildingSpawn bestSpawn = null;
            float bestDelta = float.PositiveInfinity;
            foreach (var spawn in crystalSpawns) {
                if (!reservedSlots.ContainsKey(spawn)) {
                    var additionalCrystal = spawn.GetMaxIncome(player.GetBuildingKind(BuildingRole.CrystalGenerator), player)[ResourceType.Crystal];
                    var testRatio = (float)totalWood / (totalCrystal + additionalCrystal);
                    var delta = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Log(testRatio / config.WoodCrystalsRatio));
                    if (delta < bestDelta) {
                        bestDelta = delta;
                        bestRole = BuildingRole.CrystalGenerator;
                        bestSpawn = spawn;
                    }
                }
            }
            
            foreach (var spawn in woodSpawns) {
                if (!reservedSlots.ContainsKey(spawn)) {
                    var additionalWood = spawn.GetMaxIncome(player.GetBuildingKind(BuildingRole.WoodGenerator), player)[ResourceType.Wood];
                    // The 1 added to the crystal total keeps the ratio finite when there is no
                    // crystal income yet.
                    var testRatio = (float)(totalWood + additionalWood) / (1 + totalCrystal);
                    var delta = UnityEngine.Mathf.Abs(UnityEngine.Mathf.Log(testRatio / config.WoodCrystalsRatio));
                    if (delta < bestDelta) {
                        bestDelta = delta;
                        bestRole = BuildingRole.WoodGenerator;
                        bestSpawn = spawn;
                    }
                }
            }
            if (bestSpawn != null) {
                var income = bestSpawn.GetMaxIncome(player.GetBuildingKind(bestRole), player);
                reservedSlots.Add(bestSpawn, bestRole);
                totalWood += income[ResourceType.Wood];
                totalCrystal += income[ResourceType.Crystal];
                Log("Adding  " + bestRole + " " + totalWood + " / " + totalCrystal + " delta = " + bestDelta);
            }
        }
        // Any crystal-capable slot the greedy loop left unreserved defaults to crystals.
        foreach(var spawn in crystalSpawns) {
            if (!reservedSlots.ContainsKey(spawn)) {
                Log("Default reservation " + spawn + " for crystals");
                reservedSlots.Add(spawn, BuildingRole.CrystalGenerator);
                totalCrystal += 1;
            }
        }
        foreach(var iter in reservedSlots) {
            Log("Reserved " + iter.Key + " for " + iter.Value);
        }
    }

    bool CanUseGenrator(BuildingSpawn spawn, BuildingRole buildingRole) {
        return spawn.IsAllowedToBuidSometimes(buildingRole, player) && spawn.building == null;
    }

    /// <summary>
    /// current+1.5 makes the integer part of the cap equal to the next tier, which lets
    /// ResearchTier proceed. SetTier may clamp it lower.
    /// </summary>
    void AllowNextTier() {
        SetTier(player.GetCurrentTier() + 1.5f);
        autoResearchNextTier = true;
    }

    /// <summary>
    /// Whole tiers are included from (int)fromTier up to toTier. When toTier is an integer, only
    /// the first unit of that tier is added. For example, (1, 2.5) gives all of tiers 1 and 2, and
    /// (1, 3) also adds the first unit of tier 3. The list is reversed so higher tiers come first.
    /// </summary>
    List<MonsterKind> GetTierMonsters(float fromTier, float toTier) {
        var result = new List<MonsterKind>();
        for (int tier = (int)fromTier; tier <= toTier + 0.0001f; tier++) {
            foreach (var unitKind in TiersSetup.Monsters[player.Race][tier]) {
                result.Add(unitKind);
                if (Math.Abs(tier - toTier) < 0.0001f) {
                    break;
                }
            }
        }
        result.Reverse();
        return result;
    }

    /// <summary>
    /// The cap is clamped to [1, min(config cap, MaxTier+0.5)]. An unchanged value returns early
    /// once lists exist. fromTier starts at 2 after any tier is owned. For example, cap 3.5 gives
    /// fromTier 3, so the targets are tier 3. Each target adds cost*60/(BuildTime+BuildCooldown)
    /// per minute: 30 crystals with 4+6 seconds gives 180. A fixed 50 wood is added on top.
    /// </summary>
    void SetTier(float tier) {
        tier = UnityEngine.Mathf.Clamp(tier, 1, UnityEngine.Mathf.Min(config.MaxAllowedTier, player.MaxTier + 0.5f));
        if (Math.Abs(maxAllowedTier - tier) < 0.0001f && buildMonsters != null) {
            return;
        }
        maxAllowedTier = tier;
        var fromTier = UnityEngine.Mathf.Clamp(tier - 0.5f, player.GetCurrentTier() > 0 ? 2 : 1, player.MaxTier);
        tier = UnityEngine.Mathf.Max(fromTier, tier);
        Log("fromTier = " + fromTier + " to " + tier);
        targetMonsters = GetTierMonsters(fromTier, tier);
        allMonsters = GetTierMonsters(1, tier);
        buildMonsters = GetTierMonsters(1, tier);
        neededIncome = new GameResources();
        neededIncome.Increase(ResourceType.Wood, 50);
        neededResources = new GameResources();
        foreach (var monster in targetMonsters) {
            Log("Target monster = " + monster);
            var levelConfig = MonstersSetup.GetMonsterLevelConfig(monster, 1);
            foreach (var resource in levelConfig.BuyCost) {
                neededIncome.Increase(resource.Key, (int)(resource.Value * 60 / (levelConfig.BuildTime + levelConfig.BuildCooldown)));
                neededResources.Increase(resource.Key, resource.Value);
            }
        }
        Log("neededIncome = " + neededIncome);
        Log("neededResources = " + neededResources);
        Log("allMonsters = " + allMonsters.Count);
    }

    /// <summary>
    /// Drops the cap to current+0.5, at least 1.5, so ResearchTier fails until the cap is raised
    /// again. For example, tier 2 gives 2.5.
    /// </summary>
    void CancelTransition() {
        SetTier(UnityEngine.Mathf.Clamp(player.GetCurrentTier() + 0.5f, 1.5f, player.MaxTier));
    }

    /// <summary>
    /// The loop body runs before its first yield. If a tier has already been reached beyond the
    /// cap, the cap is lifted to that tier plus 0.5. Being behind the enemy raises the cap on every
    /// pass, without waiting for the timer. Raising because of wealth or lost advantage waits for
    /// changeStrategyTimer. Cancelling needs losses in field, army power and taken damage at once.
    /// </summary>
    System.Collections.IEnumerator CheckTier() {
        while (true) {
            currentIncome = GetEstimatedResourceGenerationPerMinute();
            if (maxAllowedTier < player.GetCurrentTier()) {
                SetTier(player.GetCurrentTier() + 0.5f);
            }
            if (defaultStrategyEnded && player.IsAllowedToResearchTier()) {
                var nextTierCost = player.GetNextTierResearchCost();
                if (autoResearchNextTier && (int)maxAllowedTier > player.GetCurrentTier()) {
                    SetGoalPriority(Goal.ResearchTier, 20);
                }
                if (player.GetCurrentTier() >= 2) {
                    // Rich means crystals on hand exceed one round of target monsters plus the
                    // next tier's cost, or crystal income exceeds 1.5 times the target.
                    if (player.Resources[ResourceType.Crystal] > neededResources[ResourceType.Crystal] + nextTierCost[ResourceType.Crystal]
                        || (currentIncome[ResourceType.Crystal] > neededIncome[ResourceType.Crystal] * 1.5f)) {
                        if (changeStrategyTimer.IsEnded() && !player.IsTierReserching()) {
                            Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> I am rich");
                            AllowNextTier();
                            changeStrategyTimer = new Timer(30);
                        }
                    }
                }
            }
            if (player.GetCurrentTier() < enemy.GetCurrentTier()) {
                defaultStrategyEnded = true;
                AllowNextTier();
                changeStrategyTimer = new Timer(30);
            }
            if (player.MedianOwnedField > 0.4f && player.LosingDeadCost && changeStrategyTimer.IsEnded()) {
                Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> Losing advantage!");
                defaultStrategyEnded = true;
                AllowNextTier();
                changeStrategyTimer = new Timer(30);
            }
            if (player.LosingField && player.LosingArmyPower && player.LosingTakenDamage && maxAllowedTier > player.GetCurrentTier() + 0.5f && changeStrategyTimer.IsEnded()) {
                changeStrategyTimer = new Timer(15);
                Log("CancelTransition!!");
                CancelTransition();
            }

            yield return NextTierCheckDelay;
        }
    }

    /// <summary>
    /// The Spells goal never completes or fails, so the priority of 15 keeps this reservation being
    /// rebuilt on every step.
    /// </summary>
    public void ReserveForSpells(GameResources reserved) {
        reserverForSpells = new GameResources(reserved);
        reserverForSpells[ResourceType.Energy] = 0;
        SetGoalPriority(Goal.Spells, 15);
    }

    /// <summary>
    /// Re-reserves on each step, because GoalImplementStep clears all reservations first. It
    /// reserves only when the crystals can be stashed within a minute.
    /// </summary>
    ActionResult Spells(Goal goal) {
        if (CanStashResources(reserverForSpells)) {
            ReserveResources(goal, reserverForSpells);
        }
        return ActionResult.Wait;
    }   

    /// <summary>
    /// Only spells whose tier is at most the floor of the cap are accepted; a cap of 2.5 allows
    /// tiers up to 2. Adding the same spell again is ignored.
    /// </summary>
    public void AllowSkirmishSpell(SpellKind spellKind) {
        if (!targetSpells.Contains(spellKind) && TiersSetup.GetSpellTier(player.Race, spellKind) <= UnityEngine.Mathf.FloorToInt(maxAllowedTier)) {
            Log("Allow " + spellKind + " Already researched: " + player.IsSpellResearched(spellKind));
            targetSpells.Add(spellKind);
        }
    }

    /// <summary>
    /// Returns Completed on the first research that starts. Otherwise it reserves each stashable
    /// cost and returns Wait only if some reserved cost involves wood or crystals. A Failed result
    /// zeroes the priority until Strategy sets 15 again.
    /// </summary>
    ActionResult SpellResearch(Goal goal) {
        var waiting = false;
        foreach(var spellKind in targetSpells) {
            if (player.IsAllowedToResearchSpell(spellKind)) {
                var cost = SpellsSetup.GetSpellConfig(spellKind).ResearchCost;
                if (IsAllowedToConsume(cost) && player.ResearchSpell(spellKind, true)) {
                    Log("Researching " + spellKind);
                    return ActionResult.Completed;
                } else {
                    if (CanStashResources(cost)) {
                        ReserveResources(goal, cost);
                        if (cost[ResourceType.Wood] > 0 || cost[ResourceType.Crystal] > 0) {
                            waiting = true;
                        }
                    }
                }
            }
        }

        return waiting ? ActionResult.Wait : ActionResult.Failed;
    }

    /// <summary>
    /// Base priority is the monster's tier. Support and anti-air kinds gain up to 2 when their
    /// satisfaction is below 1. Every kind loses up to 1 for the gap between the owned
    /// crystal-to-wood ratio and its crystal cost over owned wood. For example, with 200 crystals
    /// and 400 wood the ratio is 0.5, and a cost of 100 crystals gives 0.25, so the penalty is
    /// 0.25.
    /// </summary>
    System.Collections.IEnumerator CheckUnitPriority() {
        while (true) {
            float supportSatisfication = GetSupportSatisfaction();
            float antiAirSatisfaction = GetAntiAirSatisfaction();
            var priority = new Dictionary<MonsterKind, float>();
            foreach (var kind in buildMonsters) {
                priority.Add(kind, TiersSetup.GetMonsterTier(player.Race, kind));
            }
            if (supportSatisfication < 1) {
                foreach (var kind in allMonsters) {
                    if (TacticSetup.SupportUnits.ContainsKey(kind)) {
                        priority[kind] += 2 * (1 - supportSatisfication);
                    }
                }
            }
            if (antiAirSatisfaction < 1) {
                foreach (var kind in allMonsters) {
                    if (TacticSetup.AntiAirUnits.ContainsKey(kind)) {
                        priority[kind] += 2 * (1 - antiAirSatisfaction);
                    }
                }
            }
            if (player.Resources[ResourceType.Wood] > 0) {
                var crystalsDividedWood = (float)player.Resources[ResourceType.Crystal] / (float)player.Resources[ResourceType.Wood];
                foreach (var kind in allMonsters) {
                    var cost = player.GetMonsterBuyCost(kind);
                    var monsterCrystalsDividedWood = (float)cost[ResourceType.Crystal] / (float)player.Resources[ResourceType.Wood];
                    priority[kind] -= UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Abs(monsterCrystalsDividedWood - crystalsDividedWood));
                }
            }

            // Refills the same list object in descending priority, so the unit goals try higher
            // scores first.
            buildMonsters.Clear();
            var priorityList = new List<MonsterKind>(priority.Keys);
            priorityList.Sort((x, y) => (int)UnityEngine.Mathf.Sign(priority[y] - priority[x]));
            foreach (var item in priorityList) {
                buildMonsters.Add(item);                
            }

            yield return UnitPriorityCheckDelay;
        }
    }

    /// <summary>
    /// Divides the summed support weights of friendly non-hero support units by the summed HP of
    /// friendly non-hero ground units. With no such ground units it returns infinity, which gives
    /// no support boost.
    /// </summary>
    float GetSupportSatisfaction() {
        float basicDPS = 0;
        float supportDPS = 0;
        
        foreach(var attackable in The.Cells.GetAllUnits()) {
            var monster = attackable.monster;
            if (monster != null && !attackable.IsHero() && player.IsFriend(attackable.player)) {
                if ( TacticSetup.SupportUnits.ContainsKey(monster.MonsterKind)) {
                    supportDPS += TacticSetup.SupportUnits[monster.MonsterKind];
                } else {
                    if (!attackable.IsFlying()) { 
                        basicDPS += attackable.HP;
                    }
                }
            }
        }
        if (basicDPS > 0.0001f) {
            return supportDPS / basicDPS;
        }
        return float.PositiveInfinity;
    }

    /// <summary>
    /// Divides friendly anti-air weight, scaled by each unit's HpPercent, by the summed HP of enemy
    /// flying monsters, heroes included. With no enemy fliers it returns infinity, which gives no
    /// anti-air boost.
    /// </summary>
    float GetAntiAirSatisfaction() {
        float flyingDPS = 0;
        float antiAirDPS = 0;

        foreach (var attackable in The.Cells.GetAllUnits()) {
            if (attackable.monster != null) {
                if (player.IsEnemy(attackable.player) && attackable.IsFlying()) {
                    flyingDPS += attackable.HP;
                }
                if (player.IsFriend(attackable.player) && TacticSetup.AntiAirUnits.ContainsKey(attackable.monster.MonsterKind)) {
                    antiAirDPS += TacticSetup.AntiAirUnits[attackable.monster.MonsterKind] * attackable.HpPercent; 
                }
            }
        }
        if (flyingDPS > 0.0001f) {
            return antiAirDPS / flyingDPS;
        }
        return float.PositiveInfinity;
    }
}
