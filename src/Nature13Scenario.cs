/*
 * Runs one mission. StartScenario spawns the human hero, then starts five coroutines in the same
 * frame that run side by side: an intro cutscene, two that place ComputerAlly units once, and
 * separate lose and win watchers. The lose and win watchers each block on the base class's default
 * condition, then play a short cinematic and end the mission with Lose or Win. The coroutines
 * share only the hero and the Node fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


class Nature13Scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node SpawnPoint;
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
	public Node SpawnPoint14;
	public Node SpawnPoint15;
	public Node SpawnPoint16;
	public Node SpawnPoint17;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;

	public AudioClip helloSound;

	/// <summary>
	/// The hero is spawned before any coroutine starts because MainScenario and WinCondition pass
	/// hero into their dialogs. None of the coroutines waits for another, so all units are placed
	/// while the intro is still playing.
	/// </summary>
	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);

		StartCoroutine(MainScenario());

		StartCoroutine(Creep1());
		StartCoroutine(Creep2());

		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(1.5f);
		// Yielding on StartCoroutine holds this coroutine until the whole dialog list has
		// finished. Cinematic mode is therefore on for 1.5 s, then the dialog, then 0.5 s more,
		// and only after that is the goal shown.
		yield return StartCoroutine(ShowDialogsList(0.5f,
		  new DialogConfig(hero, "nature_mis_13_in_1_atara", 4.5f, null, "start")));

		yield return new WaitForSeconds(0.5f);
		The.ui.SetCinematicMode(false);

		The.ui.SetGoal("tut_step_07R_goa_02");

	}

	IEnumerator LoseCondition()
	{
		// Ends the mission only after the default lose condition completes, with 3 s of cinematic
		// mode before Lose.
		yield return StartCoroutine(DefaultLoseCondition());

		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(3f);
		Lose();
	}

	IEnumerator WinCondition()
	{
		// The enumerator is yielded directly rather than through StartCoroutine; Unity still runs
		// it as a nested step and resumes here when it ends.
		yield return DefaultWinCondition();
		// PreWin, resource collection and moving all monsters right all happen before the outro
		// dialog, so they run while the camera is in cinematic mode.
		PreWin();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		  new DialogConfig(hero, "nature_mis_13_ou_1_atara", 3.5f, null, "end")));

		yield return new WaitForSeconds(2f);
		Win();
	}

	IEnumerator Creep1()
	{
		// Places five CannonSmall units, one on each node from SpawnPoint to SpawnPoint4. Each
		// unit then gets the same three calls in the same order: SetSimpleAi, AllowMove = false,
		// Enable.
		Monster katyusha1 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint);

		Monster katyusha2 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint1);
		Monster katyusha3 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint2);

		Monster katyusha4 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint3);
		Monster katyusha5 = Spawn(MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint4);

		katyusha1.SetSimpleAi();
		katyusha1.ai.AllowMove = false;
		katyusha1.ai.Enable();

		katyusha2.SetSimpleAi();
		katyusha2.ai.AllowMove = false;
		katyusha2.ai.Enable();

		katyusha3.SetSimpleAi();
		katyusha3.ai.AllowMove = false;
		katyusha3.ai.Enable();

		katyusha4.SetSimpleAi();
		katyusha4.ai.AllowMove = false;
		katyusha4.ai.Enable();

		katyusha5.SetSimpleAi();
		katyusha5.ai.AllowMove = false;
		katyusha5.ai.Enable();

		// All the work happens in the first step; the yield break is what makes this method an
		// iterator, so it can be started like the others.
		yield break;
	}

	IEnumerator Creep2()
	{
		// Places 10 Hammers and then 10 RevoGirls, 20 units in all. SpawnPoint and SpawnPoint1
		// each get two Hammers and share their nodes with the cannons from Creep1.
		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);

		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);

		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);

		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint5, true);

		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3, true);
		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint6, true);

		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4, true);
		Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint7, true);

		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint8, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint9, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint10, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint11, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint12, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint13, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint14, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint15, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint16, true);
		Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint17, true);

		yield break;
	}
}
