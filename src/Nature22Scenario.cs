/*
 * Runs a mission guarded by two dragons owned by Player.AgainstAll, which hold their spawn points
 * until hurt. Guard spawns both with a stationary simple AI and starts, for each dragon, a named
 * Range loop, a named HP loop and a death watcher. When a dragon is hurt, its HP loop sends it
 * toward its meeting point. Its Range loop then brings it back with AI off, re-arms it at the
 * spawn and, after a pause, restarts the HP loop. The death watcher stops both named loops.
 */
using System.Collections;
using UnityEngine;

class Nature22Scenario : NativeScenario {
  public Node HeroSpawn;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;
  public AudioClip helloSound;
  /// <summary>
  /// Both dragons are set in Guard and shared by every coroutine below; the Range loops test them
  /// with Monster.IsAlive before use.
  /// </summary>
  Monster Dragon1;
  Monster Dragon2;

  protected override void StartScenario() {
    SpawnHero(Player.Human, HeroSpawn);
    StartCoroutine(MainScenario());
    StartCoroutine(Guard());
    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario() {
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(ShowDialogsList(0.5f,
      new DialogConfig(hero, "nature_mis_22_in_1_atara", 4f)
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

    yield return new WaitForSeconds(3f);
    Win();
  }

  IEnumerator Guard() {
    Dragon1 = Spawn(MonsterKind.Dragon, Player.AgainstAll, SpawnPoint);
    Dragon1.SetSimpleAi();
    Dragon1.ai.AllowMove = false;
    Dragon1.ai.Enable();
    Dragon2 = Spawn(MonsterKind.Dragon, Player.AgainstAll, SpawnPoint1);
    Dragon2.SetSimpleAi();
    Dragon2.ai.AllowMove = false;
    Dragon2.ai.Enable();

    // Each HP loop stops the range loop started just before it, so a dragon guards until hurt.
    StartCoroutine("Dragon1Range");
    StartCoroutine("Dragon1HP");
    StartCoroutine(Dragon1Death());

    StartCoroutine("Dragon2Range");
    StartCoroutine("Dragon2HP");
    StartCoroutine(Dragon2Death());
    yield break;
  }

  IEnumerator Dragon1Death() {
    yield return StartCoroutine(WaitForDeath(Dragon1));
    StopCoroutine("Dragon1HP");
    StopCoroutine("Dragon1Range");
  }

  IEnumerator Dragon2Death() {
    yield return StartCoroutine(WaitForDeath(Dragon2));
    StopCoroutine("Dragon2HP");
    StopCoroutine("Dragon2Range");
  }


  IEnumerator Dragon1HP() {
    StopCoroutine("Dragon1Range");
    yield return StartCoroutine(WaitForUnitHpLessPercent(Dragon1.attackable, 0.99f));
    // Spells are blocked for the 1-second pause and allowed again 0.2 seconds after the move
    // order, so the dragon starts advancing before it can cast again.
    Dragon1.ai.SpellContainer.AllowNextSpell = false;
    yield return new WaitForSeconds(1f);
    Dragon1.ai.AllowMove = true;
    Dragon1.SetTargetNode(MeetingPoint);
    // Restarted by name here so that the death watcher's StopCoroutine("Dragon1Range") can still
    // end it.
    StartCoroutine("Dragon1Range");
    yield return new WaitForSeconds(0.2f);
    Dragon1.ai.SpellContainer.AllowNextSpell = true;
  }


  IEnumerator Dragon2HP() {
    StopCoroutine("Dragon2Range");
    yield return StartCoroutine(WaitForUnitHpLessPercent(Dragon2.attackable, 0.99f));
    Dragon2.ai.SpellContainer.AllowNextSpell = false;
    yield return new WaitForSeconds(1f);
    Dragon2.ai.AllowMove = true;
    Dragon2.SetTargetNode(MeetingPoint1);
    StartCoroutine("Dragon2Range");
    yield return new WaitForSeconds(0.2f);
    Dragon2.ai.SpellContainer.AllowNextSpell = true;
  }


  /// <summary>
  /// Runs after a hurt dragon is sent out. It waits for arrival at MeetingPoint (argument 12),
  /// halts the dragon for 1 second, sends it home with AI disabled, then re-enables AI and spells
  /// at SpawnPoint. After 15 seconds it restarts Dragon1HP, whose first step stops this loop. Alive
  /// checks around each wait end the loop for a dead dragon.
  /// </summary>
  IEnumerator Dragon1Range() {
    if (!Monster.IsAlive(Dragon1)) {
      yield break;
    }
    yield return StartCoroutine(WaitForUnitAppearsAt(Dragon1, MeetingPoint, 12f));
    if (Dragon1.IsAlive()) {
      Dragon1.ai.SpellContainer.AllowNextSpell = false;
      Dragon1.ai.AllowMove = false;
      yield return new WaitForSeconds(1f);
      Dragon1.ai.Disable();
      Dragon1.SetTargetNode(SpawnPoint);
      Dragon1.ai.AllowMove = true;
    }
    if (!Monster.IsAlive(Dragon1)) {
      yield break;
    }
    yield return StartCoroutine(WaitForUnitAppearsAt(Dragon1, SpawnPoint, 2f));
    if (Dragon1.IsAlive()) {
      Dragon1.ai.AllowMove = false;
      Dragon1.ai.Enable();
      Dragon1.ai.SpellContainer.AllowNextSpell = true;
    }
    yield return new WaitForSeconds(15f);
    if (!Monster.IsAlive(Dragon1)) {
      yield break;
    }
    StartCoroutine("Dragon1HP");
  }

  IEnumerator Dragon2Range() {
    if (!Monster.IsAlive(Dragon2)) {
      yield break;
    }
    yield return StartCoroutine(WaitForUnitAppearsAt(Dragon2, MeetingPoint1, 11f));
    if (Dragon2.IsAlive()) {
      Dragon2.ai.SpellContainer.AllowNextSpell = false;
      Dragon2.ai.AllowMove = false;
      yield return new WaitForSeconds(1f);
      Dragon2.ai.Disable();
      Dragon2.SetTargetNode(SpawnPoint1);
      Dragon2.ai.AllowMove = true;
    }
    if (!Monster.IsAlive(Dragon2)) {
      yield break;
    }
    yield return StartCoroutine(WaitForUnitAppearsAt(Dragon2, SpawnPoint1, 2f));
    if (Dragon2.IsAlive()) {
      Dragon2.ai.AllowMove = false;
      Dragon2.ai.Enable();
      Dragon2.ai.SpellContainer.AllowNextSpell = true;
    }
    // Dragon2 waits only 3 seconds here, against 15 for Dragon1, before it can be drawn out again.
    yield return new WaitForSeconds(3f);
    if (!Monster.IsAlive(Dragon2)) {
      yield break;
    }
    StartCoroutine("Dragon2HP");
  }
}
