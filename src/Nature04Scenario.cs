/*
 * Runs the fourth nature mission as a set of coroutines that StartScenario launches side by side
 * after spawning the hero. Creep1 spawns a Hammer on the ComputerAlly side and eight Neutral
 * RevoGirls turned toward it, then starts Distance. Creep1 and Distance race to move every
 * surviving RevoGirl to ComputerAlly: Creep1 once the Hammer drops below 99% health, Distance on
 * its own trigger. MainScenario plays the intro and then a chain of lines that goes on only while
 * the Hammer is still unhurt. LoseCondition and WinCondition each wait for their default check and
 * then end the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Nature04Scenario : NativeScenario
{
    /// <summary>
    /// Scene-assigned nodes; SpawnPoint through SpawnPoint8 map one to one onto Cr1 through Cr9, in
    /// order.
    /// </summary>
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
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;

    public AudioClip helloSound;

    /// <summary>
    /// Filled synchronously by Creep1 before its first yield, so MainScenario and Distance can read
    /// them later.
    /// </summary>
    Monster Cr1;
    Monster Cr2;
    Monster Cr3;
    Monster Cr4;
    Monster Cr5;
    Monster Cr6;
    Monster Cr7;
    Monster Cr8;
    Monster Cr9;

    protected override void StartScenario()
    {
        // Must come before the coroutines, because their dialogs use hero.
        SpawnHero(Player.Human, HeroSpawn);
        // MainScenario starts before Creep1 but yields 1.5 s before it first reads Cr5, so Creep1
        // has already filled the fields by then.
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "nature_mis_4_in_1_atara", 3.5f, null, "start", false),
            new DialogConfig(hero, "nature_mis_4_in_3_atara", 2.5f, null, "start", false))
        );

        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false, false, null);

        The.ui.SetGoal("tut_step_07R_goa_02");

        // The Hammer lines below play only if the hero reaches MeetingPoint within the 10 limit.
        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 10));

        // HpPercent above 0.99 means Cr5 has taken almost no damage. Creep1 waits on the same
        // threshold, so each later line plays only while the RevoGirls are still Neutral. The
        // value is checked again after every wait because the Hammer can be hit while a line is
        // showing.
        if (Cr5.attackable.HpPercent > 0.99f)
        {
            yield return ShowDialog(new DialogConfig(Cr5, "nature_mis_4_ig_1_hammer", 4.5f));

            if (Cr5.attackable.HpPercent > 0.99f)
            {
                // The result is not yielded, so this coroutine goes straight on to Cr4's line.
                ShowDialog(new DialogConfig(Cr6, "nature_mis_4_ig_2_girl", 1.5f));

                yield return ShowDialog(new DialogConfig(Cr4, "nature_mis_4_ig_3_girl", 1.5f));
                yield return new WaitForSeconds(0.5f);

                if (Cr5.attackable.HpPercent > 0.99f)
                {
                    ShowDialog(new DialogConfig(Cr1, "nature_mis_4_ig_2_girl", 1.5f));

                    yield return new WaitForSeconds(0.5f);

                    if (Cr5.attackable.HpPercent > 0.99f)
                    {
                        yield return ShowDialog(new DialogConfig(Cr9, "nature_mis_4_ig_4_girl", 3f));
                    }
                }
            }
        }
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
        // The enumerator is yielded directly rather than wrapped in StartCoroutine, as
        // LoseCondition does.
        yield return DefaultWinCondition();

        // PreWin, the cinematic mode, collecting resources and moving monsters right all happen in
        // the same frame, before any wait.
        PreWin();
        The.ui.SetCinematicMode(true, false, null);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "nature_mis_4_ou_1_atara", 3.5f, null, "end", false)
        ));
        yield return new WaitForSeconds(0.5f);
        Win();
    }

    IEnumerator Creep1()
    {
        // The eight RevoGirls spawn Neutral and Cr5 spawns ComputerAlly; each is turned to
        // ComputerAlly further down in this method.
        Cr1 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint);
        Cr2 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint1);
        Cr3 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint2);
        Cr4 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint3);
        Cr5 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4);
        Cr6 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint5);
        Cr7 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint6);
        Cr8 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint7);
        Cr9 = Spawn(MonsterKind.RevoGirl, Player.Neutral, SpawnPoint8);

        Cr1.StartLookAtTarget(Cr5.attackable);
        Cr2.StartLookAtTarget(Cr5.attackable);
        Cr3.StartLookAtTarget(Cr5.attackable);
        Cr4.StartLookAtTarget(Cr5.attackable);
        // Cr5 is the only one not facing itself; it looks at Cr3 instead.
        Cr5.StartLookAtTarget(Cr3.attackable);
        Cr6.StartLookAtTarget(Cr5.attackable);
        Cr7.StartLookAtTarget(Cr5.attackable);
        Cr8.StartLookAtTarget(Cr5.attackable);
        Cr9.StartLookAtTarget(Cr5.attackable);

        // Distance is started only after all nine fields are set, because it reads them.
        StartCoroutine(Distance());
        // The wait ends the moment Cr5's health falls below 99%.
        yield return StartCoroutine(WaitForUnitHpLessPercent(Cr5.attackable, 0.99f));

        // Each RevoGirl still alive is moved to ComputerAlly in the fixed order Cr1, Cr2, Cr3,
        // Cr4, Cr6, Cr7, Cr8, Cr9. Because of the pauses, the whole switch takes up to 5 s.
        // Distance may already have switched some of them; SetPlayer is then simply called a
        // second time.
        if (Cr1.IsAlive())
        {
            Cr1.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr2.IsAlive())
        {
            Cr2.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr3.IsAlive())
        {
            Cr3.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr4.IsAlive())
        {
            Cr4.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr6.IsAlive())
        {
            Cr6.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr7.IsAlive())
        {
            Cr7.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr8.IsAlive())
        {
            Cr8.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr9.IsAlive())
        {
            Cr9.SetPlayer(The.Players.ComputerAlly);
        }
    }

    IEnumerator Distance()
    {
        // This wait is keyed to the Hammer kind with a limit of 5; when it completes, the same
        // staged switch as in Creep1 runs.
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Hammer, 5));

        // If Creep1 is switching at the same time, the two loops interleave and a survivor can be
        // set twice.
        if (Cr1.IsAlive())
        {
            Cr1.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr2.IsAlive())
        {
            Cr2.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr3.IsAlive())
        {
            Cr3.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr4.IsAlive())
        {
            Cr4.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr6.IsAlive())
        {
            Cr6.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr7.IsAlive())
        {
            Cr7.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(0.5f);
        }

        if (Cr8.IsAlive())
        {
            Cr8.SetPlayer(The.Players.ComputerAlly);
            yield return new WaitForSeconds(1f);
        }

        if (Cr9.IsAlive())
        {
            Cr9.SetPlayer(The.Players.ComputerAlly);
        }
    }
}
