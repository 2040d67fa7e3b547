/*
 * Runs a mission in which the hero travels with an allied Atara unit that heals him while computer
 * units attack. StartScenario spawns the hero and starts three parallel coroutines: the main
 * script, the lose watcher and the win watcher. The main script spawns Atara, then starts helper
 * loops. One keeps her protected when hurt, one makes her vanish and respawn when badly hurt, and
 * one plays a dialog when an enemy hero is met. The win flag, set by the win sequence, stops the
 * respawn loop from bringing Atara back.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

internal class Level21scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node Main;
    public Node lastSpot;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node MonsterSpawn4;
    public AudioClip Lightning;

    /// <summary>
    /// Set only by WinCondition once the mission is won; AtaraGone reads it to stop respawning
    /// Atara.
    /// </summary>
    public Boolean win = false;

    /// <summary>
    /// Current Atara instance; AtaraGone replaces it with a fresh spawn, so the other coroutines
    /// always act on whichever Atara is live at that moment.
    /// </summary>
    Monster Atara1;
    /// <summary>
    /// Kept so AtaraGone can stop healing before destroying Atara and start it again for the
    /// respawned one.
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

        // Atara is spawned neutral with 2500 cinematic max HP, auto-heal 50 and speed 3.5. She is
        // then handed to the human ally player with her AI off, so she only follows the hero at
        // distance 3.
        Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2);
        Atara1.attackable.SetMaxHpCinematic(2500);
        Atara1.attackable.AutoHealSpeed = 50;
        Atara1.graphTraveler.SetSpeed(3.5f);
        Atara1.SetPlayer(The.Players.HumanAlly);
        Atara1.ai.Disable();
        Atara1.Follow(hero.graphTraveler, 3f);

        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(Atara1, "hum_mis_21_in_02_atara", 2f, null, "start"),
            new DialogConfig(hero, "hum_mis_21_in_01_vince", 2f, null, "start")));

        yield return new WaitForSeconds(1f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("hum_mis_21_ig_01_goa");

        StartCoroutine(Creep1());
        healCoroutine = StartCoroutine(HealHeroWithMonster(Atara1));

        StartCoroutine(AtaraHP());
        StartCoroutine(AtaraGone());
        StartCoroutine(Garoff());

        // Waits until the hero has lost more than 5% of his HP before playing the follow-up dialog
        // and switching the goal.
        yield return StartCoroutine(WaitForUnitHpLessPercent(hero.attackable, 0.95f));

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(Atara1, "hum_mis_21_ig_01_atara", 3.5f),
            new DialogConfig(hero, "hum_mis_21_ig_02_vince", 3.5f)));

        yield return new WaitForSeconds(1f);

        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    /// <summary>
    /// Every 2 seconds, if Atara is alive, waits for her HP to fall below half and her energy to
    /// rise above half. She then casts Healing on herself and becomes invulnerable, which is
    /// cleared once her HP is back above half. With 2500 max HP, for example, the cast triggers
    /// below 1250 and protection lasts until she is over 1250 again.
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
    /// When Atara drops under 25% HP, she turns invulnerable, plays lightning with its sound, is
    /// hidden, healing stops and she is destroyed. Fifteen seconds later, unless the mission is
    /// won, an identical Atara appears hidden at the hero spawn. She is revealed with lightning and
    /// follows the hero after 2 seconds.
    /// </summary>
    IEnumerator AtaraGone()
    {
        while (!win) {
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

                // The new Atara only rejoins the ally player and resumes healing once
                // WaitForHeroAppearsWith for Atara with 6 completes.
                yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Atara, 6f));

                Atara1.SetPlayer(The.Players.HumanAlly);
                healCoroutine = StartCoroutine(HealHeroWithMonster(Atara1));
            }
            else {
                // If the win flag was set during the 15 second wait, the loop test fails on the
                // next pass and the coroutine ends.
                yield return null;
            }
        }
    }

    IEnumerator Garoff() {
        // Looks up a computer-owned SteamHeroEnemy only after the wait ends, and shows its two
        // lines only if one is found.
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.SteamHeroEnemy, 10f));
        Monster Garoff = The.gameLogic.FindAnyMonster(Player.Computer, MonsterKind.SteamHeroEnemy);
        if (Garoff != null)
        {
            yield return StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(Garoff, "hum_mis_21_ig_03_garoff", 3.5f),
                new DialogConfig(Garoff, "hum_mis_21_ig_04_garoff", 2.5f)));
        }
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3);
        Lose();
    }

    /// <summary>
    /// After the default win condition, sets the win flag, sends every monster left and collects
    /// resources. It then drives the hero right one frame at a time until he is dead or within 5
    /// units of Main. A neutral hero spawned at lastSpot voices the closing lines, gets a level 1
    /// JetPack spell and casts it, then heads back to lastSpot before Win.
    /// </summary>
    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();

        win = true;

        MoveAllMonstersToLeft();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();

        yield return new WaitForSeconds(1.5f);

        // move hero until arrive or it dies
        while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) > 5)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        Monster Garoff = SpawnHero(Player.Neutral, lastSpot);
        Garoff.attackable.SetEnergy(1000);

        Garoff.SetTargetNode(Main);

        The.ui.CameraFollow(Garoff.transform, 8);
        The.ui.LockCamera();

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_21_ou_01_vince", 2f, null, "end"),
            new DialogConfig(Garoff, "hum_mis_21_ou_02_garoff", 2f, null, "end"),
            new DialogConfig(hero, "hum_mis_21_ou_03_vince", 2.5f, null, "end")));

        ShowDialog(new DialogConfig(Garoff, "hum_mis_21_ou_04_garoff", 2f, null, "end"));

        // Add jetpack
        Garoff.SpellContainer.AddSpell(SpellsSetup.GetSpellLevelConfig(SpellKind.JetPack, MonsterKind.SteamHeroEnemy, 1),
           PrefabLibrary.GetSpellPrefabConfig(SpellKind.JetPack, true));

        Spell spell = Garoff.SpellContainer.Get(SpellKind.JetPack);
        spell.Cast(Garoff.attackable, true, false);
        spell.AllowAction(null);

        yield return new WaitForSeconds(1.5f);

        Garoff.SetTargetNode(lastSpot);

        yield return new WaitForSeconds(1.5f);
        Win();
    }

    IEnumerator Creep1()
    {
        // Waits for the hero to reach MeetingPoint with 3, then spawns three computer
        // SteamoCopters at spawn points 2, 3 and 4.
        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 3));
        Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn2, true);
        Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn3, true);
        Spawn(MonsterKind.SteamoCopter, Player.Computer, MonsterSpawn4, true);
    }
}
