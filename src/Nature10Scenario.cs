/*
 * Runs a mission whose intro, lose and win flow match the other Nature scenarios, adding two
 * patrolling copters and a marching column. StartScenario spawns the first copter and sets it
 * patrolling between MeetingPoint and MeetingPoint1. Creep2Start sends a second copter on the same
 * route 5 s later. Creep3 spawns a Hammer leader with five followers, plus a separate SawMachine
 * at SpawnPoint2.
 */
using System.Collections;
using UnityEngine;

internal class Nature10Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint, SpawnPoint1, SpawnPoint2;
    public Node MeetingPoint, MeetingPoint1, MeetingPoint2;
    public AudioClip helloSound;

    /// <summary>
    /// These are set in StartScenario and Creep2Start, and both patrol the same two nodes.
    /// </summary>
    private Monster patrolingCopter1; // who is patroling
    private Monster patrolingCopter2; // who is patroling

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(Creep2Start());
        StartCoroutine(Creep3());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
        // This copter is spawned after all the coroutines have been started, with no spawn node
        // passed.
        patrolingCopter1 = (Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true));
        Patrol(patrolingCopter1, MeetingPoint, MeetingPoint1);
    }

    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_10_in_1_atara", 5,
                    audio: "start"),
                new DialogConfig(hero, "nature_mis_10_in_2_atara", 4.5f,
                    audio: "start")));

        yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    private IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3);
        Lose();
    }

    private IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();

        PreWin();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_10_ou_1_atara", 4, audio: "end")));

        yield return new WaitForSeconds(2);

        Win();
    }

    private IEnumerator Creep2Start()
    {
        // The second copter joins the same route 5 s after the first.
        yield return new WaitForSeconds(5);
        patrolingCopter2 = (Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true));
        Patrol(patrolingCopter2, MeetingPoint, MeetingPoint1);
    }

    private IEnumerator Creep3()
    {
        // a leads the column; b through f start at SpawnPoint1 and are attached to a's
        // graphTraveler below.
        var a = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
        var b = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, false);
        var c = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var d = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var e = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var f = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint2, true);

        // Follow distances of 1, 2, 3, 4 and 2.5 place f between c and d in the line behind a.
        b.Follow(a.graphTraveler, 1);
        c.Follow(a.graphTraveler, 2);
        d.Follow(a.graphTraveler, 3);
        e.Follow(a.graphTraveler, 4);
        f.Follow(a.graphTraveler, 2.5f);

        yield break;
    }
}
