/*
 * Spawns the hero and three computer EagleSmall units through Creep1, shows a goal key, and starts
 * the lose and win checks. Lose comes 3 seconds after the base lose check ends. On a win, the
 * monsters are moved right, cinematic mode is turned on and a neutral Atara appears. The hero is
 * walked right until it is within 5 units of MeetingPoint, then Win is called.
 */
using UnityEngine;
using System.Collections;

internal class LevelEndless03scenario : NativeScenario
{
	public Node HeroSpawn, MeetingPoint, MeetingPoint1, MeetingPoint2, MonsterSpawn, MonsterSpawn1, MonsterSpawn2, MonsterSpawn3, MonsterSpawn4, MonsterSpawn5, MonsterSpawn6, MonsterSpawn7, MonsterSpawn8, MonsterSpawn9;
	public AudioClip helloSound;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		// Creep1 has no yield before its spawns, so the eagles exist before SetGoal runs.
		StartCoroutine(Creep1());
		The.ui.SetGoal("tut_step_07R_goa_02");
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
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


		The.ui.SetCinematicMode(true);

		Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2, true);
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		// The loop exits at once if hero is null and otherwise steps right one frame at a time.
		while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, MeetingPoint.transform.position) > 5f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		yield return new WaitForSeconds(2f);
		Win();
	}
	IEnumerator Creep1()
	{
		Spawn(MonsterKind.EagleSmall, Player.Computer, MonsterSpawn7, true);
		Spawn(MonsterKind.EagleSmall, Player.Computer, MonsterSpawn8, true);
		Spawn(MonsterKind.EagleSmall, Player.Computer, MonsterSpawn9, true);
		yield break;
	}
}
