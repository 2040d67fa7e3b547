/*
 * Runs a level with two caged groups and two ComputerAlly squads. After the intro, TrapedUnits and
 * TrapedUnits2 start before Creep1 and Creep2, and that order matters. TrapedUnits assigns the
 * shared field ex before its first yield, and the other three read ex.attackable as soon as they
 * start. The large captive is freed when CageSlot1 falls and the three small ones when CageSlot2
 * falls, each group switching to HumanAlly. Lose and win coroutines run alongside, each ending the
 * level after a short cinematic pause.
 */
using UnityEngine;
using System.Collections;

class Nature02Scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node SpawnPoint;
	public Node MeetingPoint;
	public Node MeetingPoint2;
	public Node MeetingPoint1;
	public Node SpawnPoint1;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node SpawnPoint5;
	public Node SpawnPoint6;
	public Node SpawnPoint7;
	public Node SpawnPoint8;
	public Node SpawnPoint9;
	public Node SpawnPoint10;
	public Node SpawnPoint11;
	public Node SpawnPoint12;
	public Node SpawnPoint13;
	public BuildingSpawn CageSlot1;
	public BuildingSpawn CageSlot2;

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
				new DialogConfig(hero, "nature_mis_2_in_1_atara", 3.5f, null, "start")
				));
		
		yield return new WaitForSeconds(0.5f);
		// unlock
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		StartCoroutine(TrapedUnits());
		StartCoroutine(TrapedUnits2());
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(Creep1());
		StartCoroutine(Creep2());
	}
	
	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		// Cinematic mode switches on before the 3 second pause that precedes Lose.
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
			new DialogConfig(hero, "nature_mis_2_ou_1_atara", 2.5f, null, "end"),
			new DialogConfig(hero, "nature_mis_2_ou_2_atara", 4f, null, "end")
			));
		yield return new WaitForSeconds(0.5f);
		Win();
	}

	/// <summary>
	/// Large captive set by TrapedUnits and read by TrapedUnits2, Creep1 and Creep2 as their
	/// look-at or follow target.
	/// </summary>
	Monster ex;

	IEnumerator TrapedUnits()
	{
		// Both slot buildings start Neutral and are handed to ComputerAlly at different points:
		// the MeetingPoint one after the arrival dialogs, the SpawnPoint10 one only after ex has
		// been released.
		MeetingPoint.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.Neutral);
		SpawnPoint10.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.Neutral);
		ex = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnPoint, true);
		ex.StartLookAtTarget(hero.attackable);
		// Blocks until WaitForHeroAppearsAt, given MeetingPoint and 9, completes; neither dialog
		// below plays before that.
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 9f));
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_2_ig_1_atara", 3, null, null), false);
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_2_ig_2_atara", 2.5f, null, null), false);
		MeetingPoint.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.ComputerAlly);
		yield return StartCoroutine(WaitForBuildingDestructedAtSlot(CageSlot1));
		ex.SetPlayer(The.Players.HumanAlly);
		ex.StartMove(GraphDirection.Right, true);
		
		yield return ShowDialog(new DialogConfig(hero, "nature_mis_2_ig_3_atara", 3, null, null), false);
		SpawnPoint10.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.ComputerAlly);
	}

	IEnumerator TrapedUnits2()
	{
		Monster ex1 = Spawn(MonsterKind.MastadontSmall, Player.Neutral, SpawnPoint1, true);
		Monster ex2 = Spawn(MonsterKind.MastadontSmall, Player.Neutral, SpawnPoint2, true);
		Monster ex3 = Spawn(MonsterKind.MastadontSmall, Player.Neutral, SpawnPoint3, true);
		ex1.StartLookAtTarget(ex.attackable);
		ex2.StartLookAtTarget(ex.attackable);
		ex3.StartLookAtTarget(ex.attackable);
		yield return StartCoroutine(WaitForBuildingDestructedAtSlot(CageSlot2));
		ex1.SetPlayer(The.Players.HumanAlly);
		ex2.SetPlayer(The.Players.HumanAlly);
		ex3.SetPlayer(The.Players.HumanAlly);
		// Checked once, at the moment CageSlot2 falls: the followers keep whichever leader is
		// chosen here even if ex dies later.
		if (ex.IsAlive())
		{
			// Each follower gets a distinct second argument, 1.5, 2.5 and 3.5, rising by one per
			// unit.
			ex1.Follow(ex.graphTraveler, 1.5f);
			ex2.Follow(ex.graphTraveler, 2.5f);
			ex3.Follow(ex.graphTraveler, 3.5f);
		}
		else
		{
			ex1.Follow(hero.graphTraveler, 1.5f);
			ex2.Follow(hero.graphTraveler, 2.5f);
			ex3.Follow(hero.graphTraveler, 3.5f);
		}
	}
	
	IEnumerator Creep1()
	{
		Monster Cr1 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4, true);
		Monster Cr2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);
		Monster Cr3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6, true);
		Cr1.StartLookAtTarget(ex.attackable);
		Cr2.StartLookAtTarget(ex.attackable);
		Cr3.StartLookAtTarget(ex.attackable);
		// Keyed to Cr1 alone: damage to Cr2 or Cr3 does not start the advance, and Cr1 itself is
		// never sent left here.
		yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
		Cr2.StartMove(GraphDirection.Left, true);
		Cr3.StartMove(GraphDirection.Left, true);
	}

	IEnumerator Creep2()
	{
		Monster Cr4 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint7, true);
		Monster Cr5 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint8, true);
		Monster Cr6 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint9, true);
		Monster Cr7 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint10, true);
		Monster Cr8 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint11, true);
		Monster Cr9 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint12, true);
		Monster Cr10 = Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint13, true);
		// Cr7 is the shared look-at target and stands on SpawnPoint10, the node whose slot
		// building TrapedUnits turns over; Cr10 gets no target.
		Cr4.StartLookAtTarget(Cr7.attackable);
		Cr5.StartLookAtTarget(Cr7.attackable);
		Cr6.StartLookAtTarget(Cr7.attackable);
		Cr8.StartLookAtTarget(Cr7.attackable);
		Cr9.StartLookAtTarget(Cr7.attackable);
		// Only Cr4's health releases the group; Cr4 and Cr10 get no move order, while the other
		// five head left.
		yield return StartCoroutine(WaitForUnitHpLessPercent(Cr4.attackable, 0.99f));
		Cr5.StartMove(GraphDirection.Left, true);
		Cr6.StartMove(GraphDirection.Left, true);
		Cr7.StartMove(GraphDirection.Left, true);
		Cr8.StartMove(GraphDirection.Left, true);
		Cr9.StartMove(GraphDirection.Left, true);
	}
}
