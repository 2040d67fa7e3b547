/*
 * Runs one mission the same way as the previous scenario: the hero is spawned, then intro, creep,
 * lose and win coroutines are started in parallel. Creep1 places three fixed cannons, then sends
 * two SteamoCopter units 5 s apart along the same patrol between MeetingPoint and MeetingPoint1.
 * Creep2 places six Hammers and three RevoGirls once. Outcome handling waits on the base class's
 * default lose and win conditions.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

class Nature14Scenario : NativeScenario
{
  public Node HeroSpawn;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node SpawnPoint3;
  public Node SpawnPoint4;
  public Node SpawnPoint5;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;

  public AudioClip helloSound;

  /// <summary>
  /// Hold the two patrolling SteamoCopter units once Creep1 has spawned them.
  /// </summary>
  private Monster Cr1;
  private Monster Cr2;
  
  protected override void StartScenario()
  {
    SpawnHero(Player.Human, HeroSpawn);

    StartCoroutine(MainScenario());

    StartCoroutine(Creep1());
    StartCoroutine(Creep2());

    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario()
  {
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(1.5f);
    // The intro dialog line is held for 5.0 s, and the goal is set only after cinematic mode is
    // turned off.
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_14_in_1_atara", 5.0f, null, "start")));

    yield return new WaitForSeconds(0.5f);
    The.ui.SetCinematicMode(false);

    The.ui.SetGoal("tut_step_07R_goa_02");
  }

  IEnumerator LoseCondition()
  {
    yield return StartCoroutine(DefaultLoseCondition());

    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(3f);
    Lose();
  }

  IEnumerator WinCondition()
  {
    // Unity runs the yielded default win enumerator as a nested step; the outro starts only once
    // it completes.
    yield return DefaultWinCondition();
    PreWin();
    The.ui.SetCinematicMode(true);
    GameLogic.CollectAllResources();
    MoveAllMonstersToRight();
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_14_ou_1_atara", 3.5f, null, "end")));

    yield return new WaitForSeconds(2f);
    Win();
  }

	IEnumerator Creep1()
  {
    // The three cannons on SpawnPoint to SpawnPoint2 go through the same SetSimpleAi, AllowMove =
    // false, Enable sequence.
    Monster Katjusha1 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint);

    Monster Katjusha2 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint1);
    Monster Katjusha3 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint2);

    Katjusha1.SetSimpleAi();
    Katjusha1.ai.AllowMove = false;
    Katjusha1.ai.Enable();

    Katjusha2.SetSimpleAi();
    Katjusha2.ai.AllowMove = false;
    Katjusha2.ai.Enable();

    Katjusha3.SetSimpleAi();
    Katjusha3.ai.AllowMove = false;
    Katjusha3.ai.Enable();

    // Both copters are spawned with a null node and get the same two-node route. The 5 s wait
    // between them staggers them along it, and Cr2 stays null until that wait is over.
    Cr1 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true);
    Patrol(Cr1, new Node[] { MeetingPoint, MeetingPoint1 });
    yield return new WaitForSeconds(5f);
    Cr2 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true);
    Patrol(Cr2, new Node[] { MeetingPoint, MeetingPoint1 });
  }

  IEnumerator Creep2()
  {
    // Pairs of Hammers go on SpawnPoint, SpawnPoint1 and SpawnPoint2, which also hold the cannons,
    // and one RevoGirl goes on each of SpawnPoint3 to SpawnPoint5.
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);

    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);

    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);

    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3, true);

    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);

    yield break;
  }
}
