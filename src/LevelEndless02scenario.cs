/*
 * Spawns the hero and three computer ElfArcher units at MonsterSpawn7 to 9, shows a goal key, and
 * starts the lose and win checks. Lose comes 3 seconds after the base lose check ends. On a win,
 * the monsters are moved right, cinematic mode is turned on, a neutral Atara is spawned at
 * MeetingPoint2 and resources are collected. The hero is walked toward MeetingPoint, and Win is
 * called 2 seconds later.
 */
using UnityEngine;
using System.Collections;

internal class LevelEndless02scenario : NativeScenario
{
	public Node HeroSpawn, MeetingPoint, MeetingPoint1, MeetingPoint2, MonsterSpawn, MonsterSpawn1, MonsterSpawn2, MonsterSpawn3, MonsterSpawn4, MonsterSpawn5, MonsterSpawn6, MonsterSpawn7, MonsterSpawn8, MonsterSpawn9;
	public AudioClip helloSound;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
        // MonsterSpawn
		Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn7, true);
		Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn8, true);
		Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn9, true);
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
        // Each pass moves the hero one frame's step right and yields a frame; the loop ends when
        // hero is null or within 5 units of MeetingPoint.
        while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, MeetingPoint.transform.position) > 5f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        Win();
    }
}
