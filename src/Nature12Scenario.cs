/*
 * Runs a mission with the standard intro, lose and win flow and three creep groups that each act
 * on their own. A copter patrols between MeetingPoint and MeetingPoint1, and its AI is enabled
 * once the hero reaches it at range 2. A small steam tank with its AI off shuttles between
 * MeetingPoint2 and MeetingPoint3, and a Hammer with five followers shuttles between MeetingPoint4
 * and MeetingPoint5. Each shuttle is a four-step loop of coroutines that start each other by name,
 * pausing 3 s at each end. The tank's AI turns on at hero range 6 or when its health drops below
 * the 0.99 threshold.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

internal class Nature12Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint, SpawnPoint1, SpawnPoint2;
    public Node MeetingPoint, MeetingPoint1, MeetingPoint2, MeetingPoint3, MeetingPoint4, MeetingPoint5;
    public AudioClip helloSound;
    /// <summary>
    /// These are shared between each unit's creep coroutine and its step chain.
    /// </summary>
    private Monster Cr1;
    private Monster Cr2;
    private Monster SL;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(Creep3());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_12_in_1_atara", 4.5f,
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
                new DialogConfig(hero, "nature_mis_12_ou_1_atara", 4.5f,
                    audio: "end")));

        yield return new WaitForSeconds(2);

        Win();
    }

    private IEnumerator Creep1()
    {
        Cr1 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true);
        Patrol(Cr1, MeetingPoint, MeetingPoint1);

        // Patrol is called before this wait, and the AI is enabled only after it.
        yield return StartCoroutine(WaitForHeroAppearsAt(Cr1, 2f));

        Cr1.ai.Enable();
    }

    private IEnumerator Creep2()
    {
        Cr2 = Spawn(MonsterKind.SteamTankSmall, Player.ComputerAlly, null, false);
        Cr2.ai.Disable();
        // The first target is set here, before Patrole2Step1 starts waiting for arrival at that
        // same node.
        Cr2.SetTargetNode(MeetingPoint2);
        // StartCoroutine with a string finds the method by name at runtime, so renaming any step
        // method without updating these strings breaks the loop; StopCoroutine with a string
        // affects only coroutines that were started by name.
        StartCoroutine("Patrole2Step1");
        // Cr2HP and the range-6 wait below run side by side, and either one may be the first to
        // enable the AI.
        StartCoroutine(Cr2HP());
        yield return StartCoroutine(WaitForHeroAppearsAt(Cr2, 6));

        Cr2.ai.Enable();
    }

    private IEnumerator Cr2HP()
    {
        yield return StartCoroutine(WaitForUnitHpLessPercent(Cr2.attackable, 0.99f));
        Cr2.ai.Enable();
    }

    /// <summary>
    /// One loop goes like this: Step1 waits until Cr2 is within 3 of MeetingPoint2 and pauses 3 s,
    /// Step2 targets MeetingPoint3, Step3 waits and pauses there, and Step4 targets MeetingPoint2
    /// and restarts Step1. Liveness is checked only when a step begins.
    /// </summary>
    private IEnumerator Patrole2Step1()
    {
        if (Cr2.IsAlive())
        {
            yield return StartCoroutine(WaitForUnitAppearsAt(Cr2, MeetingPoint2, 3));
            yield return new WaitForSeconds(3);
            StartCoroutine("Patrole2Step2");
        }
        else
        {
            // For a dead unit no next step is started, so the loop ends; the StopCoroutine call
            // names this same step.
            StopCoroutine("Patrole2Step1");
        }
    }

    private IEnumerator Patrole2Step2()
    {
        if (Cr2.IsAlive())
        {
            Cr2.SetTargetNode(MeetingPoint3);
            StartCoroutine("Patrole2Step3");
        }
        else
        {
            StopCoroutine("Patrole2Step2");
        }
        yield break;
    }

    private IEnumerator Patrole2Step3()
    {
        if (Cr2.IsAlive())
        {
            yield return StartCoroutine(WaitForUnitAppearsAt(Cr2, MeetingPoint3, 3));
            yield return new WaitForSeconds(3);
            StartCoroutine("Patrole2Step4");
        }
        else
        {
            StopCoroutine("Patrole2Step3");
        }
    }

    private IEnumerator Patrole2Step4()
    {
        if (Cr2.IsAlive())
        {
            Cr2.SetTargetNode(MeetingPoint2);
            StartCoroutine("Patrole2Step1");
        }
        else
        {
            StopCoroutine("Patrole2Step4");
        }
        yield break;
    }

    private IEnumerator Creep3()
    {
        // SL leads; SM1 to SM5 follow it at 1, 2, 3, 4 and 2.5, which places SM5 between SM2 and
        // SM3.
        SL = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
        var SM1 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, false);
        var SM2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var SM3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var SM4 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        var SM5 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
        Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint2, true);

        SM1.Follow(SL.graphTraveler, 1f);
        SM2.Follow(SL.graphTraveler, 2f);
        SM3.Follow(SL.graphTraveler, 3f);
        SM4.Follow(SL.graphTraveler, 4f);
        SM5.Follow(SL.graphTraveler, 2.5f);

        // The target is set before PatroleSLStep1 waits for arrival at it.
        SL.SetTargetNode(MeetingPoint4);
        StartCoroutine("PatroleSLStep1");

        yield break;
    }

    /// <summary>
    /// This is the same four-step shuttle as the Patrole2 steps, running between MeetingPoint4 and
    /// MeetingPoint5 and driving only SL, while the followers track it through Follow.
    /// </summary>
    private IEnumerator PatroleSLStep1()
    {
        if (SL.IsAlive())
        {
            yield return StartCoroutine(WaitForUnitAppearsAt(SL, MeetingPoint4, 3));
            yield return new WaitForSeconds(3);
            StartCoroutine("PatroleSLStep2");
        }
        else
        {
            StopCoroutine("PatroleSLStep1");
        }
    }

    private IEnumerator PatroleSLStep2()
    {
        if (SL.IsAlive())
        {
            SL.SetTargetNode(MeetingPoint5);
            StartCoroutine("PatroleSLStep3");
        }
        else
        {
            StopCoroutine("PatroleSLStep2");
        }
        yield break;
    }

    private IEnumerator PatroleSLStep3()
    {
        if (SL.IsAlive())
        {
            yield return StartCoroutine(WaitForUnitAppearsAt(SL, MeetingPoint5, 3));
            yield return new WaitForSeconds(3);
            StartCoroutine("PatroleSLStep4");
        }
        else
        {
            StopCoroutine("PatroleSLStep3");
        }
    }

    private IEnumerator PatroleSLStep4()
    {
        if (SL.IsAlive())
        {
            SL.SetTargetNode(MeetingPoint4);
            StartCoroutine("PatroleSLStep1");
        }
        else
        {
            StopCoroutine("PatroleSLStep4");
        }
        yield break;
    }
}
