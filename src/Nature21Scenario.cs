/*
 * Runs a mission where the hero faces scorpions and a patrolling archer boss with escorts.
 * StartScenario starts four coroutines at once: a short intro dialog, the Creep1 spawn, and the
 * lose and win watchers. Creep1 sends the boss, Cr1, on a loop between MeetingPoint and
 * MeetingPoint1 with its AI off. It turns the AI on when the hero check passes or when the boss
 * takes damage, whichever happens first.
 */
using System.Collections;
using UnityEngine;

class Nature21Scenario : NativeScenario {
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
  public Node SpawnPoint10;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;
  public AudioClip helloSound;
  /// <summary>
  /// Boss set in Creep1 and read by CR1HP and all four patrol steps; those coroutines start only
  /// after it is assigned.
  /// </summary>
  Monster Cr1;

  protected override void StartScenario() {
    SpawnHero(Player.Human, HeroSpawn);
    StartCoroutine(MainScenario());
    StartCoroutine(Creep1());
    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario() {
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_21_in_1_atara", 4f)
    ));

    yield return new WaitForSeconds(0.5f);
    The.ui.SetCinematicMode(false);
    The.ui.SetGoal("tut_step_07R_goa_02");
  }

  IEnumerator LoseCondition() {
    yield return StartCoroutine(DefaultLoseCondition());
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(3f);
    Lose();
  }

  IEnumerator WinCondition() {
    yield return DefaultWinCondition();
    PreWin();
    The.ui.SetCinematicMode(true);
    GameLogic.CollectAllResources();
    MoveAllMonstersToRight();

    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_21_ou_1_atara", 2.5f, null, "end")
    ));
    yield return new WaitForSeconds(2f);
    Win();
  }

  IEnumerator Creep1() {
    Spawn(MonsterKind.Scorpion, Player.Computer, SpawnPoint);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint5);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint6);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint7);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint8);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint9);
    Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint10);

    // Spawned with no node. The three archers below are spawned the same way and trail Cr1's
    // graphTraveler at follow values 2, 3 and 4.5.
    Cr1 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, null, false);
    Monster SmallEagle1 = Spawn(MonsterKind.ElfArcher, Player.Computer);
    SmallEagle1.Follow(Cr1.graphTraveler, 2f);
    Monster SmallEagle2 = Spawn(MonsterKind.ElfArcher, Player.Computer);
    SmallEagle2.Follow(Cr1.graphTraveler, 3f);
    Monster SmallEagle3 = Spawn(MonsterKind.ElfArcher, Player.Computer);
    SmallEagle3.Follow(Cr1.graphTraveler, 4.5f);

    // With the AI off, the boss walks the patrol instead of acting on its own. Either the hero
    // check below or CR1HP turns the AI back on.
    Cr1.ai.Disable();
    Cr1.SetTargetNode(MeetingPoint);
    // Patrol steps are started by name so that StopCoroutine with the same string can end them.
    StartCoroutine("PatroleStep1");
    StartCoroutine(CR1HP());
    yield return StartCoroutine(WaitForHeroAppearsAt(Cr1, 6f));
    Cr1.ai.Enable();
  }

  IEnumerator CR1HP() {
    // Passes 0.99 as the threshold, so an early hit can wake the AI before the hero check passes.
    yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
    Cr1.ai.Enable();
  }

  /// <summary>
  /// Patrol loop of four steps: reach MeetingPoint and wait 3 seconds, head for MeetingPoint1,
  /// reach it and wait 3 seconds, then head back and repeat. Each step checks Cr1.IsAlive first, so
  /// the chain ends at the first step after the boss dies.
  /// </summary>
  IEnumerator PatroleStep1() {
    if (Cr1.IsAlive()) {
      yield return StartCoroutine(WaitForUnitAppearsAt(Cr1, MeetingPoint, 3f));
      yield return new WaitForSeconds(3f);
      StartCoroutine("PatroleStep2");
    } else {
      StopCoroutine("PatroleStep1");
    }
  }

  IEnumerator PatroleStep2() {
    if (Cr1.IsAlive()) {
      Cr1.SetTargetNode(MeetingPoint1);
      StartCoroutine("PatroleStep3");
      yield break;
    }
    StopCoroutine("PatroleStep2");
  }

  IEnumerator PatroleStep3() {
    if (Cr1.IsAlive()) {
      yield return StartCoroutine(WaitForUnitAppearsAt(Cr1, MeetingPoint1, 3f));
      yield return new WaitForSeconds(3f);
      StartCoroutine("PatroleStep4");
    } else {
      StopCoroutine("PatroleStep3");
    }
  }

  IEnumerator PatroleStep4() {
    if (Cr1.IsAlive()) {
      Cr1.SetTargetNode(MeetingPoint);
      StartCoroutine("PatroleStep1");
      yield break;
    }
    StopCoroutine("PatroleStep4");
  }
}
