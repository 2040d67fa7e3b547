/*
 * Runs a mission where allied units join the hero against scorpions owned by Player.AgainstAll.
 * MainScenario ends at once, so no intro plays, and StartScenario also starts Creep1 and the lose
 * and win watchers. Creep1 places the scorpions, two Hammers and a stationary cannon, then sends
 * an allied steam tank, Cr1, on the same two-point patrol used in Nature21Scenario. It wakes the
 * tank's AI when the hero check passes or when the tank takes damage.
 */
using System.Collections;
using UnityEngine;

class Nature23Scenario : NativeScenario {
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
  public Node SpawnPoint11;
  public Node SpawnPoint12;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;
  public AudioClip helloSound;
  Monster Cr1;

  protected override void StartScenario() {
    SpawnHero(Player.Human, HeroSpawn);
    StartCoroutine(MainScenario());
    StartCoroutine(Creep1());
    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario() {
    yield break;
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
    // Sets the goal to a literal string rather than a key like the goals in the other scenarios.
    The.ui.SetGoal("Good game!");
    MoveAllMonstersToRight();
    yield return new WaitForSeconds(3f);
    Win();
  }

  IEnumerator Creep1() {
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint1);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint2);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint3);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint4);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint5);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint6);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint7);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint8);
    Spawn(MonsterKind.ScorpionSmall, Player.AgainstAll, SpawnPoint9);
    Spawn(MonsterKind.Scorpion, Player.AgainstAll, SpawnPoint9);
    Spawn(MonsterKind.Scorpion, Player.AgainstAll, SpawnPoint7);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint10);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint11);
    // Spawned at SpawnPoint12 with the same false flag as Cr1. Setting AllowMove to false keeps it
    // fixed there while its simple AI is enabled.
    Monster katjusha = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint12, false);
    katjusha.SetSimpleAi();
    katjusha.ai.AllowMove = false;
    katjusha.ai.Enable();

    // Cr1's AI stays off while it patrols between MeetingPoint and MeetingPoint1; the hero check
    // with argument 5 or CR1HP switches it on.
    Cr1 = Spawn(MonsterKind.SteamTankSmall, Player.ComputerAlly, null, false);
    Cr1.ai.Disable();
    Cr1.SetTargetNode(MeetingPoint);
    StartCoroutine("PatroleStep1");
    StartCoroutine(CR1HP());
    yield return StartCoroutine(WaitForHeroAppearsAt(Cr1, 5f));
    Cr1.ai.Enable();
  }

  IEnumerator CR1HP() {
    yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
    Cr1.ai.Enable();
  }

  /// <summary>
  /// Each step tests Cr1.IsAlive before acting, so the loop ends at the next step after the tank
  /// dies. Steps are started by name so they can be stopped by string.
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
