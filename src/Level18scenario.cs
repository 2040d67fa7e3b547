/*
 * Runs one level as coroutines that StartScenario launches together: an intro cutscene, an enemy
 * patrol setup, and watchers that end the level on a loss or a win. The patrol coroutine spawns
 * two boss archers with escorts that follow them, then starts a four-step loop that walks the
 * Archer field back and forth between MeetingPoint and MeetingPoint1 while it lives. Archer's AI
 * stays off until the hero comes near with it or it takes damage, whichever comes first. On a win,
 * remaining monsters are sent right, resources are collected, an outro line plays and Win is
 * called.
 */
using System.Collections;
using UnityEngine;

internal class Level18scenario : NativeScenario
{	
	public Node HeroSpawn;	
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;	
	public Node MonsterEndPoint;
	public Node MonsterEndPoint1;
	public Node MonsterEndPoint2;
	public BuildingSpawn Boiler;

	public AudioClip helloSound;

	/// <summary>
	/// Archer is read by ArcherHP and every patrol step, so Patrols must assign it before starting
	/// those coroutines, which it does on its first line.
	/// </summary>
	Monster Archer;
	Monster Archer1;
	protected override void StartScenario ()
	{
		SpawnHero(Player.Human, HeroSpawn);
		// The four coroutines run side by side, so the patrol spawns happen while the intro dialog
		// is still on screen.
		StartCoroutine(MainScenario());
		StartCoroutine(Patrols());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true);
		
		yield return new WaitForSeconds(1.0f);		
		// The camera is pinned on the boiler for the opening line, then handed back to the hero
		// once the dialog ends.
		The.ui.CameraFollow(Boiler.transform, 25);
		The.ui.LockCamera();
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                        new DialogConfig(hero, "hum_mis_18_in_01_vince", 3f, null, "start")));
		The.ui.UnlockCamera();
		The.ui.CameraFollow(hero.transform, 35f, 0);
		The.ui.SetCinematicMode(false);
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_18_ig_01_vince", 2.5f));
		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	private IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		yield return new WaitForSeconds(3.0f);
		Lose();
	}

	private IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();

		PreWin();
		MoveAllMonstersToRight();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();

		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(
			0.5f,
			new DialogConfig(hero, "hum_mis_18_ou_01_vince", 2.5f, null, "end")
			));
		
		yield return new WaitForSeconds(1.5f);

		The.ui.ClearGoal();
		Win();
	}

	private IEnumerator Patrols()
	{	
		Archer = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn, true);
		// With its AI off, the archer only walks the scripted route; ArcherHP and the end of
		// Patrols are the two places that turn it back on.
		Archer.ai.Disable();
		Archer.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(2.0f);
		
		Monster Mastadont1 = Spawn(MonsterKind.Mastadont, Player.Computer, this.MonsterSpawn, true);		
		// Escorts differ only in what they follow and the number passed to Follow; Mastadont1,
		// Archer3 and Mastadont2 trail Archer, the others trail Archer1.
		Mastadont1.Follow(Archer.graphTraveler,4f);
		
		Archer1 = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn1, true);
		Archer1.StopMove();
		
		Monster Mastadont0 = Spawn(MonsterKind.Mastadont, Player.Computer, this.MonsterSpawn, false);		
		Mastadont0.Follow(Archer1.graphTraveler,4f);
		
		yield return new WaitForSeconds(5.0f);	
		
		Monster Archer2 = Spawn(MonsterKind.ElfArcher, Player.Computer, this.MonsterSpawn, true);
		Archer2.Follow(Archer1.graphTraveler,3f);
		
		yield return new WaitForSeconds(1.0f);
		
		Monster Archer3 = Spawn(MonsterKind.ElfArcher, Player.Computer, this.MonsterSpawn, true);
		Archer3.Follow(Archer.graphTraveler,  2f);
		
		yield return new WaitForSeconds(0.5f);
		
		Monster Archer4 = Spawn(MonsterKind.ElfArcher, Player.Computer, this.MonsterSpawn, true);
		Archer4.Follow(Archer1.graphTraveler,2f);
		
		yield return new WaitForSeconds(1.0f);
		
		Monster Mastadont2 = Spawn(MonsterKind.Mastadont, Player.Computer, this.MonsterSpawn, true);
		Mastadont2.Follow(Archer.graphTraveler, 7f);		
		// Neither coroutine is waited on, so the patrol loop and the damage check run alongside
		// the proximity wait below.
		StartCoroutine(PatroleStep1());
		StartCoroutine(ArcherHP());
		// Whichever of this wait and ArcherHP finishes first enables the AI; the later call
		// enables it again.
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.ElfArcherBoss,6f));
		Archer.ai.Enable();
	}

	private IEnumerator ArcherHP()
	{
		// Resumes once the archer's health drops under the 0.99 threshold, so even a light first
		// hit wakes its AI.
		yield return StartCoroutine(WaitForUnitHpLessPercent(Archer.attackable,0.99f));
		Archer.ai.Enable();
	}

	/// <summary>
	/// Steps 1 to 4 form a loop: wait for arrival at MeetingPoint, pause 3 s, head for
	/// MeetingPoint1, wait for arrival there, pause 3 s, head back, repeat. Each step first checks
	/// Archer.IsAlive, and once the archer is dead no next step is started, which ends the cycle.
	/// Steps are started by method-name string, so renaming any of them breaks the chain.
	/// </summary>
	private IEnumerator PatroleStep1()
	{
		if (Archer.IsAlive()){
			yield return StartCoroutine(WaitForUnitAppearsAt(Archer, MeetingPoint, 3f));		
			yield return new WaitForSeconds(3.0f);
			StartCoroutine("PatroleStep2");
		} else {
			StopCoroutine("PatroleStep1");
		};	
	}

	private IEnumerator PatroleStep2()
	{
		if (Archer.IsAlive()){
		Archer.SetTargetNode(MeetingPoint1);
		StartCoroutine("PatroleStep3");
		yield break;
		} else {
			StopCoroutine("PatroleStep2");
		};	
	}
	
	private IEnumerator PatroleStep3()
	{
		if (Archer.IsAlive()){
		yield return StartCoroutine(WaitForUnitAppearsAt(Archer, MeetingPoint1, 3f));
		yield return new WaitForSeconds(3.0f);
		StartCoroutine("PatroleStep4");
		} else {
			StopCoroutine("PatroleStep3");
		};
	}
	
	private IEnumerator PatroleStep4()
	{
		if (Archer.IsAlive()){
		Archer.SetTargetNode(MeetingPoint);
		StartCoroutine("PatroleStep1");
		yield break;
		} else {
			StopCoroutine("PatroleStep4");
		};
	}
}
