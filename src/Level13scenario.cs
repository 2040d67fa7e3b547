/*
 * Runs mission 13. The hero is spawned, computer-owned ents are placed at the CreepP nodes, and a
 * short intro, a lose watcher and a win watcher run as coroutines. The intro plays one line,
 * returns control and sets the goal. The win path sends monsters right and plays a closing line
 * before Win.
 */
using UnityEngine;
using System.Collections;

internal class Level13scenario : NativeScenario {
    public Node HeroSpawn;
    public Node CreepP1;
    public Node CreepP2;
    public Node CreepP3;
    public Node CreepP4;
    public Node CreepP5;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public AudioClip helloSound;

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
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_13_in_01_vince", 2.5f, null)));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        // Unlike the win path, losing turns on no cinematic mode, and Lose follows 3 s after the
        // default check finishes.
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition() {
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_13_ou_01_vince", 1.5f, null, "end")));
        yield return new WaitForSeconds(2f);
        Win();
    }

    IEnumerator Creep1()
    {
        // Spawns four small ents and one Ent. The yield break only makes this a coroutine, so all
        // the spawning happens in its first step.
        Spawn(MonsterKind.EntSmall, Player.Computer, CreepP1);
        Spawn(MonsterKind.EntSmall, Player.Computer, CreepP2);
        Monster ALY = Spawn(MonsterKind.Ent, Player.Computer, CreepP4);
        Monster YNG1 = Spawn(MonsterKind.EntSmall, Player.Computer, CreepP3);
        Monster YNG2 = Spawn(MonsterKind.EntSmall, Player.Computer, CreepP5);
        // Two of the small ents turn to face the Ent, and the other two get no look target.
        YNG1.StartLookAtTarget(ALY.attackable);
        YNG2.StartLookAtTarget(ALY.attackable);
        yield break;
    }
}
