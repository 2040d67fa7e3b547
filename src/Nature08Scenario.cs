/*
 * Scripts one mission as three coroutines that StartScenario launches side by side once the hero
 * exists: a scripted sequence, a lose watcher and a win watcher. The sequence spawns a 1000-hp
 * wall and a stationary hostile boss, walks the hero right with two dialogs, then returns control.
 * After the wall dies, if the boss still lives, it turns neutral and walks ahead of the hero
 * through four waypoints before dying. EntKiller is shared: the sequence and initialGoal use the
 * first boss, and WinCondition replaces it with a second boss that must be killed to win.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

internal class Nature08Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint, SpawnPoint1, SpawnPoint2;
    public Node MeetingPoint, MeetingPoint1, MeetingPoint2;
    /// <summary>
    /// The escorting boss visits these in order, halting at the first three to wait for the hero
    /// and dying at LastPoint.
    /// </summary>
    public Node PointOne, PointTwo, PointThree, LastPoint;
    public AudioClip helloSound;

    /// <summary>
    /// WinCondition reassigns this to a new boss, so code that reads it after that sees the second
    /// unit, not the first.
    /// </summary>
    public Monster EntKiller;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    private IEnumerator MainScenario()
    {
        var Wall = Spawn(MonsterKind.WallPlant, Player.AgainstAll, SpawnPoint);
        Wall.SetScale(1.5f);
        Wall.attackable.SetMaxHpCinematic(1000);

        EntKiller = Spawn(MonsterKind.EntBoss, Player.AgainstAll, SpawnPoint1, true);
        EntKiller.SetSimpleAi();
        // With AllowMove false and the AI enabled, the boss fights from its spawn node.
        EntKiller.ai.AllowMove = false;
        EntKiller.ai.Enable();

        The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(1);

        // Distance is measured to the wall's spawn node, not to the wall itself; if the hero is
        // already within 6 units, the loop body never runs and the hero is not moved.
        while (Vector3.Distance(SpawnPoint.transform.position, hero.transform.position) > 6)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_8_in_1_atara", 3.5f,
                    audio: "start")));

        yield return new WaitForSeconds(0.5f);

        while (Vector3.Distance(SpawnPoint.transform.position, hero.transform.position) > 4)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_8_in_3_atara", 3,
                    audio: "start")));

        yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("nature_mis_8_goa_1");

        yield return StartCoroutine(WaitForDeath(Wall));

        // StartCoroutine runs initialGoal up to its first yield immediately, so it waits on the
        // boss stored in EntKiller at this moment, even if WinCondition later replaces the field.
        StartCoroutine(initialGoal());

        // If the boss died during the wall fight, the escort is skipped and the sequence ends
        // here.
        if (EntKiller.IsAlive())
        {
            EntKiller.SetPlayer(The.Players.Neutral);
            yield return new WaitForSeconds(1.5f);
            ShowDialog(new DialogConfig(EntKiller, "nature_mis_8_ig_1_ent", 4));
            yield return new WaitForSeconds(2.5f);
            EntKiller.StartMove(GraphDirection.Right, true);
            The.ui.SetGoal("nature_mis_8_goa_2");

            // Every stop follows one pattern: walk right until within 2 of the point, stop,
            // re-enable the stationary AI facing the hero, then wait on WaitForHeroAppearsWith
            // with the boss kind and 5 before moving on with the next line.
            yield return StartCoroutine(WaitForUnitAppearsAt(EntKiller, PointOne, 2));
            EntKiller.StopMove();
            EntKiller.SetSimpleAi();
            EntKiller.ai.AllowMove = false;
            EntKiller.ai.Enable();
            EntKiller.StartLookAtTarget(hero.attackable);
            yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.EntBoss, 5));

            EntKiller.ai.Disable();
            EntKiller.StartMove(GraphDirection.Right, true);
            ShowDialog(new DialogConfig(EntKiller, "nature_mis_8_ig_2_ent", 2.5f));

            yield return StartCoroutine(WaitForUnitAppearsAt(EntKiller, PointTwo, 2));
            EntKiller.StopMove();
            EntKiller.SetSimpleAi();
            EntKiller.ai.AllowMove = false;
            EntKiller.ai.Enable();
            EntKiller.StartLookAtTarget(hero.attackable);
            yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.EntBoss, 5));

            EntKiller.ai.Disable();
            EntKiller.StartMove(GraphDirection.Right, true);
            ShowDialog(new DialogConfig(EntKiller, "nature_mis_8_ig_3_ent", 3));

            yield return StartCoroutine(WaitForUnitAppearsAt(EntKiller, PointThree, 2));
            EntKiller.StopMove();
            EntKiller.SetSimpleAi();
            EntKiller.ai.AllowMove = false;
            EntKiller.ai.Enable();
            EntKiller.StartLookAtTarget(hero.attackable);
            yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.EntBoss, 5));

            EntKiller.ai.Disable();
            EntKiller.StartMove(GraphDirection.Right, true);
            ShowDialog(new DialogConfig(EntKiller, "nature_mis_8_ig_4_ent", 4));

            yield return StartCoroutine(WaitForUnitAppearsAt(EntKiller, LastPoint, 2));

            // The animator's death flag is set 2.2 s before Destroy, and the AI and movement are
            // stopped in between.
            EntKiller.animator.Death = true;
            yield return new WaitForSeconds(0.2f);
            EntKiller.ai.Disable();
            EntKiller.StopMove();
            yield return new WaitForSeconds(2);
            EntKiller.Destroy();
        }
    }

    private IEnumerator initialGoal()
    {
        yield return StartCoroutine(WaitForDeath(EntKiller));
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
        // Reaching the default win state is not the end: it allows human spawning and brings in a
        // new hostile boss, and that boss's death triggers the real win.
        yield return DefaultWinCondition();

        PreWin();
        The.gameLogic.AllowSpawn(Player.Human);
        The.ui.SetGoal("nature_mis_8_goa_3");
        EntKiller = Spawn(MonsterKind.EntBoss, Player.AgainstAll);

        ShowDialog(new DialogConfig(EntKiller, "nature_mis_8_ou_1_ent", 2));

        hero.attackable.ClearInvul();
        yield return StartCoroutine(WaitForDeath(EntKiller));

        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(3);

        Win();
    }
}
