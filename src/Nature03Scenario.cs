/*
 * Runs a level where three neutral small eagles wait behind a cage and a ComputerAlly squad stands
 * guard. TrapedUnits and Creep1 start at once, alongside the intro, so the eagles spawn in the
 * same frame as the hero, before the cinematic unlocks. After the hero reaches MeetingPoint and
 * two lines play, the cage goes to ComputerAlly. Once the cage is destroyed, the eagles join as
 * HumanAlly and follow the hero.
 */
using UnityEngine;
using System.Collections;

class Nature03Scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node SpawnPoint;
	public Node MeetingPoint;
	public Node MeetingPoint2;
	public Node SpawnPoint1;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node SpawnPoint5;
	public Node SpawnPoint6;
	public Node MeetingPoint1;
	public BuildingSpawn CageSlot1;

	public AudioClip helloSound;
	
	protected override void StartScenario()
	{
		SpawnHero( Player.Human, HeroSpawn );
		StartCoroutine(MainScenario());
		StartCoroutine(TrapedUnits());
		StartCoroutine(Creep1());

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
				new DialogConfig(hero, "nature_mis_3_in_1_atara", 3.5f, null, "start")
				));
		
		yield return new WaitForSeconds(0.5f);
		// unlock
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
	}
	
	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		// Cinematic mode turns on before the 3 second pause that precedes Lose.
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(3);
		Lose();
	}
	IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();
		PreWin();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
			new DialogConfig(hero, "nature_mis_3_ou_1_atara", 2.5f, null, "end")
			));
		yield return new WaitForSeconds(0.5f);
		Win();
	}

	IEnumerator TrapedUnits()
	{
		// Neutral until the arrival dialogs finish; the same building is then given to
		// ComputerAlly and waited on for destruction.
		CageSlot1.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.Neutral);
		Monster ex1 = Spawn(MonsterKind.EagleSmall, Player.Neutral, SpawnPoint, true);
		Monster ex2 = Spawn(MonsterKind.EagleSmall, Player.Neutral, SpawnPoint1, true);
		Monster ex3 = Spawn(MonsterKind.EagleSmall, Player.Neutral, SpawnPoint2, true);
		// The eagles track the hero, which SpawnHero has already created in StartScenario before
		// this coroutine starts.
		ex1.StartLookAtTarget(hero.attackable);
		ex2.StartLookAtTarget(hero.attackable);
		ex3.StartLookAtTarget(hero.attackable);

		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 10f));
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_3_ig_1_atara", 3, null, null), false);
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_3_ig_2_atara", 4.5f, null, null), false);
		CageSlot1.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.ComputerAlly);
		yield return StartCoroutine(WaitForBuildingDestructedAtSlot(CageSlot1));
		ex1.SetPlayer(The.Players.HumanAlly);
		ex2.SetPlayer(The.Players.HumanAlly);
		ex3.SetPlayer(The.Players.HumanAlly);
		// Followers are spaced with second arguments 2, 3.5 and 5.
		ex1.Follow(hero.graphTraveler, 2);
		ex2.Follow(hero.graphTraveler, 3.5f);
		ex3.Follow(hero.graphTraveler, 5);
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_3_ig_3_atara", 2.5f, null, null), false);
	}

	IEnumerator Creep1()
	{
		Monster Cr1 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3, true);
		Monster Cr2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
		Monster Cr3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);
		Monster Cr4 = Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint6, true);
		// Cr4, the SawMachine, is the look-at target and, unlike Cr1, is among the units sent left
		// once the Cr1 wait ends.
		Cr1.StartLookAtTarget(Cr4.attackable);
		Cr2.StartLookAtTarget(Cr4.attackable);
		Cr3.StartLookAtTarget(Cr4.attackable);
		yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
		// Uses the StartMove helper with the monster as argument rather than the monster's own
		// StartMove with a flag.
		StartMove(Cr2, GraphDirection.Left);
		StartMove(Cr3, GraphDirection.Left);
		StartMove(Cr4, GraphDirection.Left);
	}
}
