/*
 * Tutorial steps written as Unity coroutines. Each step highlights part of the UI, sets a goal
 * text or opens a hero dialog, then polls game state each frame, on a fixed interval or until a
 * timer ends, and waits for the player to act. Each step turns its highlights off again before it
 * returns. The steps share the local player, the goal line in The.ui and the GameUIPanel
 * highlights, so they are meant to be chained with yield return StartCoroutine in a set order. A
 * few, such as Tutorial7_Reinforcements and HeroHP, loop forever and are meant to run alongside
 * other steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Abstract base for tutorial scenarios. A subclass starts these coroutines, and the hero and
/// dialog helpers they use come from NativeScenario.
/// </summary>
internal abstract class Tutorial : NativeScenario
{
    protected Tutorial() { }
    /// <summary>
    /// Polls every 0.1 s until at least count units of kind appear in monstersBuilt. ContainsKey is
    /// checked first so the indexer is never read for a kind with no entry yet.
    /// </summary>
    protected IEnumerator WaitForUnitsBuild(MonsterKind kind, int count)
    {
        while (!The.Players.Local.gameInfo.monstersBuilt.ContainsKey(kind) || The.Players.Local.gameInfo.monstersBuilt[kind] < count)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Uses the inherited hero field for the 6 s dialog. Ends as soon as the local player's control
    /// is no longer Human, or after 10 s, whichever comes first.
    /// </summary>
    protected IEnumerator Tutorial_Ai(string description)
    {
        The.gameLogic.gui.AnimateAiButton(true);
        Dialogs.MakeSimple(new DialogConfig(hero, description, 6f, null, null));
        var timer = new Timer(10f);
        while (The.Players.Local.Control == PlayerControl.Human && !timer.IsEnded())
        {
            yield return null;
        }
        The.gameLogic.gui.AnimateAiButton(false);
    }

    /// <summary>
    /// Waits for a building to be placed or queued on the slot, then for its object to exist,
    /// before touching upgradeProcess.
    /// </summary>
    protected IEnumerator Tutorial1_LumbermillConstruction(Monster hero, BuildingSpawn lumbermillPoint, string popupDescription)
    {
        The.ui.SetGoal("tut_step_01_goa_01");
        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(hero, popupDescription, 1000f, null, null));
        The.gameLogic.gui.AnimateSpawnButton(lumbermillPoint, BuildingRole.WoodGenerator, true, true);
        yield return StartCoroutine(WaitForAnyBuildingAtSlotOrQueued(lumbermillPoint));
        The.gameLogic.gui.AnimateSpawnButton(lumbermillPoint, BuildingRole.WoodGenerator, false, true);
        while (lumbermillPoint.building == null)
        {
            yield return null;
        }
        // Construction is sped up by 8, and the countdown below multiplies Left() by the same 8.
        // For example, Left() of 1.5 shows as 12.
        lumbermillPoint.building.upgradeProcess.Speedup(8);
        // The null check ends the loop if the building is removed mid-construction. The goal text
        // is refreshed every fixed update.
        while (lumbermillPoint.building != null && lumbermillPoint.building.IsConstructionOrUpgrading())
        {
            The.ui.SetGoalUntranslated(string.Format(Localization.Get("tut_step_01_dia_02"), lumbermillPoint.building.upgradeProcess.Left() * 8));
            yield return new WaitForFixedUpdate();
        }
        The.ui.ClearGoal();
        dialog.Close();
    }

    /// <summary>
    /// Counts the local player's RevoGirls on the board. The result is true only while that count
    /// is 0–3 and the build spell exists. When checkCanCast is set, the spell must also be castable
    /// now, so a fourth unit still qualifies and a fifth does not.
    /// </summary>
    public static bool ShouldBuildRevoGirl(bool checkCanCast)
    {
        Spell spell = The.Players.Local.UnitBuildContainer.GetUnitBuidSpell(MonsterKind.RevoGirl);
        int count = 0;
        foreach (Attackable a in The.Cells.GetAllUnitsForPlayer(The.Players.Local))
        {
            if (a.monster != null && a.monster.MonsterKind == MonsterKind.RevoGirl)
            {
                count++;
            }
        }
        return spell != null && (!checkCanCast || spell.CanCast(false)) && count <= 3;
    }

    /// <summary>
    /// Runs only when the unlocked tier for the scene is at least 2. Otherwise the coroutine ends
    /// at once and leaves the goal untouched.
    /// </summary>
    protected IEnumerator Tutorial2_UpgradeTier(Monster hero, string text, string returnThisGoal = "tut_step_07R_goa_02")
    {
        var spells = TiersSetup.Spells[Session.sessionPlayer.player.Race];
        var monsters = TiersSetup.Monsters[Session.sessionPlayer.player.Race];
        int tier = Session.sessionPlayer.player.GetCurrentUnlockedTierForScene(monsters, spells);
        if (tier >= 2)
        {
            BuildingLevelConfig nextLevelConfig = BuildingsSetup.GetBuildingLevelConfig(BuildingKind.HumanMain, 2);
            // Crystal is set, not added, to exactly the upgrade cost, so the player can always
            // afford the tier upgrade here.
            if (!Session.sessionPlayer.player.Fits(nextLevelConfig.UpgradeIngameCost, ResourceType.Crystal))
            {
                Session.sessionPlayer.player[ResourceType.Crystal] = nextLevelConfig.UpgradeIngameCost[ResourceType.Crystal];
            }
            SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(hero, text, 10000f));
            The.ui.SetGoal("tut_step_02_goa_01");
            The.gameLogic.gui.AnimateTierUI(true, false);
            Timer timeout = new Timer(8f);
            // Checks once a second and gives up after 8 s if the player neither starts research
            // nor reaches tier 2.
            while (!The.Players.Local.IsTierReserching() && The.Players.Local.GetCurrentTier() < 2 && !timeout.IsEnded())
            {
                yield return new WaitForSeconds(1f);
            }
            The.gameLogic.gui.AnimateTierUI(false, false);
            dialog.Close();
            // Shows the remaining upgrade time only while the main building's upgrade is
            // unfinished and the tier is still below 1. The caller's goal is restored afterwards.
            while (!The.Players.Local.Main.upgradeProcess.IsEnded() && The.Players.Local.GetCurrentTier() < 1)
            {
                The.ui.SetInstantGoal("tut_step_02_goa_02", The.Players.Local.Main.upgradeProcess.Left());
                yield return null;
            }
            The.ui.SetGoal(returnThisGoal);
        }
    }

    /// <summary>
    /// Skips the whole step if RevoGirls are already researched or being researched.
    /// </summary>
    protected IEnumerator Tutorial3_ResearchRevoGirls()
    {
        if (Session.sessionPlayer.player.IsMonsterResearched(MonsterKind.RevoGirl) || Session.sessionPlayer.player.IsMonsterResearching(MonsterKind.RevoGirl))
        {
            yield break;
        }
        The.ui.SetGoal("tut_step_03_goa_01");
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, true);
        yield return WaitForUnitResearching(MonsterKind.RevoGirl);
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
        Spell spell = The.Players.Local.UnitBuildContainer.GetUnitBuidSpell(MonsterKind.RevoGirl);
        // Forces a 3 s cooldown measured from now so the research appears as a filling bar. With a
        // cooldown percent of 0.25, the goal shows 75.
        spell.VisualCooldownSize = 3f;
        spell.DelayTillNextAttack = Time.time + spell.VisualCooldownSize;
        while (spell.GetCooldownPercent() > 0.0001f)
        {
            The.ui.SetGoalUntranslated(string.Format(Localization.Get("tut_step_03_goa_02"), 100f * (1f - spell.GetCooldownPercent())));
            // The listener is held in the Researched state every frame of the bar, then switched
            // to Idle together with the spell once the cooldown drops to about zero.
            spell.listener.SetState(SpellState.Researched);
            yield return null;
        }
        spell.spellState = SpellState.Idle;
        spell.listener.SetState(SpellState.Idle);
        The.ui.ClearGoal();
        yield return WaitForUnitResearched(MonsterKind.RevoGirl);
    }

    /// <summary>
    /// The first unit must be built before the second step starts, because each step waits on the
    /// cumulative built count.
    /// </summary>
    protected IEnumerator Tutorial4_BuildUnits(Monster hero)
    {
        yield return StartCoroutine(BuildFirstRevogirl(hero));
        yield return StartCoroutine(BuildSecondRevogirl());
    }

    /// <summary>
    /// A PlayerPrefs flag makes this run at most once across sessions. The flag is set whether the
    /// player went fullscreen or the timer ran out.
    /// </summary>
    protected IEnumerator Tutorial_FullScreen(int time)
    {
        if (PlayerPrefs.GetInt("FullScreenTutorialDone") > 0)
        {
            yield break;
        }
        The.gameLogic.gui.AnimateFullScreen(true);
        var timer = new Timer(time);
        while (!Utils.IsFullscreen() && !timer.IsEnded())
        {
            yield return null;
        }
        PlayerPrefs.SetInt("FullScreenTutorialDone", 1);
        The.gameLogic.gui.AnimateFullScreen(false);
    }

    protected IEnumerator BuildSecondRevogirl()
    {
        The.gameLogic.gui.AnimateResource(ResourceType.Wood, true, true);
        The.ui.SetGoal("tut_step_04_goa_02");
        Timer timer = new Timer(3f);
        // && binds tighter than ||, so this always waits at least the 3 s of the timer. After that
        // it keeps waiting only while the unit is unaffordable and fewer than two were built.
        while (!The.Players.Local.Fits(MonstersSetup.GetMonsterLevelConfig(MonsterKind.RevoGirl, 1).BuyCost, null) && The.Players.Local.gameInfo.monstersBuilt[MonsterKind.RevoGirl] < 2 || !timer.IsEnded())
        {
            yield return null;
        }
        The.gameLogic.gui.AnimateResource(ResourceType.Wood, false, true);
        The.ui.SetGoal("tut_step_04_goa_03");
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, false);
        // Waits until the cumulative built count reaches 2, which includes the first RevoGirl.
        yield return StartCoroutine(WaitForUnitsBuild(MonsterKind.RevoGirl, 2));
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
        // Started without yield, so the fullscreen hint runs on its own and this step returns
        // immediately.
        StartCoroutine(Tutorial_FullScreen(15));
    }

    protected IEnumerator BuildFirstRevogirl(Monster hero)
    {
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, true);
        The.ui.SetGoal("tut_step_04_goa_01");
        // Once one RevoGirl exists, the camera shows it for 2 s and then returns to the hero.
        yield return StartCoroutine(WaitForUnitsBuild(MonsterKind.RevoGirl, 1));
        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
        var firstgirl = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.RevoGirl);
        The.ui.ClearGoal();
        The.ui.CameraFollow(firstgirl.transform, 20.0f, 0.0f);
        yield return new WaitForSeconds(2f);
        The.ui.CameraFollowHero(hero, 1f, 2f);
    }

    protected IEnumerator Tutorial5_HeroMove(Monster hero, Node moveFrom)
    {
        The.ui.SetGoal("tut_step_05_goa_01");
        // The dialog text depends on whether a keyboard is present. The very long duration keeps
        // it open until it is closed explicitly below.
        SimpleDialog walkDialog = GlobalSetup.KeyboardPresent ? Dialogs.MakeSimple(new DialogConfig(hero, "tut_step_05_dia_02", 100000f)) : Dialogs.MakeSimple(new DialogConfig(hero, "tut_step_05_dia_03", 100000f));
        // The dialog stays up for 2 s after the move so it does not vanish at the moment of
        // success.
        yield return StartCoroutine(WaitForHeroMovedFrom(moveFrom, 7));
        yield return new WaitForSeconds(2);
        walkDialog.Close();
    }

    /// <summary>
    /// The goal and dialog are chosen by input type, and for keyboard players also by whether sayer
    /// is the hero. The step waits until SteamShot has been cast at least once.
    /// </summary>
    protected IEnumerator Tutorial7_HeroShoot(Monster hero, Monster sayer)
    {
        GameUIPanel.AnimateSpellUI(SpellKind.SteamShot, true, false);
        if (!GlobalSetup.KeyboardPresent)
        {
            The.ui.SetGoal("tut_step_07S_goa_01");
            ShowDialog(new DialogConfig(hero, "tut_step_07S_dia_02", 10f), false);
        }
        else
        {
            The.ui.SetGoal("tut_step_07S_goa_03");
            if (hero == sayer)
            {
                ShowDialog(new DialogConfig(hero, "tut_step_07S_dia_04", 10f), false);
            }
            else
            {
                ShowDialog(new DialogConfig(sayer, "tut_step_07S_dia_05", 5f), false);
            }
        }
        // A null hero keeps the loop waiting instead of reading its spell container.
        while (hero == null || hero.SpellContainer.Get(SpellKind.SteamShot).CastCount < 1)
        {
            yield return null;
        }
        GameUIPanel.AnimateSpellUI(SpellKind.SteamShot, false, false);
    }

    /// <summary>
    /// Ends at once if the hero has no JetPack. Otherwise it polls every 0.1 s until HP drops to
    /// 95% or below.
    /// </summary>
    protected IEnumerator Tutorial_LearnJetPack(Monster hero)
    {
        Spell spell = hero.SpellContainer.Get(SpellKind.JetPack);
        if (spell == null) yield break;
        while (true)
        {
            if (hero.attackable.HpPercent > 0.95f)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                // The prompt is shown only if JetPack was never cast. In both cases the coroutine
                // then ends, so the hint fires at most once.
                if (spell.CastCount == 0)
                {
                    GameUIPanel.AnimateSpellUI(SpellKind.JetPack, true, false);
                    SimpleDialog walkDialog = Dialogs.MakeSimple(new DialogConfig(hero, "tut_use_jetpack", 6f));
                    int oldCastCount = spell.CastCount;
                    // Either queuing the spell or an actual cast counts as using it.
                    while (hero.SpellContainer.GetQueueSize(spell) == 0 && spell.CastCount == oldCastCount)
                    {
                        yield return null;
                    }
                    walkDialog.Close();
                    GameUIPanel.AnimateSpellUI(SpellKind.JetPack, false, false);
                }
                yield break;
            }
        }
    }

    /// <summary>
    /// Never ends on its own. Each pass either prompts a RevoGirl build or waits, once a second,
    /// until building becomes possible again.
    /// </summary>
    protected IEnumerator Tutorial7_Reinforcements(bool showHints = true)
    {
        while (true)
        {
            if (ShouldBuildRevoGirl(true))
            {
                Spell build = The.Players.Local.UnitBuildContainer.GetUnitBuidSpell(MonsterKind.RevoGirl);
                The.ui.SetGoal("tut_step_07R_goa_01");
                if (showHints)
                {
                    GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, false);
                }
                // The step completes when the build spell's cast count changes, checked every 0.25
                // s.
                int oldCastCount = build.CastCount;
                while (oldCastCount == build.CastCount)
                {
                    yield return new WaitForSeconds(0.25f);
                }
                if (showHints)
                {
                    GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
                }
                bool inQueue = GameUIPanel.IsUnitInQueue(MonsterKind.RevoGirl);
                // If another unit is still allowed even when it can't be cast yet, and none is
                // queued, the player is taught to queue one.
                if (ShouldBuildRevoGirl(false) && !inQueue)
                {
                    The.ui.SetGoal(GlobalSetup.KeyboardPresent ? "tut_use_queue" : "tut_use_queue_touch");
                    if (showHints)
                    {
                        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, false);
                    }
                    while (!GameUIPanel.IsUnitInQueue(MonsterKind.RevoGirl))
                    {
                        yield return new WaitForSeconds(0.25f);
                    }
                    if (showHints)
                    {
                        GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
                    }
                }
            }
            else
            {
                The.ui.SetGoal("tut_step_07R_goa_02");
                while (!ShouldBuildRevoGirl(true))
                {
                    yield return new WaitForSeconds(1f);
                }
            }
            // Guarantees at least one frame passes per iteration.
            yield return null;
        }
    }

    protected IEnumerator Tutorial8_UpgradeLumbermill(BuildingSpawn lumbermillPoint, Monster hero)
    {
        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(hero, "tut_step_08_dia_01", 1000f));
        The.ui.SetGoal("tut_step_08_goa_02");
        The.gameLogic.gui.AnimateUpgradeIcon(lumbermillPoint, true, true);
        // Waits while the slot still holds an idle Lumbermill below level 2. It stops when an
        // upgrade starts, the building is removed or replaced, or it reaches level 2.
        while (lumbermillPoint.building != null && lumbermillPoint.building.buildingKind == BuildingKind.Lumbermill && !lumbermillPoint.building.IsConstructionOrUpgrading() && lumbermillPoint.building.level < 2)
        {
            yield return new WaitForFixedUpdate();
        }
        The.gameLogic.gui.AnimateUpgradeIcon(lumbermillPoint, false, true);
        // The countdown is shown only if the slot still holds a Lumbermill. Otherwise the goal is
        // simply cleared.
        if (lumbermillPoint.building != null && lumbermillPoint.building.buildingKind == BuildingKind.Lumbermill)
        {
            while (lumbermillPoint.building != null && !lumbermillPoint.building.upgradeProcess.IsEnded() && lumbermillPoint.building.level < 2)
            {
                The.ui.SetGoalUntranslated(string.Format(Localization.Get("tut_step_08_goa_03"), lumbermillPoint.building.upgradeProcess.Left()));
                yield return null;
            }
        }
        The.ui.ClearGoal();
        dialog.Close();
    }

    /// <summary>
    /// Runs twice. Each time it waits for hero HP under 25% and then waits for the dialog.
    /// </summary>
    protected IEnumerator HealingCoroutine(Monster hero)
    {
        for (int i = 0; i < 2; i++)
        {
            yield return StartCoroutine(WaitForUnitHpLessPercent(hero.attackable, 0.25f));
            GameUIPanel.AnimateSpellUI(SpellKind.Healing, true, false);
            yield return ShowDialog(new DialogConfig(hero, "heal_hero_01", 2f), false);
            // Tops gold up to exactly 100. For example, 40 gold gains 60.
            if (!The.Players.Local.FitsGold(100))
            {
                The.Players.Local.Increase(ResourceType.Gold, 100 - The.Players.Local[ResourceType.Gold]);
            }
            Spell healing = hero.SpellContainer.Get(SpellKind.Healing);
            // Keeps the highlight on until healing leaves idle or HP recovers to 30%.
            while (healing.IsIdle() && hero.attackable.HpPercent < 0.3f)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameUIPanel.AnimateSpellUI(SpellKind.Healing, false, false);
        }
    }

    /// <summary>
    /// Endless watcher for hero HP below 50%. When block is set, the game is paused while the
    /// player is asked to heal. When allowOnlyOnce is set, it ends after the first full prompt.
    /// Skipped passes in cinematic mode do not count toward that.
    /// </summary>
    protected IEnumerator HeroHP(bool block = true, bool allowOnlyOnce = false)
    {
        // The healing spell is looked up once from the hero as it is when the coroutine starts.
        Spell healing = NativeScenario.hero.SpellContainer.Get(SpellKind.Healing);
        while (true)
        {
            while (!Monster.IsAlive(NativeScenario.hero))
            {
                yield return new WaitForSeconds(1f);
            }
            yield return StartCoroutine(WaitForUnitHpLessPercent(NativeScenario.hero.attackable, 0.5f));
            ShowDialog(new DialogConfig(NativeScenario.hero, "heal_hero_02", 2f), true);
            // In cinematic mode no prompt is shown. The hero gets 1000 HP and the loop starts
            // over.
            if (The.ui.CinematicMode)
            {
                NativeScenario.hero.attackable.AddHP(1000);
                Debug.Log("avoided HERO HP1");
                continue;
            }
            // Waits until predicted HP is 30% or less, HP is 95% or less and healing is idle. It
            // also stops if the hero dies.
            while (Monster.IsAlive(NativeScenario.hero) && (NativeScenario.hero.attackable.GetPredictedHPPercent() > 0.3f || NativeScenario.hero.attackable.HpPercent > 0.95f || !healing.IsIdle()))
            {
                yield return null;
            }
            if (Monster.IsAlive(NativeScenario.hero) && The.ui.CinematicMode)
            {
                NativeScenario.hero.attackable.AddHP(1000);
                Debug.Log("avoided HERO HP2");
                continue;
            }
            if (Monster.IsAlive(NativeScenario.hero))
            {
                GameUIPanel.AnimateSpellUI(SpellKind.Healing, true, block);
                // Adds only the shortfall. With a cost of 150 and 90 gold, 60 is added.
                if (!The.Players.Local.Fits(healing.CastCost, ResourceType.Gold))
                {
                    int goldLeft = healing.CastCost[ResourceType.Gold] - The.Players.Local[ResourceType.Gold];
                    if (goldLeft > 0)
                    {
                        The.Players.Local.Increase(ResourceType.Gold, goldLeft);
                    }
                }
                The.gameLogic.gui.NotifyResourcesGathered();
                yield return null;
                // Waits for a manual pause to end so the tutorial's own pause is not pushed on top
                // of it.
                while (The.gameLogic.IsPausedManual())
                {
                    yield return null;
                }
                if (block)
                {
                    The.gameLogic.PushPause(false, false);
                }
                ShowDialog(new DialogConfig(NativeScenario.hero, "heal_hero_01", 2f), true);
                int oldCastCount = healing.CastCount;
                float currentRealTime = Time.realtimeSinceStartup;
                // Uses real time so the 15 s limit still runs while the game is paused. The wait
                // ends when healing is queued or cast, HP reaches 90%, or 15 s pass, and it keeps
                // waiting while the hero is dead.
                while (!Monster.IsAlive(NativeScenario.hero) || (NativeScenario.hero.SpellContainer.GetQueueSize(healing) == 0 && healing.CastCount == oldCastCount && NativeScenario.hero.attackable.HpPercent < 0.9f && currentRealTime + 15f > Time.realtimeSinceStartup))
                {
                    yield return null;
                }
                if (Monster.IsAlive(NativeScenario.hero))
                {
                    // 1000 HP is added whether or not the player healed. The pause pushed above is
                    // popped only on this path.
                    NativeScenario.hero.attackable.AddHP(1000);
                    if (block)
                    {
                        The.gameLogic.PopPause();
                    }
                    GameUIPanel.AnimateSpellUI(SpellKind.Healing, false, false);
                    ShowDialog(new DialogConfig(NativeScenario.hero, "heal_hero_03", 3f), true);
                }
                if (allowOnlyOnce)
                {
                    yield break;
                }
            }
        }
    }
}
