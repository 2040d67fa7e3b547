/*
 * Drives a base-defence mission. On start it spawns the hero, unlocks two buildable monster kinds
 * and launches several coroutines that run side by side. MainScenario plays a camera cinematic and
 * then starts Timer, which counts 30 seconds down in the goal text before the hero's lines and the
 * win and lose checks. Two tunnel loops switch the hero between a normal state and an
 * invulnerable, AI-off state as he passes marker nodes. Losing comes from the main building
 * falling or from DefaultLoseCondition, and winning waits for the computer to have no units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class Level05oldScenario : Tutorial
{
    public Node HeroSpawn;
    public Node TunnelPoint;
    public Node TunnelPoint1;
    public Node TunnelPoint2;
    public Node TunnelPoint3;
    public Node UnitCamera;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public AudioClip helloSound;
    public Texture2D PlayIccon;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(LoseCondition2());

        StartCoroutine(TunnelScenario());
        StartCoroutine(TunnelScenario2());

        StartCoroutine(Tutorial_LearnJetPack(NativeScenario.hero));

        if (!Healing.wereUsed)
        {
            StartCoroutine(HeroHP(false, true));
        }
        else
        {
            StartCoroutine(HeroHP(false, true));
        }

        The.Players.Local.Vision.DisableFog();

        // Each kind is unlocked for the scene and given a BuildUnitOnSlot spell at the local
        // player's current level for that kind, with MonsterDelegate handed over as the Monster
        // callback.
        The.Players.Local.UnlockMonsterForScene(MonsterKind.RevoGirl, 1);
        The.Players.Local.AddMonsterBuildSpell(MonsterKind.RevoGirl, (int)The.Players.Local.MonsterLevel[MonsterKind.RevoGirl], SpellKind.BuildUnitOnSlot, false, MonsterDelegate);
        The.Players.Local.UnlockMonsterForScene(MonsterKind.Hammer, 1);
        The.Players.Local.AddMonsterBuildSpell(MonsterKind.Hammer, (int)The.Players.Local.MonsterLevel[MonsterKind.Hammer], SpellKind.BuildUnitOnSlot, false, MonsterDelegate);
    }

    /// <summary>
    /// Gives the monster simple AI with AllowMove set to false before the AI is enabled, so it
    /// stays where it was put.
    /// </summary>
    private void MonsterDelegate(Monster monster)
    {
        monster.SetSimpleAi();
        monster.ai.AllowMove = false;
        monster.ai.Enable();
    }

    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode();

        The.ui.SetGoal("Reinforce your base and place your combat units");

        // A hidden, invulnerable Computer scorpion with AI off serves only as a camera and vision
        // anchor. It is stopped so the camera target holds still, and it is destroyed 250 seconds
        // after the cinematic ends.
        var unitCamera = Spawn(MonsterKind.Scorpion, Player.Computer, UnitCamera, true);
        unitCamera.ai.Disable();
        unitCamera.StopMove();
        unitCamera.attackable.SetInvul();
        unitCamera.attackable.HideForced();

        Building humanMain = The.gameLogic.FindAnyBuilding(Player.Human, BuildingRole.Main);
        // The camera shows the human main building for 1 second, then the anchor unit for 13
        // seconds, each time locked, and then returns to the hero.
        The.ui.CameraFollow(humanMain.transform, 30f);
        The.ui.LockCamera();
        yield return new WaitForSeconds(1f);
        The.ui.UnlockCamera();


        The.ui.CameraFollow(unitCamera.transform, 7f);
        The.ui.LockCamera();
        yield return new WaitForSeconds(13f);
        The.ui.UnlockCamera();

        The.ui.CameraFollowHero(NativeScenario.hero, 1f, 2f);
        The.Players.Human.Vision.UpdateVision(unitCamera.transform, 10f);

        The.ui.SetCinematicMode(false);
        StartCoroutine(Timer());

        // This wait only delays removing the anchor, because Timer is already running on its own.
        yield return new WaitForSeconds(250f);

        unitCamera.Destroy();    
    }

    private IEnumerator Timer()
    {
        // A 30-second countdown. The goal text is rewritten about once per second with
        // timer.Left() filling the {0:0} placeholder, until IsEnded reports true.
        Timer timer = new Timer(30f);
        while (!timer.IsEnded())
        {
            The.ui.SetInstantGoal("[FF0000]{0:0} seconds[-] till enemy arrival\nReinforce your base and place your combat units", timer.Left());
            yield return new WaitForSeconds(1f);
        }

        The.ui.SetGoal("Guard your base from incoming enemy forces");
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "Incoming attack! Men, take your positions!", duration: 2f));
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "We need to defend this camp no matter what!", duration: 2f));
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "Battle horns..? Are you serious??", duration: 2f));
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "Lets see if our strategy will hold them!", duration: 2f));
        // WinCondition starts only here, after the countdown and the four lines, so its wait for
        // the computer to have no units begins once the attack is announced.
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    private IEnumerator TunnelScenario()
    {
        // Runs for the whole scene. Reaching TunnelPoint gives the hero back his damage category,
        // spells and AI, and reaching TunnelPoint1 makes him invulnerable with spells and AI off,
        // until the next visit to TunnelPoint.
        while (true)
        {
            
            yield return StartCoroutine(WaitForHeroAppearsAt(TunnelPoint, 1f));
            NativeScenario.hero.attackable.RestoreCategory();
            NativeScenario.hero.SpellContainer.AllowNextSpell = true;
            NativeScenario.hero.ai.Enable();


            yield return StartCoroutine(WaitForHeroAppearsAt(TunnelPoint1, 1f));
            NativeScenario.hero.attackable.SetInvul();
            NativeScenario.hero.SpellContainer.AllowNextSpell = false;
            NativeScenario.hero.ai.Disable();
        }
    }

    private IEnumerator TunnelScenario2()
    {
        // The same toggle for a second pair of points: TunnelPoint2 shields the hero and
        // TunnelPoint3 restores him. Both loops run at once and write the same hero state, so the
        // point reached last decides it.
        while (true)
        {

            yield return StartCoroutine(WaitForHeroAppearsAt(TunnelPoint3, 1f));
            NativeScenario.hero.attackable.RestoreCategory();
            NativeScenario.hero.SpellContainer.AllowNextSpell = true;
            NativeScenario.hero.ai.Enable();


            yield return StartCoroutine(WaitForHeroAppearsAt(TunnelPoint2, 1f));
            NativeScenario.hero.attackable.SetInvul();
            NativeScenario.hero.SpellContainer.AllowNextSpell = false;
            NativeScenario.hero.ai.Disable();
        }
    }

    private IEnumerator LoseCondition()
    {
        // Waits for the human main building to be destroyed, then plays a retreat line in
        // cinematic mode before Lose.
        yield return WaitForBuildingDestruction(Player.Human, BuildingRole.Main);

        The.ui.SetCinematicMode();
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "Our base is lost! Everyone retreat!", duration: 2.5f));
        Lose();
    }

    private IEnumerator LoseCondition2()
    {

        // Covers whatever DefaultLoseCondition checks, with a three-second cinematic pause before
        // Lose.
        yield return StartCoroutine(DefaultLoseCondition());

        The.ui.SetCinematicMode();
        yield return new WaitForSeconds(3f);
        Lose();
    }

    private IEnumerator WinCondition()
    {
        // Waits until the computer has no units, then collects all resources and clears the goal.
        // After a closing line it leaves the hero invulnerable.
        yield return StartCoroutine(WaitForNoUnits(Player.Computer));

        The.ui.SetCinematicMode();

        GameLogic.CollectAllResources();
        The.ui.ClearGoal();

        yield return new WaitForSeconds(1f);
        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "I think that was the last wave.", duration: 1.5f));

        yield return new WaitForSeconds(1f);
        NativeScenario.hero.attackable.SetInvul();

    }







}
