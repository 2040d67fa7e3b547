/*
 * Runs a level script: spawns the human hero, plays a two-line intro under cinematic mode, then
 * spawns three small Computer scorpions, while separate lose and win coroutines wait in parallel.
 * On the win path a neutral Atara appears at MeetingPoint2 and the hero is walked right before the
 * closing dialog and Win.
 */
using UnityEngine;
using System.Collections;

class Level24scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MeetingPoint;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterSpawn5;
	public Node MonsterSpawn6;
	public Node MonsterSpawn7;
	public Node MonsterSpawn8;
	public Node MonsterSpawn9;
	public Node MeetingPoint1;
	public Node MeetingPoint2;

	public AudioClip helloSound;
	protected override void StartScenario()
	{
		SpawnHero( Player.Human, HeroSpawn );
		StartCoroutine(MainScenario());

		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario()
	{
		// block
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(1.5f);
		yield return // Hi
			StartCoroutine(ShowDialogsList(0.5f,
				new DialogConfig(hero, "hum_mis_24_in_01_vince", 3.0f, null, "start"),
				new DialogConfig(hero, "hum_mis_24_in_02_vince", 2.5f, null, "start")
				));
		// Started without yield, so the scorpions appear at once and the cinematic still unlocks
		// one second later.
		StartCoroutine(Creep1());
		yield return new WaitForSeconds(1.0f);
		// unlock
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
	}
	
	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3);
		Lose();
	}
	IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();
		PreWin();
		MoveAllMonstersToRight();
		The.ui.SetCinematicMode(true);
		Monster Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2, true);
		GameLogic.CollectAllResources();
		yield return new WaitForSeconds(1.5f);
		// Steps the hero right one frame at a time until within 5 units of MeetingPoint; a null
		// hero also ends the loop so it cannot spin forever.
		while (hero != null && Vector3.Distance(hero.transform.position, MeetingPoint.transform.position) > 5f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		yield return StartCoroutine(ShowDialogsList(0.5f,
			new DialogConfig(Atara1, "hum_mis_24_ou_01_atara", 1.5f, null, "start"),
			new DialogConfig(hero, "hum_mis_24_ou_02_vince", 1.5f, null, "start")
			));
		yield return new WaitForSeconds(1.0f);
		
		Win();
	}

	IEnumerator Creep1()
	{
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn8, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn9, true);
		yield break;
	}
}
