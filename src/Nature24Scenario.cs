/*
 * Sets up a mission with only the hero and the default lose and win checks: MainScenario ends at
 * once, and this class spawns nothing besides the hero. On a win it runs PreWin, collects
 * resources, shows a literal goal text and moves monsters right, then calls Win three seconds
 * later.
 */
using System.Collections;
using UnityEngine;

class Nature24Scenario : NativeScenario {
  public Node HeroSpawn;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;
  public AudioClip helloSound;
  
  protected override void StartScenario() {
    SpawnHero(Player.Human, HeroSpawn);
    StartCoroutine(MainScenario());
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
    The.ui.SetGoal("Good game!");
    MoveAllMonstersToRight();
    yield return new WaitForSeconds(3f);
    Win();
  }
}
