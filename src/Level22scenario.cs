/*
 * Runs a mission in which the hero escorts toward Main with an allied Atara that heals him,
 * against stationary computer cannons and RevoGirls. StartScenario spawns the hero and starts the
 * main, lose and win coroutines in parallel. The main script configures Atara and starts the creep
 * spawner, the healer and two Atara loops: one protects her when hurt, the other makes her vanish
 * below 25% HP and return 15 seconds later. The win flag set by WinCondition stops that return.
 * The win sequence also spawns a new Atara if none is alive, so the closing dialog always has her.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

internal class Level22scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node Main;
    public Node AtaraSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn1_1;
    public Node MonsterSpawn1_2;
    public Node MonsterSpawn1_3;
    public Node MonsterSpawn2_1;
    public Node MonsterSpawn2_2;
    public Node MonsterSpawn2_3;
    public Node Spawn1;
    public Node Spawn2;
    public Node Spawn3;
    public Node Spawn4;
    public Node Spawn5;
    public AudioClip Lightning;

    /// <summary>
    /// Written only by WinCondition; AtaraGone checks it before respawning Atara and as its loop
    /// test.
    /// </summary>
    public Boolean win = false;

    /// <summary>
    /// Replaced by AtaraGone and by WinCondition when they respawn Atara, so the loops always act
    /// on the latest instance.
    /// </summary>
    Monster Atara1;
    /// <summary>
    /// Stored so AtaraGone can stop healing before destroying Atara and restart it for the next
    /// one.
    /// </summary>
    Coroutine healCoroutine;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);

        // Atara gets 2500 cinematic max HP, auto-heal 50 and speed 3.5. She joins the human ally
        // player with AI off, so she only follows the hero at distance 3.
        Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2);
        Atara1.attackable.SetMaxHpCinematic(2500);
        Atara1.attackable.AutoHealSpeed = 50;
        Atara1.graphTraveler.SetSpeed(3.5f);
        Atara1.SetPlayer(The.Players.HumanAlly);
        Atara1.ai.Disable();
        Atara1.Follow(hero.graphTraveler, 3f);

        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_22_in_01_vince", 3f, null, "start"),
            new DialogConfig(Atara1, "hum_mis_22_in_02_atara", 3f, null, "start")));

        yield return new WaitForSeconds(1f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");

        // The spawner, healer and Atara loops start only after the intro dialog and cinematic mode
        // end.
        StartCoroutine(Creep1());
        healCoroutine = StartCoroutine(HealHeroWithMonster(Atara1));

        StartCoroutine(AtaraHP());
        StartCoroutine(AtaraGone());
    }

    /// <summary>
    /// Every 2 seconds, if Atara is alive, waits for her HP below half and energy above half. She
    /// then self-casts Healing and turns invulnerable until her HP climbs back above half. With
    /// 2500 max HP, for example, the threshold is 1250.
    /// </summary>
    IEnumerator AtaraHP()
    {
        while (true)
        {
            yield return new WaitForSeconds(2f);
            if (Atara1.IsAlive())
            {
                yield return StartCoroutine(WaitForUnitHpLessPercent(Atara1.attackable, 0.5f));
                yield return StartCoroutine(WaitForUnitEnergyMorePercent(Atara1.attackable, 0.5f));
                Spell spellHealSelf = Atara1.SpellContainer.Get(SpellKind.Healing);
                spellHealSelf.Cast(Atara1.attackable, true, false);
                spellHealSelf.AllowAction(null);
                Atara1.attackable.SetInvul();
            }
            yield return StartCoroutine(WaitForUnitHpMorePercent(Atara1.attackable, 0.5f));
            Atara1.attackable.ClearInvul();
        }
    }

    /// <summary>
    /// Below 25% HP, Atara turns invulnerable, flashes lightning with sound, is hidden after 0.1
    /// seconds and destroyed 0.5 seconds later with healing stopped. After 15 seconds, unless the
    /// mission is won, a hidden copy spawns at HeroSpawn. It is revealed by lightning and follows
    /// the hero after 2 seconds.
    /// </summary>
    IEnumerator AtaraGone()
    {
        while (!win)
        {
            yield return StartCoroutine(WaitForUnitHpLessPercent(Atara1.attackable, 0.25f));
            Atara1.attackable.SetInvul();
            Atara1.animator.Shooting(SpellKind.GlobalLightning, true, Atara1.attackable);
            Atara1.animator.Shooting(SpellKind.GlobalLightning, false, null);
            PlayAudio(Lightning);

            yield return new WaitForSeconds(0.1f);
            Atara1.attackable.HideForced();

            yield return new WaitForSeconds(0.5f);
            if (healCoroutine != null)
                StopCoroutine(healCoroutine);
            Atara1.Destroy();

            yield return new WaitForSeconds(15f);
            if (!win)
            {
                Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, HeroSpawn);
                Atara1.attackable.SetMaxHpCinematic(2500);
                Atara1.attackable.AutoHealSpeed = 50;
                Atara1.graphTraveler.SetSpeed(3.5f);
                Atara1.ai.Disable();

                Atara1.attackable.SetInvul();
                Atara1.attackable.HideForced();
                Atara1.ai.Disable();
                Atara1.StopMove();
                Atara1.StartLookAtTarget(hero.attackable);

                Atara1.animator.Shooting(SpellKind.GlobalLightning, true, Atara1.attackable);
                Atara1.animator.Shooting(SpellKind.GlobalLightning, false, null);

                PlayAudio(Lightning);

                yield return new WaitForSeconds(0.1f);
                Atara1.attackable.ClearVisibility();
                yield return new WaitForSeconds(2f);

                Atara1.Follow(hero.graphTraveler, 3f);
                Atara1.attackable.ClearInvul();

                // Ally ownership and healing come back only after WaitForHeroAppearsWith for Atara
                // with 6 completes.
                yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Atara, 6f));

                Atara1.SetPlayer(The.Players.HumanAlly);
                healCoroutine = StartCoroutine(HealHeroWithMonster(Atara1));
            }
            else
            {
                // When the win came during the 15 second wait, the loop test fails next and the
                // coroutine ends.
                yield return null;
            }
        }
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3);
        Lose();
    }

    /// <summary>
    /// After the default win condition, spawns a slow human SawMachineCrystal at Main with speed
    /// 0.5. It then sets the win flag, sends monsters left, collects resources, walks the hero
    /// right until he is within 5 units of Main, plays the closing dialog and calls Win.
    /// </summary>
    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();

        Monster CRY = Spawn(MonsterKind.SawMachineCrystal, Player.Human, Main, true);
        CRY.graphTraveler.SetSpeed(0.5f);

        win = true;

        MoveAllMonstersToLeft();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();

        yield return new WaitForSeconds(1.5f);

        // move hero until arrive
        while ((hero != null && Vector3.Distance(hero.transform.position, Main.transform.position) > 5))
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        // Atara may have been destroyed by AtaraGone. A replacement then appears at AtaraSpawn
        // with the same stats, revealed by lightning, because the following dialog needs a live
        // Atara to speak. Its wait is 0.5 seconds instead of 2.
        if (!Atara1.IsAlive())
        {
            Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, AtaraSpawn);
            Atara1.attackable.SetMaxHpCinematic(2500);
            Atara1.attackable.AutoHealSpeed = 50;
            Atara1.graphTraveler.SetSpeed(3.5f);
            Atara1.ai.Disable();

            Atara1.attackable.SetInvul();
            Atara1.attackable.HideForced();
            Atara1.ai.Disable();
            Atara1.StopMove();
            Atara1.StartLookAtTarget(hero.attackable);

            Atara1.animator.Shooting(SpellKind.GlobalLightning, true, Atara1.attackable);
            Atara1.animator.Shooting(SpellKind.GlobalLightning, false, null);

            PlayAudio(Lightning);

            yield return new WaitForSeconds(0.1f);
            Atara1.attackable.ClearVisibility();
            yield return new WaitForSeconds(0.5f);

            Atara1.Follow(hero.graphTraveler, 3f);
        }

        // Atara1 here is either the surviving instance or the one just spawned above.
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_22_ou_01_vince", 2f, null, "start"),
            new DialogConfig(Atara1, "hum_mis_22_ou_02_atara", 2.5f, null, "start"),
            new DialogConfig(hero, "hum_mis_22_ou_03_vince", 3.5f, null, "start")));

        yield return new WaitForSeconds(2f);

        Win();
    }

    /// <summary>
    /// Spawns five CannonSmall and five RevoGirl units for the computer. Each gets simple AI with
    /// movement disabled and then enabled AI, so they stay at their spawn nodes. The method
    /// finishes immediately through yield break.
    /// </summary>
    IEnumerator Creep1()
    {
        Monster cannonSmall1_1 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn1_1, true);
        cannonSmall1_1.SetSimpleAi();
        cannonSmall1_1.ai.AllowMove = false;
        cannonSmall1_1.ai.Enable();

        Monster cannonSmall1_2 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn1_2, true);
        cannonSmall1_2.SetSimpleAi();
        cannonSmall1_2.ai.AllowMove = false;
        cannonSmall1_2.ai.Enable();

        Monster cannonSmall2_1 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_1, true);
        cannonSmall2_1.SetSimpleAi();
        cannonSmall2_1.ai.AllowMove = false;
        cannonSmall2_1.ai.Enable();

        Monster cannonSmall2_2 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_2, true);
        cannonSmall2_2.SetSimpleAi();
        cannonSmall2_2.ai.AllowMove = false;
        cannonSmall2_2.ai.Enable();

        Monster cannonSmall2_3 = Spawn(MonsterKind.CannonSmall, Player.Computer, MonsterSpawn2_3, true);
        cannonSmall2_3.SetSimpleAi();
        cannonSmall2_3.ai.AllowMove = false;
        cannonSmall2_3.ai.Enable();

        Monster revoGirl1 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn1, true);
        revoGirl1.SetSimpleAi();
        revoGirl1.ai.AllowMove = false;
        revoGirl1.ai.Enable();

        Monster revoGirl2 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn2, true);
        revoGirl2.SetSimpleAi();
        revoGirl2.ai.AllowMove = false;
        revoGirl2.ai.Enable();

        Monster revoGirl3 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn3, true);
        revoGirl3.SetSimpleAi();
        revoGirl3.ai.AllowMove = false;
        revoGirl3.ai.Enable();

        Monster revoGirl4 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn4, true);
        revoGirl4.SetSimpleAi();
        revoGirl4.ai.AllowMove = false;
        revoGirl4.ai.Enable();

        Monster revoGirl5 = Spawn(MonsterKind.RevoGirl, Player.Computer, Spawn5, true);
        revoGirl5.SetSimpleAi();
        revoGirl5.ai.AllowMove = false;
        revoGirl5.ai.Enable();
        yield break;
    }

}
