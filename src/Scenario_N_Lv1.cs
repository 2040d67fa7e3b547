/*
 * Holds two level scripts. The first is a comic that plays five frames of page 0 with timed waits
 * before finishing. The second is a scenario where three neutral elf archers sit in a cage guarded
 * by three ComputerAlly units whose AI is held off. The guards' AI comes back through whichever of
 * two waits ends first: the Cr1 health wait in Creep1 or the hero-with-Hammer check in Distance.
 * Freeing the cage turns the archers HumanAlly and sends them right.
 */
using UnityEngine;
using System.Collections;

public class Nature01Comixx : Comix
{
	protected override void StartLevelComix()
	{
		StartCoroutine(StartLevel01Comix());
	}
	
	IEnumerator StartLevel01Comix()
	{
		// 02_01
		yield return StartCoroutine(ShowPage(0, 0.6f));
		// Each frame is shown then held by WaitForPage for 2 seconds; the last frame is held 7
		// seconds before Finish.
		yield return StartCoroutine(ShowFrame(0, new Vector2(-2000f, 775f), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(WaitForPage(2.0f, string.Empty));
		
		yield return StartCoroutine(ShowFrame(1, new Vector2(2263f, 775f), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(WaitForPage(2.0f, string.Empty));
		
		yield return StartCoroutine(ShowFrame(2, new Vector2(-1031f, -1882f), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(WaitForPage(2.0f, string.Empty));
		
		yield return StartCoroutine(ShowFrame(3, new Vector2(1031f, 768f), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(WaitForPage(2.0f, string.Empty));
		
		// Frame 4 reuses frame 2's position vector.
		yield return StartCoroutine(ShowFrame(4, new Vector2(-1031f, -1882f), false, 0f, 1f, 0.6f));
		yield return StartCoroutine(WaitForPage(7.0f, string.Empty));
		
		Finish();
	}
}

class Nature01Scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node SpawnPoint;
	public Node SpawnPoint1;
	public Node SpawnPoint2;
	public Node SpawnPoint3;
	public Node SpawnPoint4;
	public Node SpawnPoint5;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public BuildingSpawn CageSlot;
	public AudioClip helloSound;
	/// <summary>
	/// Public so Distance, a separate coroutine, can reach the guards Creep1 spawns.
	/// </summary>
	public Monster Cr1;
	public Monster Cr2;
	public Monster Cr3;
	
	protected override void StartScenario()
	{
		SpawnHero( Player.Human, HeroSpawn );
		StartCoroutine(MainScenario());
		// TrapedUnits must start before Creep1: it spawns the archers before its first yield, and
		// Creep1 looks one up with FindAnyMonster straight away.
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
				new DialogConfig(hero, "nature_mis_1_in_1_atara", 4.5f, null, "start"),
				new DialogConfig(hero, "nature_mis_1_in_2_atara", 4.5f, null, "start")
				));
		yield return new WaitForSeconds(0.5f);
		// unlock
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
	}

	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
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
			new DialogConfig(hero, "nature_mis_1_ou_1_atara", 3.5f, null, "end")
			));
		yield return new WaitForSeconds(1.5f);
		Win();
	}

	IEnumerator TrapedUnits()
	{
		// The cage is held Neutral until the archer's line plays, then handed to ComputerAlly and
		// waited on.
		CageSlot.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.Neutral);
		Monster Archer = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint, true);
		Monster Archer2 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint1, true);
		Monster Archer3 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint2, true);
		yield return StartCoroutine(WaitForHeroAppearsAt(SpawnPoint, 10f));
		yield return StartCoroutine(ShowDialogsList(0.5f,
			new DialogConfig(Archer, "nature_mis_1_ig_1_archer", 2.5f, null, "trap")
			));
		
		CageSlot.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.ComputerAlly);
		yield return StartCoroutine(WaitForBuildingDestructedAtSlot(CageSlot));
		Archer.SetPlayer(The.Players.HumanAlly);
		Archer2.SetPlayer(The.Players.HumanAlly);
		Archer3.SetPlayer(The.Players.HumanAlly);
		// Released archers are sent right, the same direction MoveAllMonstersToRight uses on the
		// win path.
		Archer.StartMove(GraphDirection.Right, true);
		Archer2.StartMove(GraphDirection.Right, true);
		Archer3.StartMove(GraphDirection.Right, true);

		yield return ShowDialog(new DialogConfig(hero, "nature_mis_1_ig_3_atara", 3, null, null), false);
		yield return ShowDialog(new DialogConfig(Archer3, "nature_mis_1_ig_4_archer", 2.5f, null, null), false);
	}

	IEnumerator Creep1()
	{
		Cr1 = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3, true);
		// Each guard's AI is disabled right after spawn and re-enabled in Creep1 or Distance.
		Cr1.ai.Disable();
		Cr2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
		Cr2.ai.Disable();
		Cr3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);
		Cr3.ai.Disable();
		Monster Archer = The.gameLogic.FindAnyMonster(Player.Neutral, MonsterKind.ElfArcher);
		Cr1.StartLookAtTarget(Archer.attackable);
		Cr2.StartLookAtTarget(Archer.attackable);
		Cr3.StartLookAtTarget(Archer.attackable);
		// Runs in parallel with the Cr1 wait below; both re-enable all three AIs, so whichever
		// finishes first frees the guards and the later one repeats the Enable calls.
		StartCoroutine(Distance());
		yield return StartCoroutine(WaitForUnitHpLessPercent(Cr1.attackable, 0.99f));
		Cr1.ai.Enable();
		Cr2.ai.Enable();
		Cr3.ai.Enable();
	}
	IEnumerator Distance()
	{
		// Ends when WaitForHeroAppearsWith, given MonsterKind.Hammer and 3, completes; it does not
		// stop if Creep1's wait ends first.
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Hammer, 3f));
		Cr1.ai.Enable();
		Cr2.ai.Enable();
		Cr3.ai.Enable();
	}
}
