/*
 * Runs an arena level: the hero and ten computer monsters are spawned at start, a goal key is
 * shown, and win and lose checks run as parallel coroutines. On a win, the monsters are moved
 * right and cinematic mode is turned on. A neutral Atara appears and resources are collected. The
 * hero is then walked right each frame until it is near MeetingPoint.
 */
using UnityEngine;
using System.Collections;

internal class LevelEndless01scenario : NativeScenario
{
	public Node HeroSpawn, MeetingPoint, MeetingPoint1, MeetingPoint2, MonsterSpawn, MonsterSpawn1, MonsterSpawn2, MonsterSpawn3, MonsterSpawn4, MonsterSpawn5, MonsterSpawn6, MonsterSpawn7, MonsterSpawn8, MonsterSpawn9;
	public AudioClip helloSound;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);

        // MonsterSpawn
        Spawn(MonsterKind.MastadontSmall, Player.Computer, this.MonsterSpawn, true);
		// Together with the call above, seven MastadontSmall units fill MonsterSpawn to
		// MonsterSpawn6 and three ScorpionSmall units fill MonsterSpawn7 to 9; each call passes
		// true as the fourth argument.
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn1, true);
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn2, true);
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn3, true);
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn4, true);
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn5, true);
		Spawn(MonsterKind.MastadontSmall, Player.Computer, MonsterSpawn6, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn8, true);
		Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn9, true);

		The.ui.SetGoal("tut_step_07R_goa_02");
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

    

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        // Lose comes 3 seconds after the base lose check ends.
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
        // The null test is checked first, so when hero is null the loop exits without reading its
        // transform. Otherwise a hero 12 units away keeps stepping right, one frame per step,
        // until the distance is 5 or less.
        while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, MeetingPoint.transform.position) > 5f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        Win();
    }
}
