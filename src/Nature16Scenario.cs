/*
 * Runs an escort mission: the intro spawns an allied RevoGirl (girl) that follows the hero, and
 * the mission is lost if she dies or if the default lose condition completes. GirlHP sends her
 * running to EscapePoint at low HP and brings her back once she heals. GirlFollow re-checks her
 * distance from the hero every 5 s. The two coordinate through GirlRun so the distance check does
 * not override an escape in progress. The win path walks the hero away from MeetingPoint2 and back
 * before the outro. The ComputerAlly setup follows the Nature15 pattern, with Creep2 trailing the
 * patrol unit from Creep1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Nature16Scenario : NativeScenario
{
  public Node HeroSpawn;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node SpawnPoint3;
  public Node SpawnPoint4;
  public Node SpawnPoint5;
  public Node SpawnPoint6;
  public Node SpawnPoint7;
  public Node GirlPoint;
  public Node EscapePoint;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;

  public AudioClip helloSound;

  /// <summary>
  /// GirlRun is set true by GirlHP when she starts to flee and back to false once she reaches the
  /// second recovery threshold. While it is true, GirlFollow leaves her alone.
  /// </summary>
  public bool GirlRun;
  private Monster girl;
  private Monster Cr1;

  protected override void StartScenario()
  {
    SpawnHero(Player.Human, HeroSpawn);

    StartCoroutine(MainScenario());

    StartCoroutine(Creep1());
    StartCoroutine(Creep2());
    // Creep1 is started before Creep2 because Creep2 reads Cr1.graphTraveler as soon as it runs.
    StartCoroutine(Creep3());

    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario()
  {
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(0.5f);
    girl = Spawn(MonsterKind.RevoGirl, Player.HumanAlly, GirlPoint, true);
    // The 1500 max HP, heal speed 20 and walking speed 2.5 set here are the baseline that GirlHP
    // and GirlFollow later restore.
    girl.attackable.SetMaxHpCinematic(1500);
    girl.attackable.AutoHealSpeed = 20;
    girl.graphTraveler.SetSpeed(2.5f);
    // The ai is cast with as, so this line requires girl.ai to be a MobAI; otherwise ai is null on
    // the next line.
    var ai = girl.ai as MobAI;
    ai.allowAggro = false;
    // These coroutines start only after girl is assigned, since each reads girl right away.
    StartCoroutine(LoseOnGirlDeath());
    StartCoroutine(GirlHP());
    StartCoroutine(GirlFollow());
    girl.Follow(hero.graphTraveler, extraDistance: 3);
    The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
		yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(girl,"nature_mis_16_in_1_revi", 4.5f, null, "start"),
      new DialogConfig(hero, "nature_mis_16_in_2_atara", 4.0f, null, "start"),
      new DialogConfig(girl, "nature_mis_16_in_3_revi", 5.0f, null, "start")));

    yield return new WaitForSeconds(0.5f);
    The.ui.SetCinematicMode(false);

    The.ui.SetGoal("nature_mis_16_goa_1");
  }

  /// <summary>
  /// Each loop pass waits 0.05 s, then waits for HP thresholds 0.5, 0.25, 0.55 and 0.65 in turn.
  /// Read as fractions of the 1500 max set at spawn, these are 750, 375, 825 and 975. Below the
  /// first she speaks. Below the second she turns Neutral, stops following and runs at speed 4 to
  /// EscapePoint for 8 s. If she is still alive she then stops, faces the hero, follows again above
  /// 0.55, and becomes HumanAlly again above 0.65. Then the loop restarts.
  /// </summary>
  IEnumerator GirlHP()
  {
    while (true)
    {
      yield return new WaitForSeconds(0.05f);
      yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.5f));
      ShowDialog(new DialogConfig(girl, "gir_hp_dia_02",  3f));
      yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.25f));
      GirlRun = true;
      girl.SetPlayer(The.Players.Neutral);
      girl.Unfollow();
      girl.graphTraveler.SetSpeed(4f);
      girl.animator.Running = true;
      girl.SetTargetNode(EscapePoint);
      girl.ai.Enable();
      ShowDialog(new DialogConfig(girl, "gir_hp_dia_03", 2.5f));

      yield return new WaitForSeconds(8);
      // If she died while fleeing, the coroutine ends here, leaving LoseOnGirlDeath to end the
      // mission.
      if (girl.IsAlive())
      {
        girl.ai.Disable();
      }
      else
      {
        yield break;
      }
      girl.StopMove();
      girl.graphTraveler.SetSpeed(2.5f);
      girl.animator.Running = false;
      girl.StartLookAtTarget(hero.attackable);
      yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.55f));          
      girl.ClearTargetNode();
      girl.Follow(hero.graphTraveler, extraDistance: 3);
      girl.ai.Enable();
      ShowDialog(new DialogConfig(girl, "gir_hp_dia_04v2", 3.5f));
      yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.65f));
      girl.SetPlayer(The.Players.HumanAlly);
      girl.ai.Enable();
      GirlRun = false;
    }
  }

  /// <summary>
  /// Each call checks the distance once, then waits 5 s and starts a fresh copy of itself, which
  /// keeps the check running every 5 s. If she is more than 10 units from the hero and not fleeing,
  /// she turns Neutral, runs at speed 4 and may speak. If she is within range and not fleeing, she
  /// walks at 2.5 as HumanAlly.
  /// </summary>
  IEnumerator GirlFollow()
  {
    if (hero != null && girl.IsAlive() && Vector3.Distance(hero.transform.position, girl.transform.position) > 10 && !GirlRun)
    {
      girl.SetPlayer(The.Players.Neutral);
      girl.graphTraveler.SetSpeed(4f);
      girl.animator.Running = true;
      girl.ai.Enable();
      StartCoroutine(GirlFollowTalk());
    }
    else if (!GirlRun)
    {
      girl.graphTraveler.SetSpeed(2.5f);
      girl.animator.Running = false;
      girl.SetPlayer(The.Players.HumanAlly);
      girl.ai.Enable();
    }
    yield return new WaitForSeconds(5f);
    StartCoroutine(GirlFollow());

  }
  IEnumerator GirlFollowTalk()
  {
    // Random.Range(0, 2) with int arguments returns 0 or 1. She speaks on half the calls, and each
    // of the two lines plays on a quarter of them.
    if (UnityEngine.Random.Range(0, 2) == 1)
    {
      if (UnityEngine.Random.Range(0, 2) == 1)
      {
        yield return ShowDialog(new DialogConfig(girl, "gir_fol_dia_03", 3.5f));
      }
      else
      {
        yield return ShowDialog(new DialogConfig(girl, "gir_fol_dia_04", 3.5f));
      }
    }
    yield return null;
  }

  IEnumerator LoseCondition()
  {
    yield return StartCoroutine(DefaultLoseCondition());
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(3f);
    Lose();
  }

  /// <summary>
  /// When she dies and the hero still exists, the hero is made invulnerable and shown a closing
  /// line before Lose. If hero is null, Lose is called at once.
  /// </summary>
  IEnumerator LoseOnGirlDeath()
  {
    yield return StartCoroutine(WaitForDeath(girl));
    if (hero != null)
    {
      hero.attackable.SetInvul();
      The.ui.SetCinematicMode(true);
      yield return ShowDialog(new DialogConfig(hero, "los_dia_02", 3));
      yield return new WaitForSeconds(1.5f);
    }
    Lose();
  }

  IEnumerator WinCondition()
  {
    yield return DefaultWinCondition();
    PreWin();
    The.ui.SetCinematicMode(true);
    GameLogic.CollectAllResources();
    MoveAllMonstersToRight();
    // The first loop pushes the hero right, one frame at a time, until he is at least 8 units from
    // MeetingPoint2. The second loop steers him back toward it until he is within 8. For example,
    // starting 3 units away, he walks out to just past 8, then steps back to 8 or less.
    while (Vector3.Distance(MeetingPoint2.transform.position, hero.transform.position) < 8)
    {
      The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
      yield return null;
    }
    while (Vector3.Distance(MeetingPoint2.transform.position, hero.transform.position) > 8)
    {
      The.Players.Local.MoveHeroOneFrame(Graph.GetDirection(hero.transform.position, MeetingPoint2.transform.position));
      yield return null;
    }
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(girl, "nature_mis_16_ou_1_revi", 2.0f, null, "end"),
      new DialogConfig(hero, "nature_mis_16_ou_2_atara", 5.0f, null, "end"),
      new DialogConfig(girl, "nature_mis_16_ou_3_revi", 4.0f, null, "end")));

    yield return new WaitForSeconds(2f);
    Win();
  }

  IEnumerator Creep1()
  {
    // Cr1 is spawned with a null node and patrols between MeetingPoint and MeetingPoint1; Creep2
    // hangs its column on it.
    Cr1 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly, null, true);
    Patrol(Cr1, new Node[] { MeetingPoint, MeetingPoint1 });

    yield break;
  }

  IEnumerator Creep2()
  {
    // Same escort column as Nature15: the Hammer trails Cr1 at 5f and the rest trail the Hammer at
    // 1.5f to 4.5f.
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
    // Places two Hammers and four RevoGirls, two of them on SpawnPoint4. Then three cannons go on
    // SpawnPoint5 to SpawnPoint7, each with the same SetSimpleAi, AllowMove = false, Enable
    // sequence.
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
    Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);

    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
    Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);

    Monster Katyusha1 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint5);
    Monster Katyusha2 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint6);
    Monster Katyusha3 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint7);

    Katyusha1.SetSimpleAi();
    Katyusha1.ai.AllowMove = false;
    Katyusha1.ai.Enable();

    Katyusha2.SetSimpleAi();
    Katyusha2.ai.AllowMove = false;
    Katyusha2.ai.Enable();

    Katyusha3.SetSimpleAi();
    Katyusha3.ai.AllowMove = false;
    Katyusha3.ai.Enable();

    yield break;
  }
}
