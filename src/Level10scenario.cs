/*
 * Scripts a level as concurrent Unity coroutines started from StartScenario: an intro and goal
 * sequence, two escorted squads, and watchers for losing and winning. Each squad is spawned
 * shrunk, invulnerable and with hidden health bars. Its members are chained by Follow behind a
 * leader that walks to a meeting node. Per-unit watcher coroutines restore each unit as it passes
 * a checkpoint node and clear its invulnerability five seconds later. Squad two starts only after
 * the hero reaches MeetingPoint2. Once the default win condition is met, human reinforcements
 * spawn at LastPoint2 and computer units at LastPoint while the hero is walked by script until Win
 * is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level10scenario : NativeScenario
{
	public Node HeroSpawn;
	public Node CaneraPoint;
	/// <summary>
	/// Destination of squad one's leader; each member is also sent here on its own for five seconds
	/// after passing MeetingPoint1.
	/// </summary>
	public Node MeetingPoint;
	/// <summary>
	/// Checkpoint at which squad one's watcher coroutines restore each unit.
	/// </summary>
	public Node MeetingPoint1;
	/// <summary>
	/// The hero reaching this node starts squad two.
	/// </summary>
	public Node MeetingPoint2;
	/// <summary>
	/// Checkpoint for squad two's watcher coroutines.
	/// </summary>
	public Node MeetingPoint3;
	/// <summary>
	/// Destination of squad two's leader and, for five seconds, of each detached member.
	/// </summary>
	public Node MeetingPoint4;
	/// <summary>
	/// Squad one spawns here; squad two spawns at MonsterSpawn1.
	/// </summary>
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	/// <summary>
	/// Spawn point of the computer's final wave, and the point from which the hero's scripted walk
	/// distances are measured.
	/// </summary>
	public Node LastPoint;
	/// <summary>
	/// Spawn point of the human reinforcements in LastPush.
	/// </summary>
	public Node LastPoint2;
	public Node LastPoint3;
	public AudioClip helloSound;

	/// <summary>
	/// Squad one, owned by Player.ComputerAlly. SquadeOne assigns these fields and its watcher
	/// coroutines read them.
	/// </summary>
	private Monster Leader1;
	private Monster S1member3;
	private Monster S1member5;
	private Monster S1member6;
	private Monster S1member7;
	private Monster S1member8;
	private Monster S1member9;

	/// <summary>
	/// Squad two, owned by Player.Computer. SquadeTwo assigns these fields and its watchers read
	/// them.
	/// </summary>
	private Monster Leader2;
	private Monster S2member1;
	private Monster S2member4;
	private Monster S2member7;
	private Monster S2member8;
	private Monster S2member9;


	/// <summary>
	/// The four coroutines run side by side. Each runs up to its first yield inside StartCoroutine,
	/// so the hero is spawned before any of them does work.
	/// </summary>
	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(SquadeOne());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true, false);
		yield return new WaitForSeconds(1.5f);

		// Yielding the started coroutine holds cinematic mode on until the whole dialog list has
		// finished.
		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                            new DialogConfig(hero, "hum_mis_10_in_01_vince", 4.5f, null, "start", false)
		                                            ));

		The.ui.SetCinematicMode(false, false);
		The.ui.SetGoal("tut_step_07R_goa_02");

		// Cannon1 plays alongside while this coroutine waits for the hero at MeetingPoint2.
		// SquadeTwo then adds its own 2-second delay before spawning.
		StartCoroutine(Cannon1());
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint2, 2));
		StartCoroutine(SquadeTwo());
	}

	/// <summary>
	/// Starts 3 s after the goal is set. The dialog appears 0.5 s after the cannon spawns and lasts
	/// 3.5 s, ending at 4.0 s. The camera returns to the hero at 0.5 + 2.4 = 2.9 s, before that
	/// dialog ends.
	/// </summary>
	IEnumerator Cannon1()
	{
		yield return new WaitForSeconds(3);
		S1member5 = Spawn(MonsterKind.Cannon,Player.Human,null,false);
		The.Players.Human.Vision.UpdateVision(S1member5.transform, 7);
		The.ui.CameraFollow(S1member5.transform,30,0);
		The.ui.LockCamera();
		yield return new WaitForSeconds(0.5f);
		ShowDialog(new DialogConfig(S1member5, "hum_mis_10_ig_01_cannon", 3.5f, null, null, false));
		yield return new WaitForSeconds(2.4f);
		The.ui.CameraFollow(hero.transform,1,2);
		The.ui.UnlockCamera();
		yield return new WaitForSeconds(1);
		ShowDialog(new DialogConfig(hero, "hum_mis_10_ig_02_vince", 3, null, null, false));
		yield return new WaitForSeconds(2);
	}

	IEnumerator LoseCondition()
	{
		// Nothing below runs until DefaultLoseCondition's coroutine completes; then there is a
		// 3-second cinematic pause before Lose.
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(true, false);
		yield return new WaitForSeconds(3);
		Lose();
	}

	IEnumerator WinCondition()
	{
		// Everything after this waits until DefaultWinCondition has been yielded through.
		yield return DefaultWinCondition();

		PreWin();

		// The hero is made invulnerable before the two final waves start. LastPush and LastResist
		// then run at the same time, human units at LastPoint2 facing computer units at LastPoint.
		hero.attackable.SetInvul();
		StartCoroutine(LastPush());
		StartCoroutine(LastResist());
		The.ui.SetCinematicMode(true, false);

		GameLogic.CollectAllResources();
		The.ui.ClearGoal();
	}

	/// <summary>
	/// Spawns staggered human units and drives the hero one frame at a time. It ends the level
	/// either by walking the hero 160 units from LastPoint or through the timer in End.
	/// </summary>
	IEnumerator LastPush()
	{
		Spawn(MonsterKind.RevoGirl,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.RevoGirl,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.RevoGirl,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.RevoGirl,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		ShowDialog(new DialogConfig(hero, "hum_mis_10_ou_03_vince", 1.5f, null, "end", false));

		// These two loops bring the hero to about 30 units from LastPoint from either side. For
		// example, a hero 10 units away steps Left until at least 30 away, so the second loop
		// barely runs. A hero 50 away skips the first loop and steps Right until within 30.
		while (Vector3.Distance(LastPoint.transform.position, hero.transform.position) < 30)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}

		while (Vector3.Distance(LastPoint.transform.position, hero.transform.position) > 30)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		// Waves: saw machines 1 s apart, hammers 0.5 s apart, copters 2 s apart, then tanks. That
		// is 3 + 2 + 6 + 1 = 12 s of spawning before the 5-second pause.
		Spawn(MonsterKind.SawMachine,Player.Human,LastPoint2);
		yield return new WaitForSeconds(1f);
		Spawn(MonsterKind.SawMachine,Player.Human,LastPoint2);
		yield return new WaitForSeconds(1f);
		Spawn(MonsterKind.SawMachine,Player.Human,LastPoint2);
		yield return new WaitForSeconds(1f);

		Spawn(MonsterKind.Hammer,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Hammer,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Hammer,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Hammer,Player.Human,LastPoint2);
		yield return new WaitForSeconds(0.5f);

		Spawn(MonsterKind.SteamoCopter,Player.Human,LastPoint2);
		yield return new WaitForSeconds(2f);
		Spawn(MonsterKind.SteamoCopter,Player.Human,LastPoint2);
		yield return new WaitForSeconds(2f);
		Spawn(MonsterKind.SteamoCopter,Player.Human,LastPoint2);
		yield return new WaitForSeconds(2f);

		Spawn(MonsterKind.SteamTankSmall,Player.Human,LastPoint2);
		yield return new WaitForSeconds(1f);
		Spawn(MonsterKind.SteamTankSmall,Player.Human,LastPoint2);

		yield return new WaitForSeconds(5f);
		// Unlike the other ShowDialog calls, this one's result is yielded before the next dialog
		// is shown.
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_10_ou_01_vince", 3f, null, "end", false));

		ShowDialog(new DialogConfig(hero, "hum_mis_10_ou_02_vince", 1.5f, null, "end", false));

		MoveAllMonstersToLeft();
		// End is started before the final walk, so Win is reached after 6 s even if the hero has
		// not yet got 160 units from LastPoint.
		StartCoroutine(End());

		while (Vector3.Distance(LastPoint.transform.position, hero.transform.position) < 160)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		Win();
	}

	IEnumerator End()
	{
		yield return new WaitForSeconds(6);
		Win();
	}

	/// <summary>
	/// Spawns 13 computer units over 9.5 s, then 10 more, bosses included, over 7.2 s, all at
	/// LastPoint.
	/// </summary>
	IEnumerator LastResist()
	{
		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Mastadont,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.Mastadont,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.Scorpion,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Scorpion,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Scorpion,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.Scorpion,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.EagleBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.Eagle,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.Eagle,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1.5f);

		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.3f);
		Spawn(MonsterKind.ElfArcher,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.3f);
		Spawn(MonsterKind.ElfArcherBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.3f);
		Spawn(MonsterKind.ElfArcherBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.3f);
		Spawn(MonsterKind.ScorpionBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.ScorpionBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(0.5f);
		Spawn(MonsterKind.MastadontBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(2);
		Spawn(MonsterKind.EagleBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.EntBoss,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
		Spawn(MonsterKind.Eagle,Player.Computer,LastPoint);
		yield return new WaitForSeconds(1);
	}


	/// <summary>
	/// Spawns squad one 2 s into the level. The leader and two followers come first. The eagle trio
	/// follows 6, 9 and 11 s after the leader. Its AI is off and it is healed at 500 until it
	/// reaches MeetingPoint.
	/// </summary>
	IEnumerator SquadeOne()
	{
		yield return new WaitForSeconds(2);
		Leader1 = Spawn(MonsterKind.Druid, Player.ComputerAlly, MonsterSpawn, true);
		Leader1.attackable.SetMaxHpCinematic(1000);
		Leader1.SetScale(0.85f);
		Leader1.attackable.AutoHealSpeed = 500;
		Leader1.healthBar.visible = false;
		Leader1.attackable.SetInvul();
		Leader1.ai.Disable();
		
		Leader1.graphTraveler.SetSpeed(2.5f);
		S1member3 = Spawn(MonsterKind.ElfArcher,Player.ComputerAlly,MonsterSpawn,false);
		S1member3.attackable.SetInvul();
		S1member3.SetScale(0.85f);
		S1member3.healthBar.visible = false;
		// Follow links form a chain: the archer follows the leader, the mastadont follows the
		// archer, and both small eagles follow the large eagle.
		S1member3.Follow(Leader1.graphTraveler, 3);
		
		S1member6 = Spawn(MonsterKind.Mastadont,Player.ComputerAlly,MonsterSpawn,false);
		S1member6.attackable.SetInvul();
		S1member6.SetScale(0.85f);
		S1member6.healthBar.visible = false;
		S1member6.Follow(S1member3.graphTraveler, 5);

		// The leader's target is set only after the first two followers are linked, so they trail
		// it from the start.
		Leader1.SetTargetNode(MeetingPoint);

		yield return new WaitForSeconds(6);
		S1member7 = Spawn(MonsterKind.Eagle,Player.ComputerAlly,MonsterSpawn,false);
		S1member7.attackable.SetInvul();
		S1member7.SetScale(0.85f);
		S1member7.healthBar.visible = false;
		S1member7.Follow(Leader1.graphTraveler, 5);
		yield return new WaitForSeconds(3);
		S1member8 = Spawn(MonsterKind.EagleSmall,Player.ComputerAlly,MonsterSpawn,false);
		S1member8.attackable.SetInvul();
		S1member8.SetScale(0.85f);
		S1member8.healthBar.visible = false;
		S1member8.Follow(S1member7.graphTraveler, 2);
		yield return new WaitForSeconds(2);
		S1member9 = Spawn(MonsterKind.EagleSmall,Player.ComputerAlly,MonsterSpawn,false);
		S1member9.attackable.SetInvul();
		S1member9.SetScale(0.85f);
		S1member9.healthBar.visible = false;
		S1member9.Follow(S1member7.graphTraveler, 4);

		// The watchers are started only here, after every squad field they dereference has been
		// assigned.
		StartCoroutine(waitL1());
		StartCoroutine(waitS1M3());
		StartCoroutine(waitS1M6());
		StartCoroutine(waitS1M7());
		StartCoroutine(waitS1M8());
		StartCoroutine(waitS1M9());


		// When the leader arrives, its AI is enabled and its heal rate drops from 500 to 100. The
		// final wait gates on WaitForHeroAppearsWith with the Druid kind.
		yield return StartCoroutine(WaitForUnitAppearsAt(Leader1, MeetingPoint,1));
		Leader1.ai.Enable();
		Leader1.attackable.AutoHealSpeed = 100;
		yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.Druid,7));
		Leader1.ai.Enable();
    }

	/// <summary>
	/// The leader never follows anyone, so it needs no Unfollow. Its invulnerability clears 5 s
	/// after it passes MeetingPoint1.
	/// </summary>
	IEnumerator waitL1()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(Leader1, MeetingPoint1,1));
		Leader1.SetScale(1f);
		Leader1.healthBar.visible = true;
		yield return new WaitForSeconds(5);
		Leader1.attackable.ClearInvul();
    }
	/// <summary>
	/// When the unit passes MeetingPoint1, it regains full size and a visible health bar. It is
	/// detached to walk to MeetingPoint for 5 s, then relinked with the same traveler and number as
	/// in SquadeOne before its invulnerability is cleared.
	/// </summary>
	IEnumerator waitS1M3()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S1member3, MeetingPoint1,1));
		S1member3.SetScale(1f);
		S1member3.healthBar.visible = true;
		// Unfollow comes before SetTargetNode so the unit leaves the chain before it gets its own
		// target.
		S1member3.Unfollow();
		S1member3.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(5);
		S1member3.Follow(Leader1.graphTraveler, 3);
		S1member3.attackable.ClearInvul();
    }
	IEnumerator waitS1M6()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S1member6, MeetingPoint1,1));
		S1member6.SetScale(1f);
		S1member6.healthBar.visible = true;
		S1member6.Unfollow();
		S1member6.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(5);
		// Relinks to S1member3 rather than the leader, keeping the chain as SquadeOne built it.
		S1member6.Follow(S1member3.graphTraveler, 5);
		S1member6.attackable.ClearInvul();
    }
	IEnumerator waitS1M7()
	{
		// The eagle watchers pass 3 rather than 1 to WaitForUnitAppearsAt.
		yield return StartCoroutine(WaitForUnitAppearsAt(S1member7, MeetingPoint1,3));
		S1member7.SetScale(1f);
		S1member7.healthBar.visible = true;
		S1member7.Unfollow();
		S1member7.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(5);
		S1member7.Follow(Leader1.graphTraveler, 5);
		S1member7.attackable.ClearInvul();
    }
	IEnumerator waitS1M8()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S1member8, MeetingPoint1,3));
		S1member8.SetScale(1f);
		S1member8.healthBar.visible = true;
		S1member8.Unfollow();
		S1member8.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(5);
		S1member8.Follow(S1member7.graphTraveler, 2);
		S1member8.attackable.ClearInvul();
    }
	IEnumerator waitS1M9()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S1member9, MeetingPoint1,3));
		S1member9.SetScale(1f);
		S1member9.healthBar.visible = true;
		S1member9.Unfollow();
		S1member9.SetTargetNode(MeetingPoint);
		yield return new WaitForSeconds(5);
		S1member9.Follow(S1member7.graphTraveler, 4);
		S1member9.attackable.ClearInvul();
	}

	/// <summary>
	/// Mirrors SquadeOne for the computer player: spawns at MonsterSpawn1, checkpoint
	/// MeetingPoint3, destination MeetingPoint4. All members spawn in the same frame, and there is
	/// no final wait for the hero.
	/// </summary>
	IEnumerator SquadeTwo()
	{
		yield return new WaitForSeconds(2);
		Leader2 = Spawn(MonsterKind.Druid, Player.Computer, MonsterSpawn1, true);
        Leader2.attackable.SetInvul();
		Leader2.attackable.SetMaxHpCinematic(1000);
		Leader2.SetScale(0.85f);
		Leader2.attackable.AutoHealSpeed = 500;
		Leader2.healthBar.visible = false;
		Leader2.ai.Disable();
		Leader2.graphTraveler.SetSpeed(2.5f);
		S2member1 = Spawn(MonsterKind.ElfArcher,Player.Computer,MonsterSpawn1,false);
		S2member1.attackable.SetInvul();
		S2member1.SetScale(0.85f);
		S2member1.healthBar.visible = false;
		S2member1.Follow(Leader2.graphTraveler, 1);

		S2member4 = Spawn(MonsterKind.Mastadont,Player.Computer,MonsterSpawn1,false);
		S2member4.attackable.SetInvul();
		S2member4.SetScale(0.85f);
		S2member4.healthBar.visible = false;
		S2member4.Follow(S2member1.graphTraveler, 3);

		Leader2.SetTargetNode(MeetingPoint4);

		// The eagles spawn right after the leader's target is set, unlike squad one's timed
		// eagles.
		S2member7 = Spawn(MonsterKind.Eagle,Player.Computer,MonsterSpawn1,false);
		S2member7.attackable.SetInvul();
		S2member7.SetScale(0.85f);
		S2member7.healthBar.visible = false;
		S2member7.Follow(Leader2.graphTraveler, 4);
		S2member8 = Spawn(MonsterKind.EagleSmall,Player.Computer,MonsterSpawn1,false);
		S2member8.attackable.SetInvul();
		S2member8.SetScale(0.85f);
		S2member8.healthBar.visible = false;
		S2member8.Follow(S2member7.graphTraveler, 5);
		S2member9 = Spawn(MonsterKind.EagleSmall,Player.Computer,MonsterSpawn1,false);
		S2member9.attackable.SetInvul();
		S2member9.SetScale(0.85f);
		S2member9.healthBar.visible = false;
		S2member9.Follow(S2member7.graphTraveler, 2);

		StartCoroutine(waitL2());
		StartCoroutine(waitS2M1());
		StartCoroutine(waitS2M4());
		StartCoroutine(waitS2M7());
		StartCoroutine(waitS2M8());
		StartCoroutine(waitS2M9());

		// On arrival the leader's AI is enabled and its heal rate drops from 500 to 100.
		yield return StartCoroutine(WaitForUnitAppearsAt(Leader2, MeetingPoint4,1));
		Leader2.ai.Enable();
		Leader2.attackable.AutoHealSpeed = 100;
	}

	/// <summary>
	/// Same pattern as waitL1, at MeetingPoint3: full size and health bar on arrival,
	/// invulnerability cleared 5 s later.
	/// </summary>
	IEnumerator waitL2()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(Leader2, MeetingPoint3,1));
		Leader2.SetScale(1f);
		Leader2.healthBar.visible = true;
		yield return new WaitForSeconds(5);
		Leader2.attackable.ClearInvul();
    }
	/// <summary>
	/// Same as squad one's member watchers, but each unit walks on its own to MeetingPoint4 and
	/// then relinks with the values used in SquadeTwo.
	/// </summary>
	IEnumerator waitS2M1()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S2member1, MeetingPoint3,1));
		S2member1.SetScale(1f);
		S2member1.healthBar.visible = true;
		S2member1.Unfollow();
		S2member1.SetTargetNode(MeetingPoint4);
		yield return new WaitForSeconds(5);
		S2member1.Follow(Leader2.graphTraveler, 1);
		S2member1.attackable.ClearInvul();
    }
	IEnumerator waitS2M4()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S2member4, MeetingPoint3,1));
		S2member4.SetScale(1f);
		S2member4.healthBar.visible = true;
		S2member4.Unfollow();
		S2member4.SetTargetNode(MeetingPoint4);
		yield return new WaitForSeconds(5);
		// Relinks to S2member1, keeping squad two's chain.
		S2member4.Follow(S2member1.graphTraveler, 3);
		S2member4.attackable.ClearInvul();
    }
	IEnumerator waitS2M7()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S2member7, MeetingPoint3,3));
		S2member7.SetScale(1f);
		S2member7.healthBar.visible = true;
		S2member7.Unfollow();
		S2member7.SetTargetNode(MeetingPoint4);
		yield return new WaitForSeconds(5);
		S2member7.Follow(Leader2.graphTraveler, 4);
		S2member7.attackable.ClearInvul();
    }
	IEnumerator waitS2M8()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S2member8, MeetingPoint3,3));
		S2member8.SetScale(1f);
		S2member8.healthBar.visible = true;
		S2member8.Unfollow();
		S2member8.SetTargetNode(MeetingPoint4);
		yield return new WaitForSeconds(5);
		S2member8.Follow(S2member7.graphTraveler, 5);
		S2member8.attackable.ClearInvul();
    }
	IEnumerator waitS2M9()
	{
		yield return StartCoroutine(WaitForUnitAppearsAt(S2member9, MeetingPoint3,3));
		S2member9.SetScale(1f);
		S2member9.healthBar.visible = true;
		S2member9.Unfollow();
		S2member9.SetTargetNode(MeetingPoint4);
		yield return new WaitForSeconds(5);
		S2member9.Follow(S2member7.graphTraveler, 2);
		S2member9.attackable.ClearInvul();
	}
}
