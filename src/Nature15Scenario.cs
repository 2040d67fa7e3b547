/*
 * Runs one mission in which a SteamTankSmall (Cr1) is walked back and forth between MeetingPoint
 * and MeetingPoint1 by a ring of four coroutines started by name: PatroleStep1, 2, 3, 4, then back
 * to 1. Creep2 builds an escort column that trails Cr1. Creep3 places seven units once. Cr1 starts
 * with ai disabled, and two parallel waits each call ai.Enable: one on WaitForHeroAppearsAt and
 * one on its HP in CR1HP, so whichever finishes first enables it. Lose and win follow the base
 * class's default conditions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Nature15Scenario : NativeScenario
{
  public Node HeroSpawn;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node SpawnPoint3;
  public Node SpawnPoint4;
  public Node SpawnPoint5;
  public Node SpawnPoint6;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;

  public AudioClip helloSound;

  private Monster Cr1;

  protected override void StartScenario()
  {
    SpawnHero(Player.Human, HeroSpawn);

    StartCoroutine(MainScenario());

    // Creep1 must start before Creep2. Unity runs a coroutine up to its first yield inside
    // StartCoroutine, so Cr1 is already assigned when Creep2 reads Cr1.graphTraveler; in the other
    // order that read would hit a null field.
    StartCoroutine(Creep1());
    StartCoroutine(Creep2());
    StartCoroutine(Creep3());


    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario()
  {
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_15_in_1_atara", 5.0f, null, "start")));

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
    yield return DefaultWinCondition();
    PreWin();
    The.ui.SetCinematicMode(true);
    GameLogic.CollectAllResources();
    MoveAllMonstersToRight();
    yield return new WaitForSeconds(1.5f);
    // The outro is two lines, held for 4 s and 3.5 s, with 0.5 passed to ShowDialogsList ahead of
    // them.
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_15_ou_1_atara", 4f, null, "end"),
      new DialogConfig(hero, "nature_mis_15_ou_2_atara", 3.5f, null, "end")));

    yield return new WaitForSeconds(2f);
    Win();
  }

  IEnumerator Creep1()
  {
    Cr1 = Spawn(MonsterKind.SteamTankSmall, Player.ComputerAlly, null);
    Cr1.ai.Disable();
    Cr1.SetTargetNode(MeetingPoint);
    // The patrol steps are started by string name so that each can be named again in
    // StartCoroutine and StopCoroutine. This call runs at once and does not wait for the hero
    // check below.
    StartCoroutine("PatroleStep1");
    StartCoroutine(CR1HP());
    // Runs in parallel with CR1HP; each calls ai.Enable when its own wait ends, so Enable can be
    // called twice.
    yield return StartCoroutine(WaitForHeroAppearsAt(Cr1, 5f));
    Cr1.ai.Enable();
  }

  IEnumerator CR1HP()
  {
    // Waits with a threshold of 0.99f on Cr1's attackable.
    yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
    Cr1.ai.Enable();
  }

  /// <summary>
  /// Each step checks IsAlive only once, when it is entered. Step 1 waits for arrival at
  /// MeetingPoint (3f), pauses 3 s and starts step 2. Step 2 retargets to MeetingPoint1 and starts
  /// step 3, which waits and pauses the same way. Step 4 retargets to MeetingPoint and starts step
  /// 1 again. The ring stops the first time a step finds Cr1 dead.
  /// </summary>
  IEnumerator PatroleStep1()
  {
    if (Cr1.IsAlive())
    {
      yield return StartCoroutine(WaitForUnitAppearsAt(Cr1, MeetingPoint, 3f));
      yield return new WaitForSeconds(3f);
      StartCoroutine("PatroleStep2");
    }
    else
      StopCoroutine("PatroleStep1");
  }

  IEnumerator PatroleStep2()
  {
    if (Cr1.IsAlive())
    {
      Cr1.SetTargetNode(MeetingPoint1);
      StartCoroutine("PatroleStep3");
    }
    else
      StopCoroutine("PatroleStep2");
    // PatroleStep2 has no other yield, so this yield break is what makes it an iterator that
    // StartCoroutine can run.
    yield break;
  }

  IEnumerator PatroleStep3()
  {
    if (Cr1.IsAlive())
    {
      yield return StartCoroutine(WaitForUnitAppearsAt(Cr1, MeetingPoint1, 3f));
      yield return new WaitForSeconds(3f);
      StartCoroutine("PatroleStep4");
    }
    else
      StopCoroutine("PatroleStep3");
  }

  IEnumerator PatroleStep4()
  {
    if (Cr1.IsAlive())
    {
      Cr1.SetTargetNode(MeetingPoint);
      StartCoroutine("PatroleStep1");
    }
    else
      StopCoroutine("PatroleStep4");
    yield break;
  }

  IEnumerator Creep2()
  {
    // The Hammer follows Cr1 at 5f. The four RevoGirls follow the Hammer at 1.5f to 4.5f and the
    // SawMachine at 3f, so the whole group trails the patrolling tank in a column.
    Monster Kejka = Spawn(MonsterKind.Hammer, Player.ComputerAlly, null);

    Monster Bonni1 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, null);
    Monster Bonni2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, null);
    Monster Bonni3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, null);
    Monster Bonni4 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, null);
    Monster Bonni5 = Spawn(MonsterKind.SawMachine, Player.ComputerAlly, null);

    Kejka.Follow(Cr1.graphTraveler, 5f);

    Bonni1.Follow(Kejka.graphTraveler, 1.5f);
    Bonni2.Follow(Kejka.graphTraveler, 2.5f);
    Bonni3.Follow(Kejka.graphTraveler, 3.5f);
    Bonni4.Follow(Kejka.graphTraveler, 4.5f);
    Bonni5.Follow(Kejka.graphTraveler, 3f);
    yield break;
  }

  IEnumerator Creep3()
  {
    // Places two Hammers on SpawnPoint and SpawnPoint1 and one RevoGirl on each of SpawnPoint2 to
    // SpawnPoint6.
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);

    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6, true);

    yield break;
  }
}
