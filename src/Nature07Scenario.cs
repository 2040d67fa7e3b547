/*
 * Runs the seventh nature mission, whose setup is done entirely at start. Creep1 places eight
 * ComputerAlly RevoGirls on simple AI with movement turned off, each turned toward the hero.
 * Creep2 places four ComputerAlly Hammers, two on each of the last two spawn points. Both setup
 * coroutines end with yield break and never wait, so all twelve units exist by the time
 * StartScenario returns. MainScenario, LoseCondition and WinCondition handle the intro, the defeat
 * and the two-line victory dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Nature07Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public Node SpawnPoint5;
    public Node SpawnPoint6;
    public Node SpawnPoint7;
    public Node SpawnPoint8;
    public Node SpawnPoint9;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;

    public AudioClip helloSound;

    protected override void StartScenario()
    {
        // Must run before Creep1 starts, because Creep1 reads hero.attackable straight away.
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "nature_mis_7_in_1_atara", 4.5f, null, "start", false)
        ));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false, false, null);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();

        PreWin();
        The.ui.SetCinematicMode(true, false, null);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "nature_mis_7_ou_1_atara", 3.5f, null, "end", false),
            new DialogConfig(hero, "nature_mis_7_ou_2_atara", 2.5f, null, "end", false)
        ));
        yield return new WaitForSeconds(2f);
        Win();
    }

    IEnumerator Creep1()
    {
        // The units are held in locals only, so nothing later in the scenario refers to them
        // individually. Each one gets the same four steps: SetSimpleAi, AllowMove set to false,
        // ai.Enable, and turning toward the hero. AllowMove is set before Enable, so the AI is
        // switched on with movement already off.
        var Cr1 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint);
        Cr1.SetSimpleAi();
        Cr1.ai.AllowMove = false;
        Cr1.ai.Enable();
        Cr1.StartLookAtTarget(hero.attackable);
        var Cr2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1);
        Cr2.SetSimpleAi();
        Cr2.ai.AllowMove = false;
        Cr2.ai.Enable();
        Cr2.StartLookAtTarget(hero.attackable);
        var Cr3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
        Cr3.SetSimpleAi();
        Cr3.ai.AllowMove = false;
        Cr3.ai.Enable();
        Cr3.StartLookAtTarget(hero.attackable);
        var Cr4 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3);
        Cr4.SetSimpleAi();
        Cr4.ai.AllowMove = false;
        Cr4.ai.Enable();
        Cr4.StartLookAtTarget(hero.attackable);
        var Cr5 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4);
        Cr5.SetSimpleAi();
        Cr5.ai.AllowMove = false;
        Cr5.ai.Enable();
        Cr5.StartLookAtTarget(hero.attackable);
        var Cr6 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5);
        Cr6.SetSimpleAi();
        Cr6.ai.AllowMove = false;
        Cr6.ai.Enable();
        Cr6.StartLookAtTarget(hero.attackable);
        var Cr7 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6);
        Cr7.SetSimpleAi();
        Cr7.ai.AllowMove = false;
        Cr7.ai.Enable();
        Cr7.StartLookAtTarget(hero.attackable);
        var Cr8 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint7);
        Cr8.SetSimpleAi();
        Cr8.ai.AllowMove = false;
        Cr8.ai.Enable();
        Cr8.StartLookAtTarget(hero.attackable);
        yield break;
    }

    IEnumerator Creep2()
    {
        // Each spawn point is used twice, giving two Hammers at SpawnPoint8 and two at
        // SpawnPoint9. None of them gets the AI changes made in Creep1.
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint8);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint8);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint9);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint9);
        // There is nothing to wait for, so the coroutine finishes within the StartCoroutine call.
        yield break;
    }
}
