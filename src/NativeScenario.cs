/*
 * Base behaviour for level scripts. It waits until game logic reports that the game has started,
 * then runs the subclass's StartScenario. It also gives subclasses helpers to use from their
 * coroutines: waits that poll a condition each frame, at fixed updates or at set intervals;
 * monster and wave spawning with a resolved level; dialog sequencing; hero respawn and
 * resurrection loops; and the end-of-level calls. State is shared through The.gameLogic flags
 * (PreWinCalled, GameEnded, AllowRessurect) and the deadMonsters set. PreWin is expected before
 * Win: it schedules Win itself, and Win logs an error if PreWin never ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class NativeScenario : MonoBehaviour
{
    /// <summary>
    /// Count of one hundred million that subclasses can use where a count should not run out in
    /// practice.
    /// </summary>
    protected const int Endless = 100000000;

    /// <summary>
    /// Monsters that IsDeadOnce has already reported as dead, so each death is reported one time.
    /// Entries are never removed.
    /// </summary>
    private readonly HashSet<Monster> deadMonsters = new HashSet<Monster>();

    /// <summary>
    /// Returns null unless a subclass overrides it.
    /// </summary>
    public virtual InitialProgress HumanPlayer
    {
        get { return null; }
    }

    public virtual InitialProgress ComputerPlayer
    {
        get { return null; }
    }

    /// <summary>
    /// The human player's hero. It can be null, so every wait below that measures distance to it
    /// checks for null first.
    /// </summary>
    protected static Monster hero
    {
        get { return The.Players.Human.Hero; }
    }

    /// <summary>
    /// Adds up a multiplier: 1, plus the global value for the session's difficulty, plus the
    /// level's BaseConfig value, plus the level's value for this difficulty. Any entry that is
    /// missing adds nothing. Example: global 0.2, base 0.1 and per-difficulty 0.05 give 1.35. With
    /// no per-level entry, the result is 1.2.
    /// </summary>
    protected float DifficultyParam(DifficultySetting ds)
    {
        var difficultyLevel = Session.sessionPlayer.DifficultyLevel;
        var result = 1 + DifficultyLevelsSetup.DifficultyLevels[difficultyLevel].Get(ds);
        if (DifficultyLevelsSetup.PerLevel.ContainsKey(Session.GetCurrentLevelName()))
        {
            if (DifficultyLevelsSetup.PerLevel[Session.GetCurrentLevelName()].BaseConfig != null)
            {
                result += DifficultyLevelsSetup.PerLevel[Session.GetCurrentLevelName()].BaseConfig.Get(ds);
            }
            
            if (DifficultyLevelsSetup.PerLevel[Session.GetCurrentLevelName()].PerLevel != null
                && DifficultyLevelsSetup.PerLevel[Session.GetCurrentLevelName()].PerLevel.ContainsKey(
                    difficultyLevel))
            {
                result += DifficultyLevelsSetup.PerLevel[Session.GetCurrentLevelName()].PerLevel[difficultyLevel].Get(
                    ds);
            }
        }

        return result;
    }

    protected void Start()
    {
        StartCoroutine(StartScenarioCoroutine());
    }

    private IEnumerator StartScenarioCoroutine()
    {
        // Polls every frame so the scenario starts only after game logic has finished starting. If
        // GameStarted never becomes true, StartScenario never runs.
        while (!The.gameLogic.GameStarted)
        {
            yield return null;
        }

        this.StartScenario();
    }

    /// <summary>
    /// Starts the victory sequence. It stops spawning and wave spells, makes the hero invulnerable,
    /// kills enemies, collects resources and saves. The final Win call is scheduled for later.
    /// </summary>
    public void PreWin()
    {
        if (GameLogic.WasHacked)
        {
            Debug.LogError("Cannot finish level when hacking detected");
            return;
        }

        // Later calls, or calls after the game ended, return here and do nothing.
        if (The.gameLogic.PreWinCalled || The.gameLogic.GameEnded)
        {
            return;
        }

        // The flag is set before any side effect, so calls made during this sequence return at the
        // guard above.
        The.gameLogic.PreWinCalled = true;

        The.ui.SetGoal("win_goa_01");
        // Spawning is disallowed for every player, so no new units appear while the level winds
        // down.
        foreach (var player in The.Players.players)
            The.gameLogic.DisallowSpawn(player.Key);

        The.gameLogic.AllowWaveSpells = false;

        if (Monster.IsAlive(hero))
            hero.attackable.SetInvul();

        // Loops over a copy of the enemy list rather than the live collection while enemies die.
        // Units with the Invul category are skipped.
        foreach (var enemy in new List<Attackable>(The.Cells.GetEnemies(The.Players.Local)))
        {
            if (enemy.monster != null && !enemy.HasCategory(UnitCategory.Invul))
                enemy.monster.Die(5);
        }

        GameLogic.CollectAllResources();
        // Win runs 120 seconds later. Session win and soft save happen now. If the game ended in
        // the meantime, Win finishes nothing.
        Invoke("Win", 120);
        Session.SessionWin();
        Session.SoftSave();
    }

    protected abstract void StartScenario();

    /// <summary>
    /// Logs an error if PreWin never ran, but still finishes the level as a win unless the game has
    /// already ended.
    /// </summary>
    public void Win()
    {
        if (!The.gameLogic.PreWinCalled)
        {
            Debug.LogError("PreWin was not called");
        }

        if (!The.gameLogic.GameEnded)
        {
            Session.FinishLevel(FinishState.Win);
        }
    }

    public void Lose()
    {
        if (!The.gameLogic.GameEnded)
        {
            Session.FinishLevel(FinishState.Lose);
        }
    }

    /// <summary>
    /// In a network game, the loser is reported to network logic. Otherwise the local machine loses
    /// if the loser is the local player, and wins in every other case.
    /// </summary>
    public void Lose(PlayerClass player)
    {
        if (!The.gameLogic.GameEnded)
        {
            if (NetworkLogic.IsNetworkGame())
            {
                The.networkLogic.SetLoser(player);
            }
            else
            {
                Session.FinishLevel(player == The.Players.Local ? FinishState.Lose : FinishState.Win);
            }
        }
    }

    /// <summary>
    /// When the game has ended and checkAllowSpawn is true, this returns null without spawning.
    /// Passing false spawns even after the end. The level comes from GetMonsterWaveLevel: a forced
    /// level first, then campaign detection.
    /// </summary>
    public Monster Spawn(
        MonsterKind monsterKind,
        PlayerClass player,
        Node node = null,
        bool idle = false,
        int? forceLevel = null,
        bool checkAllowSpawn = true)
    {
        return !The.gameLogic.GameEnded || !checkAllowSpawn
            ? The.gameLogic.AddMonster(
                player,
                monsterKind,
                node,
                idle,
                monsterWaveLevel: GetMonsterWaveLevel(player.player, monsterKind, forceLevel),
                checkAllowSpawn: checkAllowSpawn)
            : null;
    }

    /// <summary>
    /// This overload defaults checkAllowSpawn to false, unlike the PlayerClass overload. The level
    /// is resolved here from forceLevel, or from level when forceLevel is null, and is passed on as
    /// a forced level. Example: forceLevel null and level 3 give 3.
    /// </summary>
    public Monster Spawn(
        MonsterKind monsterKind,
        Player playerEnum,
        Node node = null,
        bool idle = false,
        int? forceLevel = null,
        bool checkAllowSpawn = false,
        int? level = null)
    {
        var player = The.Players.GetPlayer(playerEnum);
        return this.Spawn(monsterKind, player, node, idle, GetMonsterWaveLevel(playerEnum, monsterKind, forceLevel ?? level), checkAllowSpawn);
    }

    public Monster SpawnHero(Player player, Node spawn = null, Vector3? offset = null)
    {
        // A null offset keeps the one the spawn computed, as Monster does for its own offset.
        var spawned = The.Players.GetPlayer(player).AddHero(spawn);
        // AddHero can return null, and then null is returned unchanged.
        if (spawned != null && offset != null) spawned.graphTraveler.offset = offset.Value;
        return spawned;
    }

    /// <summary>
    /// Returns true for a null monster. Otherwise it returns true only on the first call that sees
    /// the monster dead, and false afterwards and while the monster lives. Example: polling a dead
    /// monster three times gives true, false, false.
    /// </summary>
    public bool IsDeadOnce(Monster monster)
    {
        if (monster == null)
        {
            return true;
        }

        if (!this.deadMonsters.Contains(monster) && !monster.IsAlive())
        {
            this.deadMonsters.Add(monster);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The death must not already have been recorded by another IsDeadOnce call, or this loop does
    /// not end.
    /// </summary>
    protected IEnumerator WaitForDeath(Monster enemy)
    {
        while (!this.IsDeadOnce(enemy))
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForHeroAppearsAt(Node ambushPoint, float distance = 3f)
    {
        // Ends once the hero exists and is within the distance (inclusive) of the node, which is 3
        // units by default.
        while (hero == null || Vector3.Distance(ambushPoint.transform.position, hero.graphTraveler.WorldPosition) > distance)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForHeroMovedFrom(Node waitPoint, float distance)
    {
        // The reverse of WaitForHeroAppearsAt. It ends when the hero exists and is at least the
        // given distance from the node.
        while (hero == null || Vector3.Distance(waitPoint.transform.position, hero.graphTraveler.WorldPosition) < distance)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForHeroAppearsAt(Monster monster, float distance)
    {
        while (!IsHeroInDistance(monster, distance))
        {
            yield return null;
        }
    }

    /// <summary>
    /// The distance comparison is inclusive and is false while there is no hero.
    /// </summary>
    internal static bool IsHeroInDistance(Monster monster, float distance)
    {
        return hero != null
               && Vector3.Distance(monster.graphTraveler.WorldPosition, hero.graphTraveler.WorldPosition) <= distance;
    }

    /// <summary>
    /// Ends on timeout or on the hero coming near, whichever comes first. The caller cannot tell
    /// which one happened.
    /// </summary>
    protected IEnumerator WaitForHeroAppearsAtWithTimeout(Monster monster, float distance, float timeout)
    {
        var timer = new Timer(timeout);
        while (
            !timer.IsEnded() 
            && (hero == null || Vector3.Distance(monster.graphTraveler.WorldPosition, hero.graphTraveler.WorldPosition) > distance))
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitAppearsAt(Monster monster, Node ambushPoint, float distance = 3f)
    {
        // The distance is measured before the loop, so a unit already in range ends the wait at
        // once. After that it is rechecked every 0.1 seconds.
        var curDistance = Vector3.Distance(ambushPoint.transform.position, monster.attackable.Position);
        while (monster != null && curDistance > distance)
        {
            curDistance = Vector3.Distance(ambushPoint.transform.position, monster.attackable.Position);
            yield return new WaitForSeconds(0.1f);
        }
    }

    protected IEnumerator WaitForUnitMovedFrom(Monster monster, Node waitPoint, float distance)
    {
        // Also ends when the monster reference becomes null.
        while (monster != null && Vector3.Distance(waitPoint.transform.position, monster.graphTraveler.WorldPosition) < distance)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Once a second, scans units of all players. It ends when any unit of the kind is strictly
    /// closer than the distance to the hero, or when the hero is missing or dead.
    /// </summary>
    protected IEnumerator WaitForHeroAppearsWith(MonsterKind monster, float distance)
    {
        while (true)
        {
            if (hero == null || !hero.IsAlive())
            {
                yield break;
            }

            foreach (var unit in The.Cells.GetAllUnits())
            {
                if (unit.monster == null)
                {
                    continue;
                }

                if (monster == unit.monster.MonsterKind && Vector3.Distance(unit.graphTraveler.WorldPosition, hero.graphTraveler.WorldPosition) < distance)
                {
                    yield break;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator WaitForResourcesCoroutine(ResourceType resourceType, int p)
    {
        while (!this.IfResourcesAvailable(resourceType, p))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns the started coroutine so callers can yield on it.
    /// </summary>
    public YieldInstruction WaitForResources(ResourceType resourceType, int p)
    {
        return this.StartCoroutine(this.WaitForResourcesCoroutine(resourceType, p));
    }

    public YieldInstruction WaitForBuildingDestruction(Player player, BuildingRole kind)
    {
        return this.StartCoroutine(this.WaitForBuildingDestructionCoroutine(player, kind));
    }

    public YieldInstruction DefaultWinCondition()
    {
        return this.StartCoroutine(this.DefaultWinConditionCoroutine());
    }

    /// <summary>
    /// Ends at once if the computer has no main building. Otherwise it waits until that building is
    /// destroyed or the game ends with cheats, then until the human hero is alive. It does not call
    /// Win itself.
    /// </summary>
    private IEnumerator DefaultWinConditionCoroutine()
    {
        var main = The.gameLogic.FindAnyBuilding(Player.Computer, BuildingRole.Main);
        if (main == null)
        {
            yield break;
        }

        while (Building.IsAlive(main) && !The.gameLogic.GameEndedWithCheats)
        {
            yield return null;
        }

        while (!Monster.IsAlive(hero))
        {
            yield return null;
        }
    }

    private IEnumerator WaitForBuildingDestructionCoroutine(Player player, BuildingRole kind)
    {
        // With no such building at the start, it ends immediately. Otherwise it waits until no
        // building of that role remains for the player, not just the first one found.
        var initial = The.gameLogic.FindAnyBuilding(player, kind);
        if (initial == null)
        {
            yield break;
        }

        while (The.gameLogic.FindAnyBuilding(player, kind) != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns true for any resource type and amount, so WaitForResources ends on its first check.
    /// </summary>
    public bool IfResourcesAvailable(ResourceType resourceType, int p)
    {
        return true;
    }

    public YieldInstruction Delay(float seconds)
    {
        return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// Each frame, checks whether the player's unit enumeration yields any element. Null entries
    /// count here, unlike in GetUnitCount.
    /// </summary>
    protected IEnumerator WaitForNoUnits(Player playerEnum)
    {
        var player = The.Players.GetPlayer(playerEnum);
        while (true)
        {
            Attackable first = null;
            foreach (var attackable in The.Cells.GetAllUnitsForPlayer(player))
            {
                first = attackable;
                break;
            }

            if (first == null)
            {
                yield break;
            }
            yield return null;
        }
    }

    protected IEnumerator WaitForNoHero(Player playerEnum)
    {
        var player = The.Players.GetPlayer(playerEnum);
        while (player.Hero != null)
        {
            yield return null;
        }
    }

    public void PlayAudio(AudioClip clip)
    {
        SdUtils.PlaySound(clip);
    }

    /// <summary>
    /// Counts only non-null entries of the player's units.
    /// </summary>
    public int GetUnitCount(Player player)
    {
        var count = 0;
        foreach (var attackable in The.Cells.GetAllUnitsForPlayer(The.Players.GetPlayer(player)))
        {
            count += attackable != null ? 1 : 0;
        }

        return count;
    }

    public void Cast(SpellKind spell, Player playerEnum, Attackable target = null, bool consumeResources = false)
    {
        var player = The.Players.GetPlayer(playerEnum);
        player.Cast(spell, target, consumeResources);
    }

    public Coroutine Wave(MonsterKind monster, int count, float delay)
    {
        return this.StartCoroutine(this.WaveCoroutine(monster, count, delay));
    }

    /// <summary>
    /// Spawns through the enum overload, so checkAllowSpawn is false. A delay follows every spawn,
    /// including the last one. A count of 0 spawns nothing.
    /// </summary>
    protected IEnumerator WaveCoroutine(MonsterKind monster, int count, float delay)
    {
        for (var i = 0; i < count; i ++)
        {
            this.Spawn(monster, Player.Computer);
            yield return this.Delay(delay);
        }
    }

    /// <summary>
    /// Checks every half second for any unit of the given kind owned by the player.
    /// </summary>
    protected IEnumerator WaitForUnitAppears(PlayerClass player, MonsterKind unitKind)
    {
        while (true)
        {
            foreach (var attackable in The.Cells.GetAllUnitsForPlayer(player))
            {
                if ((attackable.monster != null) && (unitKind == attackable.monster.MonsterKind))
                {
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// A forced level wins. In campaign games, the level is detected from campaign, player, kind
    /// and level index. Otherwise it returns null.
    /// </summary>
    private int? GetMonsterWaveLevel(
        Player player,
        MonsterKind monsterKind,
        int? forceLevel = null)
    {
        if (forceLevel != null)
        {
            return forceLevel;
        }

        if (Session.GameType == GameType.Campaign)
        {
            return The.gameLogic.DetectMonsterLevel(
                Session.CurrentCampaignConfig.Campaign,
                player,
                monsterKind,
                Session.GetCurrentLevelIndex());
        }

        return null;
    }

    /// <summary>
    /// The level is resolved once, so every monster in the wave shares it. A count of 0 keeps the
    /// loop condition true forever, which gives an endless wave. Example: count 3 gives three
    /// spawns, each followed by the delay.
    /// </summary>
    protected IEnumerator SpawnWave(
        MonsterKind monsterKind,
        Player player,
        float delayBetween = 0,
        int count = 1,
        Node spawn = null,
        int? forceLevel = null)
    {
        var monsterWaveLevel = this.GetMonsterWaveLevel(player, monsterKind, forceLevel);
        for (var i = 0; i < count || count == 0; i ++)
        {
            this.Spawn(
                monsterKind,
                player,
                spawn,
                forceLevel: monsterWaveLevel);

            yield return new WaitForSeconds(delayBetween);
        }
    }
    
    /// <summary>
    /// Like SpawnWave, but each spawned monster is switched to simple AI and enabled. A spawn that
    /// returned null is skipped. The delay is in whole seconds.
    /// </summary>
    protected IEnumerator SpawnSimpleWave(
        MonsterKind monsterKind,
        Player player,
        int delayBetween = 0,
        int count = 1,
        Node spawn = null)
    {
        var monsterWaveLevel = this.GetMonsterWaveLevel(player, monsterKind);
        for (var i = 0; i < count || count == 0; i ++)
        {
            var m = this.Spawn(
                monsterKind,
                player,
                spawn,
                forceLevel: monsterWaveLevel);
            
            if (m != null)
            {
                m.SetSimpleAi();
                m.ai.Enable();
            }

            yield return new WaitForSeconds(delayBetween);
        }
    }

    protected void Follow(Transform target)
    {
        The.ui.CameraFollow(target, 1, 2);
    }

    /// <summary>
    /// Plays dialogs one after another. It stops before or after any dialog when the time scale
    /// exceeds 3, or after a dialog that was skipped. Otherwise it waits the given delay between
    /// dialogs.
    /// </summary>
    protected IEnumerator ShowDialogsList(float delayBetweenFrazes, params DialogConfig[] dialogs)
    {
        foreach (var currentDialog in dialogs)
        {
            if (Time.timeScale > 3f)
            {
                yield break;
            }

            yield return this.StartCoroutine(this.ShowDialogCoroutine(currentDialog));
            if (currentDialog.WasSkipped || Time.timeScale > 3f)
            {
                yield break;
            }

            yield return new WaitForSeconds(delayBetweenFrazes);
        }
    }

    protected YieldInstruction ShowDialog(DialogConfig config, bool closeOthers = false)
    {
        return this.StartCoroutine(this.ShowDialogCoroutine(config, closeOthers));
    }

    private IEnumerator ShowDialogCoroutine(
        DialogConfig config,
        bool closeOthers = false)
    {
        // A config whose session is among the closed sessions shows nothing.
        if (config.Session != null && Dialogs.singleton.ClosedSessions.Contains(config.Session))
        {
            yield break;
        }

        if (closeOthers)
        {
            // Closes every open dialog, working from a copy of the dialog list rather than the
            // live list.
            var dialogs = new List<Dialog>(Dialogs.singleton.dialogs);
            foreach (var dialog in dialogs)
            {
                dialog.Close();
            }
        }
        else
        {
            // Without closeOthers, waits until no dialog is showing, so dialogs never overlap.
            yield return this.StartCoroutine(this.WaitForDialogClose());
        }

        yield return Dialogs.singleton.Show(Dialogs.MakeSimple(config));
    }

    protected IEnumerator WaitForDialogClose()
    {
        while (Dialogs.singleton.Showed)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Ends when the unit dies or its HP fraction drops to the threshold or below. Callers here
    /// pass fractions such as 0.5.
    /// </summary>
    protected IEnumerator WaitForUnitHpLessPercent(Attackable unit, float hp)
    {
        while (Attackable.IsAlive(unit) && unit.HpPercent > hp)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Unlike the HP-below wait, this one and the energy waits do not check that the unit is alive.
    /// </summary>
    protected IEnumerator WaitForUnitHpMorePercent(Attackable unit, float hp)
    {
        while (unit.HpPercent < hp)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitEnergyLessPercent(Attackable unit, float energy)
    {
        while (unit.EnergyPercent > energy)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForUnitEnergyMorePercent(Attackable unit, float energy)
    {
        while (unit.EnergyPercent < energy)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Snaps the requested point to the nearest position on the local hero's graph and creates the
    /// prefab there. It then starts the drop with its spell and registers it on that graph edge.
    /// The prefab must carry a WeaponDrop component.
    /// </summary>
    protected WeaponDrop DropWeapon(SpellKind spellKind, Vector3 whereToDrop, Transform prefab)
    {
        var position = The.Players.Local.HeroGraph.GetNearestPosition(whereToDrop);
        var instance = Instantiate(prefab, position.GetRealPosition(), Quaternion.identity);
        var drop = instance.GetComponent<WeaponDrop>();
        drop.ManualStart(position, spellKind);
        position.Edge.AddObject(drop);
        return drop;
    }
    /// <summary>
    /// Pairs a monster kind with the player that spawns it, for the SpawnWave overload that takes
    /// it.
    /// </summary>
    protected class WaveInfo
    {
        public MonsterKind MonsterKind;

        public PlayerClass Player;

        public WaveInfo(MonsterKind monsterKind, PlayerClass player)
        {
            this.MonsterKind = monsterKind;
            this.Player = player;
        }
    }

    /// <summary>
    /// Starts the wave and does not return the coroutine, so callers cannot wait on it.
    /// </summary>
    protected void SpawnWave(WaveInfo wave, float startDelay, int monsterCount, float delayBetweenMonsters)
    {
        this.StartCoroutine(
            this.SpawnWaveCoroutine(wave, startDelay, monsterCount, delayBetweenMonsters));
    }

    private IEnumerator SpawnWaveCoroutine(WaveInfo wave, float startDelay, int monsterCount, float delayBetweenMonsters)
    {
        yield return new WaitForSeconds(startDelay);
        // The level is resolved after the start delay and shared by the whole wave. Spawning goes
        // through the PlayerClass overload, which checks spawn permission and stops spawning once
        // the game has ended.
        var level = GetMonsterWaveLevel(wave.Player.player, wave.MonsterKind);

        for (var i = 0; i < monsterCount; i++)
        {
            this.Spawn(wave.MonsterKind, wave.Player, null, forceLevel: level);
            // With a delay of zero or less, all monsters spawn in the same frame.
            if (delayBetweenMonsters > 0)
            {
                yield return this.Delay(delayBetweenMonsters);
            }
        }
    }

    protected YieldInstruction WaitForTierResearch(int tierNumber)
    {
        return this.StartCoroutine(this.WaitForTierResearching(tierNumber));
    }

    protected YieldInstruction WaitForUnitResearched(MonsterKind monsterKind)
    {
        return this.StartCoroutine(this.WaitForUnitResearchedCoroutine(monsterKind));
    }

    protected YieldInstruction WaitForUnitResearching(MonsterKind monsterKind)
    {
        return this.StartCoroutine(this.WaitForUnitResearchingCoroutine(monsterKind));
    }

    private IEnumerator WaitForUnitResearchedCoroutine(MonsterKind monsterKind)
    {
        while (!The.Players.Local.IsMonsterResearched(monsterKind))
        {
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator WaitForUnitResearchingCoroutine(MonsterKind monsterKind)
    {
        while (!The.Players.Local.IsMonsterResearching(monsterKind))
        {
            yield return new WaitForFixedUpdate();
        }
    }

    protected YieldInstruction WaitForSpellResearch(SpellKind spellKind)
    {
        return this.StartCoroutine(this.WaitForSpellResearching(spellKind));
    }

    private IEnumerator WaitForSpellResearching(SpellKind spellKind)
    {
        while (!The.Players.Local.IsSpellResearched(spellKind))
        {
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Ends as soon as the local player starts researching a tier, or already has a tier at or
    /// above the number. It is checked at each fixed update.
    /// </summary>
    private IEnumerator WaitForTierResearching(int tierNumber)
    {
        while (!The.Players.Local.IsTierReserching() && The.Players.Local.GetCurrentTier() < tierNumber)
        {
            yield return new WaitForFixedUpdate();
        }
    }

    protected YieldInstruction WaitForTier(int i)
    {
        return this.StartCoroutine(this.WaitForTierCoroutine(i));
    }

    private IEnumerator WaitForTierCoroutine(int i)
    {
        while (The.Players.Local.GetCurrentTier() < i)
        {
            yield return new WaitForFixedUpdate();
        }
    }

    protected IEnumerator WaitForAnyBuildingAtSlotOrQueued(BuildingSpawn slot)
    {
        // Ends when the slot holds a building or its listener has anything queued.
        while (slot.building == null && !slot.listener.IsAnythingInQueue())
        {
            yield return null;
        }
    }

    protected IEnumerator WaitForBuildingDestructedAtSlot(BuildingSpawn slot)
    {
        while (slot.building != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The hero parameter hides the static hero property inside this method. An unknown spell ends
    /// it at once. After queuing the spell, it waits until the spell is casting or cooling down, or
    /// the hero dies. ToggleCast is then called in every one of those cases.
    /// </summary>
    public IEnumerator CastSpellByHero(Monster hero, SpellKind spellKind)
    {
        var spell = hero.SpellContainer.Get(spellKind);
        if (spell == null)
        {
            yield break;
        }

        hero.SpellContainer.Enqueue(spell);

        while (spell.spellState != SpellState.Casting && spell.spellState != SpellState.Cooldown && hero.IsAlive())
        {
            yield return null;
        }

        spell.ToggleCast();
    }

    public virtual void OnGuiStart()
    {
        
    }

    protected void StartWaves()
    {
        // Level waves start only when a waves config exists for the level name. The campaign
        // settings below are read for every level.
        var config = WavesSetup.GetConfig(Session.GetCurrentLevelName());

        if (config != null)
        {
            The.gameLogic.waves.StartWaves(config);
        }

        // Computer skirmish AI is added when the campaign setting for this level index is 1 or
        // more. Its tiers and wood/crystal ratio come from the same tables.
        var computerSkirmish =
            CampaignAiSetup.ComputerSkirmishAiEnabled[Session.CurrentCampaignConfig.Campaign]
                .GetIntValue(Session.GetCurrentLevelIndex()) >= 1;
        
        if (computerSkirmish)
        {
            The.gameLogic.AddComputerAI(
                The.Players.Computer,
                new SkirmishConfig
                {
                    InitialTier = CampaignAiSetup.ComputerSkirmishAiInitalTier[Session.CurrentCampaignConfig.Campaign].GetValue(Session.GetCurrentLevelIndex()),
                    MaxAllowedTier = CampaignAiSetup.ComputerSkirmishAiMaxTier[Session.CurrentCampaignConfig.Campaign].GetValue(Session.GetCurrentLevelIndex()),
                    WoodCrystalsRatio = Session.CurrentCampaignConfig.ComputerSkirmishWoodCrustalsRatio.GetValue(Session.GetCurrentLevelIndex())
                });
        }

        var heroCount = CampaignAiSetup.ComputerHeroEnabled[Session.CurrentCampaignConfig.Campaign].GetIntValue(Session.GetCurrentLevelIndex());
        // The hero count is only tested against zero. A positive value starts one respawn loop for
        // the computer.
        if (heroCount > 0)
        {
            var interval =
                CampaignAiSetup.ComputerHeroRespawnInterval[Session.CurrentCampaignConfig.Campaign]
                    .GetValue(Session.GetCurrentLevelIndex());
            var startTime = CampaignAiSetup.ComputerHeroRespawnStartTime[Session.CurrentCampaignConfig.Campaign]
                .GetValue(Session.GetCurrentLevelIndex());
            this.StartCoroutine(this.RespawnHero(The.Players.Computer, startTime, interval));
        }
    }

    /// <summary>
    /// Runs forever. Each cycle waits out cinematic mode, adds a hero, then waits while that hero
    /// is alive, or the player has no main building (unless ignoreMain is set), or spawning is
    /// disallowed. After that, the respawn interval counts down.
    /// </summary>
    protected IEnumerator RespawnHero(PlayerClass player, float startTime, float interval, bool ignoreMain = false)
    {
        if (startTime > 0)
        {
            yield return new WaitForSeconds(startTime);
        }

        while (true)
        {
            while (The.ui.CinematicMode)
            {
                yield return new WaitForSeconds(0.2f);
            }
            var tmpHero = player.AddHero();

            yield return new WaitForSeconds(0.2f);
            while (tmpHero != null && tmpHero.IsAlive() || !ignoreMain && player.Main == null || !The.gameLogic.IsSpawnAllowed(player))
            {
                yield return null;
            }
            var timer = new Timer(interval);
            while (!timer.IsEnded())
            {
                // For the local player, shows the localized respawn countdown. The flag is raised
                // when under 3 seconds remain; for example, an interval of 10 flags its last 3
                // seconds.
                if (player == The.Players.Local && !The.gameLogic.GameEnded)
                {
                    The.ui.SetGoalTemp(string.Format(Localization.Get("Respawn"), timer.Left()), timer.Left() < 3);
                }
                yield return null;
            }

            if (player == The.Players.Local)
            {
                The.ui.SetGoalTemp(string.Empty);
            }
        }
    }

    public virtual void OnStartLevel()
    {
        StartWaves();
    }

    /// <summary>
    /// Enables resurrection and resets the choice. It then loops: it waits until the hero dies or
    /// the main building falls. A fallen main building turns off resurrection. A dead hero brings
    /// up the resurrection screen after 2 seconds.
    /// </summary>
    protected IEnumerator DefaultLoseCondition()
    {
        The.gameLogic.AllowRessurect = true;
        Session.SetResurrectMode(DefeatMode.None);
        while (The.gameLogic.AllowRessurect)
        {
            while (Monster.IsAlive(hero) && Building.IsAlive(The.Players.Local.Main))
            {
                yield return null;
            }

            The.gameLogic.AllowRessurect = Building.IsAlive(The.Players.Local.Main);

            if (!Monster.IsAlive(hero))
            {
                yield return new WaitForSeconds(2);
                The.gameLogic.ResurrectWindowCalled = true;
                The.gameLogic.gui.ShowRessurectScreen();
                // Waits for the player's choice. It also stops if the main building is lost, which
                // turns resurrection off.
                while (Session.RessurectMode == DefeatMode.None && The.gameLogic.AllowRessurect)
                {
                    The.gameLogic.AllowRessurect = Building.IsAlive(The.Players.Local.Main);
                    yield return null;
                }

                switch (Session.RessurectMode)
                {
                    case DefeatMode.Resurrect:
                        {
                            // Respawns the hero, moves it 5 units along its player's default
                            // direction, then refocuses the camera. The mode and the window flag
                            // are reset so the loop can handle the next death.
                            this.SpawnHero(Player.Human);
                            var nearestPosition =
                                hero.graphTraveler.graph.GetShiftedPosition(
                                    hero.graphTraveler.graphPosition,
                                hero.graphTraveler.player.DefaultDirection,
                                5f);
                                hero.graphTraveler.SetGraphPosition(nearestPosition);
                            The.ui.CameraFollowHero(hero, 6, 8);
                            The.gameLogic.gui.ShowLevelUpParticles();
                            Session.SetResurrectMode(DefeatMode.None);
                            The.gameLogic.ResurrectWindowCalled = false;
                            break;
                        }

                    // Both the HeroDeath and Restart choices reset the mode and the time scale and
                    // end the coroutine without calling Lose.
                    case DefeatMode.HeroDeath:
                        Session.SetResurrectMode(DefeatMode.None);
                        SdUtils.ResetTimeScale();
                        yield break;

                    case DefeatMode.Restart:
                        Session.SetResurrectMode(DefeatMode.None);
                        SdUtils.ResetTimeScale();
                        yield break;

                    case DefeatMode.None:
                        if (!The.gameLogic.AllowRessurect)
                        {
                            yield break;
                        }
                        else
                        {
                            // Reaching None while resurrection is still allowed throws, because
                            // the wait above only exits on a choice or on losing the main
                            // building.
                            throw new Exception("case DefeatMode.None");
                        }
                }
            }
            else break;
        }
    }

    protected IEnumerator SetNight(float fadeDuration, UnityEngine.Color ambientColor)
    {
        // Each frame, passes the timer's progress to game logic, blending toward night over the
        // fade duration.
        var t = new Timer(fadeDuration);
        while (!t.IsEnded())
        {
            The.gameLogic.SetNight(t.GetCompletePercent(), ambientColor);
            yield return null;
        }
    }

    protected void SetNightImmediate(UnityEngine.Color ambientColor)
    {
        // A progress of 1 applies full night at once.
        The.gameLogic.SetNight(1, ambientColor);
    }

    protected void MoveAllMonstersToRight()
    {
        MoveAllMonstersTo(The.Players.Human.DefaultTarget, GraphDirection.Right);
    }

    protected void MoveAllMonstersToLeft()
    {
        MoveAllMonstersTo(The.Players.Human.DefaultSpawn, GraphDirection.Left);
    }

    /// <summary>
    /// Walks the graph from the origin node in one direction until no edge continues. Every node
    /// with any human access is opened to full access. The human graphs are rebuilt only if
    /// something changed. The default direction is then set, and every non-hero human unit starts
    /// moving that way.
    /// </summary>
    protected void MoveAllMonstersTo(Node origin, GraphDirection direction)
    {
        var player = The.Players.Human;
        var needToRebuildGraph = false;
        var node = origin;
        while (node != null)
        {
            if (node.HumanAccess != NodeAccess.None)
            {
                node.HumanAccess = NodeAccess.All;
                needToRebuildGraph = true;
            }

            var edge = node.GetAnyEdge(direction);
            if (edge == null)
            {
                break;
            }

            node = edge.GetOther(node);
        }

        if (needToRebuildGraph)
        {
            player.MobGraph.BuildGraph();
            player.HeroGraph.BuildGraph();
        }

        player.DefaultDirection = direction;
        foreach (var attackable in The.Cells.GetAllUnitsForPlayer(player))
        {
            if (attackable.monster != null && !attackable.IsHero())
            {
                attackable.graphTraveler.StartMove(direction, true);
            }
        }
    }

    /// <summary>
    /// Dead or null monsters are ignored.
    /// </summary>
    protected static void StartMove(Monster monster, GraphDirection direction)
    {
        if (Monster.IsAlive(monster))
        {
            monster.StartMove(direction);
        }
    }

    protected void Patrol(Monster monster, params Node[] nodes)
    {
        this.StartCoroutine(this.PatrolCoroutine(monster, nodes));
    }

    /// <summary>
    /// Visits the nodes in order, repeating forever. For each node it reissues the move every 1.5
    /// seconds until the monster is within 0.1 units, dies, or its AI stops being idle. Death ends
    /// the patrol. A non-idle AI clears the target and ends the patrol.
    /// </summary>
    private IEnumerator PatrolCoroutine(Monster monster, params Node[] nodes)
    {
        while (true)
        {
            foreach (var node in nodes)
            {
                // A null monster is logged and ends the patrol.
                if (monster == null)
                {
                    Debug.LogWarning("Monster is null in PatrolCoroutine");
                    yield break;
                }

                monster.SetTargetNode(node);
                while (true)
                {
                    monster.MoveToDefaultTarget();
                    var distance = Vector3.Distance(node.transform.position, monster.attackable.Position);
                    if (!Monster.IsAlive(monster) || distance < 0.1f || !monster.ai.IsIdle())
                    {
                        break;
                    }

                    yield return new WaitForSeconds(1.5f);
                }

                if (!Monster.IsAlive(monster))
                {
                    yield break;
                }

                if (!monster.ai.IsIdle())
                {
                    monster.ClearTargetNode();
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Once a second, waits for the hero's HP to fall to half or below, then for the healer's
    /// energy to reach 35%. It then casts DruidHeal on the hero, which the healer must have. If
    /// either one is dead, it instead waits for an Atara unit to appear for the human ally.
    /// </summary>
    protected IEnumerator HealHeroWithMonster(Monster healer)
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            if (Monster.IsAlive(hero))
            {
                yield return StartCoroutine(this.WaitForUnitHpLessPercent(hero.attackable, 0.5f));
            }

            if (Monster.IsAlive(healer))
            {
                yield return StartCoroutine(this.WaitForUnitEnergyMorePercent(healer.attackable, 0.35f));
            }

            if (Monster.IsAlive(healer) && Monster.IsAlive(hero))
            {
                var healSpell = healer.SpellContainer.Get(SpellKind.DruidHeal);
                healSpell.Cast(hero.attackable);
                healSpell.AllowAction();
            }
            else
            {
                yield return StartCoroutine(this.WaitForUnitAppears(The.Players.HumanAlly, MonsterKind.Atara));
            }
        }
    }
}
