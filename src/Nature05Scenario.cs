/*
 * Runs the fifth nature mission: Creep1 places a hidden, AI-disabled Ent on the human-allied side,
 * a SawMachine and three RevoGirls. The Ent is removed by whichever of three coroutines fires
 * first. Creep1 removes it after the hero arrives and speaks, SawHP removes it once the Saw is
 * damaged, and TreeLife removes it after 60 s. Each removal checks IsAlive first, so the later
 * ones do nothing. MainScenario, LoseCondition and WinCondition frame the mission as in the other
 * nature scenarios.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Nature05Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;

    public AudioClip helloSound;

    /// <summary>
    /// Set before the first yield in Creep1, so SawHP and TreeLife always see a value.
    /// </summary>
    Monster Tree;
    Monster Saw;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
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
            new DialogConfig(hero, "nature_mis_5_in_1_atara", 4f, null, "start", false)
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
            new DialogConfig(hero, "nature_mis_5_ou_1_atara", 4f, null, "end", false)
        ));
        yield return new WaitForSeconds(0.5f);
        Win();
    }

    IEnumerator Creep1()
    {
        Tree = Spawn(MonsterKind.Ent, Player.HumanAlly, SpawnPoint);
        // The max HP of 100000 is set, and the Ent is hidden and its AI switched off, before the
        // three removal timers start.
        Tree.attackable.SetMaxHpCinematic(100000);
        Tree.attackable.HideForced();
        Tree.ai.Disable();

        StartCoroutine(TreeLife());

        // Saw must be assigned before SawHP starts, because SawHP reads Saw.attackable as soon as
        // it is started.
        Saw = Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint1);

        StartCoroutine(SawHP());

        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4);

        // Tree itself is the meeting target, with a limit of 6.
        yield return StartCoroutine(WaitForHeroAppearsAt(Tree, 6));

        yield return new WaitForSeconds(1f);
        // The dialog is not awaited; the 2 s wait below is what separates it from the removal.
        ShowDialog(new DialogConfig(hero, "nature_mis_5_ig_1_atara", 4.0f));
        yield return new WaitForSeconds(2f);

        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }

    IEnumerator SawHP()
    {
        yield return StartCoroutine(WaitForUnitHpLessPercent(Saw.attackable, 0.99f));

        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }

    IEnumerator TreeLife()
    {
        yield return new WaitForSeconds(60f);

        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }
}
