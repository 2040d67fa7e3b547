/*
 * Spawns the human hero and starts three parallel coroutines. The main script starts Creep1. The
 * lose check calls Lose as soon as DefaultLoseCondition ends. The win check calls PreWin, waits 2
 * seconds and then calls Win.
 */
using UnityEngine;
using System.Collections;

class Demo03Scenario : NativeScenario
{
	public Node HeroSpawn, MeetingPoint, MeetingPoint1, MeetingPoint2, MonsterSpawn, MonsterSpawn1, MonsterSpawn2;
	public AudioClip helloSound;
    Monster Mother;
    protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}
    IEnumerator MainScenario()
	{

        StartCoroutine(Creep1());
        yield break;
    }

	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		Lose();
	}

	IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();
        PreWin();
		yield return new WaitForSeconds(2f);
		Win();
	}
    IEnumerator Creep1()
    {
        yield break;
    }
   
 }
