/*
 * Runs a guided tutorial level in which a guide elf walks the player through building, upgrading,
 * researching and training, then starts enemy waves. StartScenario spawns the hero and launches
 * four parallel coroutines: healing, the main script, and the win and lose watchers. The field
 * Mother is shared by every step and is reassigned when ShowGoal spawns a second guide after the
 * first is destroyed, so later dialogs and WinCondition talk through whichever elf is current.
 * MainScenario ends by handing control to TutorialStart, either directly or through TutorialIdle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

class Demo01Scenario : Tutorial
{

    //nodes
    public Node HeroSpawn;

    public BuildingSpawn LumbermillPoint;

    public Node Step01, Step02, Step03, Step04;
    public AudioClip Lightning;

    protected override void StartScenario()
    {

        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(HealingCoroutine(NativeScenario.hero));

        StartCoroutine(MainScenario());

        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    /// <summary>
    /// Guide elf used as the speaker in dialogs; it holds the first spawned elf until TutorialStart
    /// destroys it, and from ShowGoal on it holds the second one.
    /// </summary>
    Monster Mother;
    IEnumerator MainScenario()
    {

        The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(2);

        // forest nature elf
        Mother = Spawn(MonsterKind.Elf, Player.Computer, Step01, true);
        Mother.attackable.SetInvul();
        Mother.healthBar.visible = false;
        Mother.ai.Disable();
        Mother.StopMove();
        Mother.StartLookAtTarget(NativeScenario.hero.attackable);
        Mother.attackable.HideForced();
        // Calling Shooting with true and then false at once plays the lightning cast once, without
        // leaving the animation running.
        Mother.animator.Shooting(SpellKind.GlobalLightning, true, Mother.attackable);
        Mother.animator.Shooting(SpellKind.GlobalLightning, false, null);
        PlayAudio(Lightning);
        yield return new WaitForSeconds(0.1f);
        Mother.attackable.ClearVisibility();
        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(Mother, "Greetings human! I will be your guide for now.", 3));
        // Not yielded, so the guide starts walking to Step02 while this line is still on screen.
        ShowDialog(new DialogConfig(Mother, "Come, follow me!", 2));
        yield return new WaitForSeconds(1);
        The.ui.SetCinematicMode(false);
        Mother.SetTargetNode(Step02);
        yield return new WaitForSeconds(1);
        Mother.StartLookAtTarget(NativeScenario.hero.attackable);
        // This wait ends either when the hero comes within 6 of the guide or when it times out, so
        // the distance check below decides which branch runs.
        yield return StartCoroutine(WaitForHeroAppearsAtWithTimeout(Mother, 6, 2));
        if (IsHeroInDistance(Mother, 6))
        {
            yield return StartCoroutine("TutorialStart");
        }
        else
        {
            // The idle branch shows walking help and then starts TutorialStart itself, so
            // TutorialStart runs on both paths.
            yield return StartCoroutine("TutorialIdle");
        }

    }

    IEnumerator TutorialStart()
    {

        yield return StartCoroutine(WaitForHeroAppearsAt(Mother, 6));
        // The hero is frozen for the whole guided build sequence and is only allowed to move again
        // after the guide vanishes and waves start.
        The.ui.AllowHeroMove = false;
        yield return ShowDialog(new DialogConfig(Mother, "Holt!", 1.5f));

        yield return StartCoroutine(Tutorial1_LumbermillConstruction(Mother, LumbermillPoint, "Your filthy [FF8800]lumber mill[-] is destroying our forest, but you need it to gain [FF8800]wood[-] for your army."));
        yield return StartCoroutine(Tutorial8_UpgradeLumbermill(LumbermillPoint, Mother));

        // The tier upgrade lesson runs only while tier 1 is not yet researched, so a player who
        // already has it skips straight to unit research.
        if (Session.sessionPlayer.player.IsTierResearched(1) == false && Session.sessionPlayer.player.IsTierResearched(1) == false)
        {
            Mother.SetTargetNode(HeroSpawn);
            The.ui.CameraFollow(Mother.transform, 30, 0);
            The.ui.LockCamera();
            NativeScenario.hero.StartLookAtTarget(Mother.attackable);
            yield return ShowDialog(new DialogConfig(Mother, "Good! Now take a look here.", 2));
            Mother.StartLookAtTarget(NativeScenario.hero.attackable);

            GameUIPanel.RemoveButtonEnque();
            yield return StartCoroutine(Tutorial2_UpgradeTier(Mother, "You need to Upgrade main building to research units", "tut_step_07R_goa_02"));

        }

        // Manual research is taught only when units are not researched automatically.
        if (!GlobalSetup.AllowAutoResearchUnits)
            yield return StartCoroutine(Tutorial3_ResearchRevoGirls());

        yield return StartCoroutine(Tutorial4_BuildUnits(NativeScenario.hero));

        The.ui.UnlockCamera();
        The.ui.ClearGoal();

        // The guide leaves with the same lightning effect she arrived with. She is hidden first
        // and then destroyed, and ShowGoal spawns a replacement that later steps use.
        Mother.animator.Shooting(SpellKind.GlobalLightning, true, Mother.attackable);
        PlayAudio(Lightning);
        yield return new WaitForSeconds(0.1f);
        Mother.attackable.HideForced();
        yield return new WaitForSeconds(0.5f);

        Mother.Destroy();
        StartWaves();

        The.ui.AllowHeroMove = true;


        // The goal camera tour is awaited, but ReachMother below is not, so it waits in the
        // background for the hero to reach the new guide at Step03.
        yield return StartCoroutine(ShowGoal());
        StartCoroutine(ReachMother());

        yield return StartCoroutine(Tutorial7_HeroShoot(NativeScenario.hero, Mother));
        // Started without waiting for it, along with the jetpack hint, so reinforcements and the
        // hint run alongside the wait below for an enemy wood building to fall.
        StartCoroutine(Tutorial7_Reinforcements(true));

        StartCoroutine(DemoResearchJetPack());

        yield return WaitForBuildingDestruction(Player.Computer, BuildingRole.WoodGenerator);
        yield return ShowDialog(new DialogConfig(Mother, "You've just destroyed an enemy resource gathering building.", 3.5f));
        yield return ShowDialog(new DialogConfig(Mother, "It will slow the enemy down, but be prepared for a counter attack!", 4.5f));
    }

    /// <summary>
    /// Spell hint fired 30 s after this point. It runs only if the hero still has no JetPack spell.
    /// Wood is topped up by 100 only when the stock is under 100, so the player can afford it; a
    /// stock of 40 gets the bonus and a stock of 150 does not.
    /// </summary>
    IEnumerator DemoResearchJetPack()
    {
        yield return new WaitForSeconds(30);
        if (NativeScenario.hero.SpellContainer.Get(SpellKind.JetPack) == null)
        {

            GameUIPanel.AnimateSpellUI(SpellKind.JetPack, true, false);

            if (The.Players.Local[ResourceType.Wood] < 100)
                The.Players.Local.Increase(ResourceType.Wood, 100);

            yield return ShowDialog(new DialogConfig(NativeScenario.hero, "I can make a Jetpack ready for flying and burning enemies below", 3.5f));
            GameUIPanel.AnimateSpellUI(SpellKind.JetPack, false, false);

        }
    }

    /// <summary>
    /// Shows the enemy main building with a locked camera and gives the human vision around it with
    /// radius 10. It then respawns the guide at Step03 with the same hidden-then-lightning entrance
    /// and sets the goal. The camera goes back to following the hero at the end.
    /// </summary>
    IEnumerator ShowGoal()
    {
        Building natureMain = The.gameLogic.FindAnyBuilding(Player.Computer, BuildingRole.Main);
        The.ui.CameraFollow(natureMain.transform, 30, 0);
        The.ui.LockCamera();

        The.Players.Human.Vision.UpdateVision(natureMain.transform, 10);

        yield return new WaitForSeconds(2.5f);

        Mother = Spawn(MonsterKind.Elf, Player.Computer, Step03, true);
        Mother.attackable.SetInvul();
        Mother.healthBar.visible = false;
        Mother.ai.Disable();
        Mother.StopMove();
        Mother.StartLookAtTarget(NativeScenario.hero.attackable);
        Mother.attackable.HideForced();
        Mother.animator.Shooting(SpellKind.GlobalLightning, true, Mother.attackable);
        PlayAudio(Lightning);
        yield return new WaitForSeconds(0.1f);
        Mother.attackable.ClearVisibility();
        yield return new WaitForSeconds(0.1f);
        Mother.StartLookAtTarget(NativeScenario.hero.attackable);
        yield return new WaitForSeconds(0.5f);
        // The dialog is not awaited; the 2 s and 3 s waits below pace the goal text and the camera
        // release against it.
        ShowDialog(new DialogConfig(Mother, "This is your goal, you need to [FF8800]destroy[-] enemy Main building.", 5));
        yield return new WaitForSeconds(2);
        The.ui.SetGoal("tut_step_07R_goa_02");
        yield return new WaitForSeconds(3);
        The.ui.UnlockCamera();
        The.ui.CameraFollowHero(NativeScenario.hero);
        yield return new WaitForSeconds(2);

    }

    /// <summary>
    /// Both lines fire without waiting, one after another, once the hero is within 5 of an elf.
    /// </summary>
    IEnumerator ReachMother()
    {
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Elf, 5));
        ShowDialog(new DialogConfig(Mother, "Good! You got here at last.", 3));
        ShowDialog(new DialogConfig(Mother, "Keep pushing!", 2));
    }

    IEnumerator TutorialIdle()
    {

        yield return new WaitForSeconds(2);
        The.ui.SetGoal("Follow Atara");

        // The help text depends on the input available. Its 100000 s duration keeps it open until
        // it is closed by hand once the hero reaches the lumber mill slot.
        var walkDialog = GlobalSetup.KeyboardPresent ?
            Dialogs.MakeSimple(new DialogConfig(Mother, "You can walk by pressing arrow keys or by clicking on the respective side of the screen.", 100000f)) :
            Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "You can walk by tapping the screen.", 100000f));

        yield return StartCoroutine(WaitForHeroAppearsAt(LumbermillPoint.slot.Node, 2));
        walkDialog.Close();

        StartCoroutine("TutorialStart");
    }

    /// <summary>
    /// After the default win check passes, the current guide walks to Step04 and speaks. Resources
    /// are collected, the remaining monsters are sent right, and the session player gets fixed
    /// unlocks and building upgrades before Win is called.
    /// </summary>
    IEnumerator WinCondition()
    {

        yield return DefaultWinCondition();


        The.ui.SetCinematicMode(true);

        Mother.SetTargetNode(Step04);
        yield return new WaitForSeconds(2);

        Mother.StartLookAtTarget(NativeScenario.hero.attackable);
        yield return ShowDialog(new DialogConfig(Mother, "You learn fast, human! The next time we will meet we will be enemies.", 3));
        yield return ShowDialog(new DialogConfig(Mother, "Make sure you are prepared!", 2));



        GameLogic.CollectAllResources();

        The.ui.SetGoal("Good game!");
        MoveAllMonstersToRight();

        Session.sessionPlayer.UnlockMonsterRaw(MonsterKind.RevoGirl, 10);
        Session.sessionPlayer.UnlockMonsterRaw(MonsterKind.Hammer, 10);
        Session.sessionPlayer.UnlockMonsterRaw(MonsterKind.SawMachine, 10);
        Session.sessionPlayer.UnlockMonsterRaw(MonsterKind.SteamoCopter, 10);
        Session.sessionPlayer.UnlockSpellRaw(SpellKind.SteamShot, 3);
        Session.sessionPlayer.UnlockSpellRaw(SpellKind.JetPack, 3);
        Session.sessionPlayer.UnlockSpellRaw(SpellKind.Grenade, 3);
        Session.sessionPlayer.UnlockSpellRaw(SpellKind.SmokeGrenade, 3);

        Session.sessionPlayer.UpgradeBuildingRaw(BuildingKind.Lumbermill, 5);
        Session.sessionPlayer.UpgradeBuildingRaw(BuildingKind.CrystalMine, 1);

        Win();
    }

    IEnumerator LoseCondition()
    {
        yield return base.StartCoroutine(DefaultLoseCondition());

        Lose();
    }

    public override void OnStartLevel()
    {

    }
}
