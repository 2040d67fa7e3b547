/*
 * Runs a level with no scripted approach. StartScenario spawns the hero and starts four coroutines
 * in the same frame. MainScenario shows a short intro and then spawns two archers, and the win and
 * lose watchers run in parallel from the start, including during the intro. MastaCreeps spawns
 * three groups, each a leader followed by three units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level08scenario : Tutorial
{
    public Slot NatureMain;
    public Node HeroSpawn;
	public Node SpawnPoint;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node SpawnPoint5;
	public Node MastaSpawn1;
	public Node MastaSpawn2;
	public Node MastaSpawn3;
	public Node MastaSpawn4;
	public Node MastaSpawn5;
	public Node MastaSpawn6;
    public AudioClip helloSound;
	public AudioClip DragonCall;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);

        // Unity runs each coroutine synchronously up to its first yield, so MastaCreeps' spawns
        // happen before StartScenario returns.
        StartCoroutine(MainScenario());
		StartCoroutine(WinCondition());
		StartCoroutine(LoseCondition1());
		StartCoroutine(MastaCreeps());
    }

    IEnumerator MainScenario()
    {
		The.ui.SetCinematicMode(true, false, null);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		        new DialogConfig(NativeScenario.hero, "hum_mis_08_in_01_vince", 4f, null, "start")
		    )
		);

		yield return new WaitForSeconds(0.5f);

		The.ui.SetCinematicMode(false, false, null);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// The two archers appear only after the intro dialog and the return to normal play.
		this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.SpawnPoint4, true);
		this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.SpawnPoint5, true);


		// After 65 seconds, starts the upgrade-tier hint with the same goal key.
		yield return new WaitForSeconds(65);
		this.StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
    }
	IEnumerator LoseCondition1()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(true, false, null);
		// The goal text is cleared before the 3-second pause that leads into Lose.
		The.ui.ClearGoal();

		yield return new WaitForSeconds(3f);

		Lose();

	}

	IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();

		PreWin();

		The.ui.SetCinematicMode(true, false, null);
		// Resources are collected and the goal is cleared before the outro dialog plays.
		GameLogic.CollectAllResources();
		The.ui.ClearGoal();
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(1.5f);




		yield return ShowDialog(new DialogConfig(NativeScenario.hero,
		                "hum_mis_08_ou_01_vince", 3.5f), false
		);
		yield return new WaitForSeconds(2f);

		Win();
	}

	IEnumerator MastaCreeps()
	{

	    // Each group's leader is spawned with true as the last argument and its followers with
	    // false. The followers then attach to the leader's graphTraveler with the values 3, 1 and
	    // 5.
	    Monster ArcherY = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MastaSpawn1, true);
	    
		Monster Angry_eagle = Spawn(MonsterKind.Eagle, Player.Computer, MastaSpawn2, false);
	    Monster Master_of_death = Spawn(MonsterKind.ElfArcher, Player.Computer, MastaSpawn2, false);
	    Monster Spine_ball = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn2, false);


	    Angry_eagle.Follow(ArcherY.graphTraveler, 3);
	    Master_of_death.Follow(ArcherY.graphTraveler, 1);
	    Spine_ball.Follow(ArcherY.graphTraveler, 5);

	    // The scorpion leader shares MastaSpawn2 with the first group's followers.
	    Monster ScorpionX = Spawn(MonsterKind.Scorpion, Player.Computer, MastaSpawn2, true);
	    
		Monster AngryScorpion1 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn3, false);
		Monster AngryScorpion2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn5, false);
	    Monster AngryScorpion3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, MastaSpawn5, false);
	    
	    AngryScorpion1.Follow(ScorpionX.graphTraveler, 3);
	    AngryScorpion2.Follow(ScorpionX.graphTraveler, 1);
	    AngryScorpion3.Follow(ScorpionX.graphTraveler, 5);

		// This leader is an EntSmall, and its three followers are MastadontSmall.
		Monster MastadontX = Spawn(MonsterKind.EntSmall, Player.Computer, MastaSpawn4, true);

	    Monster SonMastadont1 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn5, false);
		Monster SonMastadont2 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn6, false);
	    Monster SonMastadont3 = Spawn(MonsterKind.MastadontSmall, Player.Computer, MastaSpawn6, false);
	    
	    SonMastadont1.Follow(MastadontX.graphTraveler, 3);
	    SonMastadont2.Follow(MastadontX.graphTraveler, 1);
	    SonMastadont3.Follow(MastadontX.graphTraveler, 5);

	    // All spawning is done in the first step, so the coroutine ends at once.
	    yield break;
    }
}
