/*
 * Runs a level with only an intro, a lose check and a win check. StartScenario spawns the hero and
 * starts the three coroutines together, and the win path collects every resource and plays one
 * hero line before Win.
 */
using System.Collections;
using UnityEngine;

internal class Level17scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public AudioClip helloSound;

    private Monster MegaCannon;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_17_in_01_vince", 2f, null, "start"),
            new DialogConfig(hero, "hum_mis_17_in_02_vince", 1.5f, null, "start")
        ));
        yield return new WaitForSeconds(1.5f);
        The.ui.SetCinematicMode(false, false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        MoveAllMonstersToRight();
        The.ui.SetCinematicMode(true, false);
        // Resources are gathered after PreWin and MoveAllMonstersToRight and before the outro
        // dialog starts.
        GameLogic.CollectAllResources();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_17_ou_01_vince", 2.5f, null, "end")
        ));
        yield return new WaitForSeconds(1.5f);
        // The goal that MainScenario set is cleared just before Win, which the Level 15 and 16
        // endings do not do.
        The.ui.ClearGoal();
        Win();
    }
}
