using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class Level14scenario : NativeScenario {
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node EagleBig1;
    public Node EagleSmall1;
    public Node EagleSmall2;
    public Node EagleSmall3;
    public Node EagleBig2;
    public Node EagleSmall4;
    public Node EagleSmall5;
    public Node EagleSmall6;
    public Node EagleSmall7;
    public Node EagleSmall8;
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
            new DialogConfig(hero, "hum_mis_14_in_01_vince", 3.5f, null)));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false);
        // Uses the same goal key that Level13scenario sets.
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition() {
        // PreWin runs as soon as the default check completes, before the cinematic and the outro.
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_14_ou_01_vince", 1.5f, null, "end"),
            new DialogConfig(hero, "hum_mis_14_ou_02_vince", 2.5f, null, "end")));
        yield return new WaitForSeconds(1.5f);
        Win();
    }

    IEnumerator Creep1()
    {
        // Two large eagles and eight small ones, ten in all. The yield break means they all spawn
        // within the first coroutine step.
        Spawn(MonsterKind.Eagle, Player.Computer, EagleBig1);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall1);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall2);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall3);
        Spawn(MonsterKind.Eagle, Player.Computer, EagleBig2);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall4);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall5);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall6);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall7);
        Spawn(MonsterKind.EagleSmall, Player.Computer, EagleSmall8);
        yield break;
    }
}
