/*
 * Scripts a level as a set of coroutines that StartScenario launches side by side. MainScenario
 * plays the intro dialogs, sets the goal and starts tutorial hints. MotherScenario holds an
 * invulnerable Atara in place until the hero reaches MeetingPoint, then releases four ant waves,
 * walks her to WaitPoint and destroys her. Once the hero reaches MeetingPoint1 it releases four
 * more waves. Each wave spawns four small scorpions one at a time, and each new one appears only
 * after the previous one reaches the wave's checkpoint node. WinCondition and LoseCondition1 wait
 * on the base class's default conditions and end the level.
 */
using System;
using System.Collections;
using UnityEngine;

internal class Level06scenario : Tutorial
{
	public Node HeroSpawn;

	/// <summary>
	/// Where the Atara is spawned and held until the hero arrives at MeetingPoint.
	/// </summary>
	public Node SpawnPoint;

	/// <summary>
	/// Spawn node of AntWave; its checkpoint is Antpoint. SpawnPoint2 to SpawnPoint4 pair with
	/// Antpoint1 to Antpoint3 in the same way for AntWave2 to AntWave4.
	/// </summary>
	public Node SpawnPoint1;

	public Node SpawnPoint2;

	public Node SpawnPoint3;

	public Node SpawnPoint4;

	public Node TrapPoint;

	public Node TrapPoint2;

	/// <summary>
	/// Node the Atara walks to after facing the hero; she is destroyed as soon as she gets there.
	/// </summary>
	public Node WaitPoint;

	public Node WaitPoint1;

	public Node WaitPoint2;

	public Node LastPoint;

	public Node MeetingPoint;

	public Node MeetingPoint1;

	public Node MeetingPoint2;

	public Node MeetingPoint3;

	/// <summary>
	/// Spawn node of AntWave5, paired with the checkpoint AntWait. AntSpawn1 to AntSpawn3 pair with
	/// AntWait1 to AntWait3 for AntWave6 to AntWave8.
	/// </summary>
	public Node AntSpawn;

	public Node AntSpawn1;

	public Node AntSpawn2;

	public Node AntSpawn3;

	public Node AntWait;

	public Node AntWait1;

	public Node AntWait2;

	public Node AntWait3;

	public Node Antpoint;

	public Node Antpoint1;

	public Node Antpoint2;

	public Node Antpoint3;

	public Slot NatureMain;

	public AudioClip helloSound;

	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		// None of these coroutines is awaited here, so the dialogs, the Atara sequence, the win
		// and lose watchers and the night tint all run concurrently from the first frame.
		StartCoroutine(MainScenario());
		StartCoroutine(MotherScenario());
		StartCoroutine(LoseCondition1());
		StartCoroutine(WinCondition());
		// The tint colour is given as 0–255 channel values divided by 255 to fit Unity's 0–1
		// range; for example, 66/255 is about 0.259.
		StartCoroutine(SetNight(5f, new Color(66f / 255f, 71f / 255f, 99f / 255f)));
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(cinematicMode: true);
		yield return new WaitForSeconds(1.5f);
		// The yield waits for the whole list, so cinematic mode stays on until both hero lines
		// have played.
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(NativeScenario.hero, "hum_mis_06_in_01_vince", 4.5f, null, "start"), new DialogConfig(NativeScenario.hero, "hum_mis_06_in_02_vince", 3f, null, "start")));
		The.ui.SetCinematicMode(cinematicMode: false);
		yield return new WaitForSeconds(0.5f);
		The.ui.SetGoal("tut_step_07R_goa_02");
		yield return new WaitForSeconds(7f);
		// Runs 7 s after the goal appears and is not awaited, so the healing check below happens
		// in the same frame.
		StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
		// Healing.wereUsed is read only once, at this moment. If the player has already healed,
		// the HeroHP hint never starts, and it is not reconsidered later.
		if (!Healing.wereUsed)
		{
			StartCoroutine(HeroHP());
		}
	}

	private IEnumerator MotherScenario()
	{
		// Made invulnerable at once so the player cannot kill her during the scripted meeting.
		Monster Mother = Spawn(MonsterKind.Atara, Player.Computer, SpawnPoint, true);
		Mother.attackable.SetInvul();
		// Everything after this waits for the hero, so no ants exist before the hero reaches
		// MeetingPoint.
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint));
		// With her AI disabled and her movement stopped, she stays put and faces the hero while
		// the first four waves start.
		Mother.ai.Disable();
		Mother.StopMove();
		Mother.StartLookAtTarget(NativeScenario.hero.attackable);
		StartCoroutine(AntWave());
		StartCoroutine(AntWave2());
		StartCoroutine(AntWave3());
		StartCoroutine(AntWave4());
		// The waves keep running on their own; this 10 s delay only controls how long the Atara
		// keeps looking at the hero before she leaves.
		yield return new WaitForSeconds(10f);
		Mother.StopLookAt();
		Mother.SetTargetNode(WaitPoint);
		yield return StartCoroutine(WaitForUnitAppearsAt(Mother, WaitPoint));
		// Destroyed only after she reaches WaitPoint, so the second group of waves cannot start
		// before that.
		Mother.Destroy();
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint1));
		StartCoroutine(AntWave5());
		StartCoroutine(AntWave6());
		StartCoroutine(AntWave7());
		StartCoroutine(AntWave8());
	}

	private IEnumerator LoseCondition1()
	{
		// DefaultLoseCondition is awaited through StartCoroutine. The 3 s cinematic pause then
		// lets the defeat play out before Lose is called.
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(cinematicMode: true);
		yield return new WaitForSeconds(3f);
		Lose();
	}

	private IEnumerator WinCondition()
	{
		// Yielding the IEnumerator directly makes Unity run it as a nested coroutine, and
		// execution resumes only when the win condition is met.
		yield return DefaultWinCondition();
		// The ruby is granted only on the first completion of the current level, and only when the
		// partner config allows real-money purchases. The check runs before PreWin/Win, so this
		// completion is not yet recorded. A replay skips the grant.
		if (!Session.sessionPlayer.IsLevelCompleted(Session.GetCurrentLevelName()) && !PartnerSetup.CurrentPartnerConfig.RealMoneyPurchaseDisabled)
		{
			// The third argument is one day from now, taken from the local clock (DateTime.Now).
			Artifact a = Session.sessionPlayer.CreateArtifact(ArtifactKind.UltimateRuby, 1, DateTime.Now + TimeSpan.FromDays(1.0));
			Session.sessionPlayer.CollectArtifact(a, ArtifactCollectType.Found);
		}
		// From here on the order is: mark the pre-win state, lock input with cinematic mode,
		// collect resources, clear the goal, then send the monsters away. Only after that come the
		// closing line and Win.
		PreWin();
		The.ui.SetCinematicMode(cinematicMode: true);
		GameLogic.CollectAllResources();
		The.ui.ClearGoal();
		MoveAllMonstersToRight();
		yield return new WaitForSeconds(2f);
		// The closing dialog is awaited, so Win is called only after it finishes and a further 0.5
		// s has passed.
		yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_06_ou_01_vince", 4.5f));
		yield return new WaitForSeconds(0.5f);
		Win();
	}

	/// <summary>
	/// Spawns four scorpions from SpawnPoint1 in sequence, each sent toward HeroSpawn rather than
	/// toward the hero unit. Each stays invulnerable until it reaches Antpoint; it then becomes
	/// damageable and the next one spawns. The scale/HP pairs are 0.55/50, 0.6/65, 0.7/100 and
	/// 0.65/85, so the third ant is both the largest and the toughest.
	/// </summary>
	private IEnumerator AntWave()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		// The next ant spawns only after this one is seen at Antpoint, so ants from one wave never
		// overlap before that checkpoint.
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint1);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, Antpoint));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same four-ant sequence as AntWave, spawning at SpawnPoint2 with Antpoint1 as the checkpoint.
	/// </summary>
	private IEnumerator AntWave2()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint1));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint1));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint1));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint2);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, Antpoint1));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same sequence, spawning at SpawnPoint3 with Antpoint2 as the checkpoint.
	/// </summary>
	private IEnumerator AntWave3()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint2));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint2));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint2));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint3);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, Antpoint2));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same sequence, spawning at SpawnPoint4 with Antpoint3 as the checkpoint. This is the last
	/// wave started at MeetingPoint.
	/// </summary>
	private IEnumerator AntWave4()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint3));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint3));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint3));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, SpawnPoint4);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, Antpoint3));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// First of the four waves started once the Atara is gone and the hero reaches MeetingPoint1.
	/// It spawns at AntSpawn with AntWait as the checkpoint.
	/// </summary>
	private IEnumerator AntWave5()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, AntWait));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same sequence, spawning at AntSpawn1 with AntWait1 as the checkpoint.
	/// </summary>
	private IEnumerator AntWave6()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait1));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait1));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait1));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn1);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, AntWait1));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same sequence, spawning at AntSpawn2 with AntWait2 as the checkpoint.
	/// </summary>
	private IEnumerator AntWave7()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait2));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait2));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait2));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn2);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, AntWait2));
		Ant4.attackable.ClearInvul();
	}

	/// <summary>
	/// Same sequence, spawning at AntSpawn3 with AntWait3 as the checkpoint. Its fourth ant becomes
	/// damageable only when it reaches AntWait3.
	/// </summary>
	private IEnumerator AntWave8()
	{
		Monster Ant = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3);
		Ant.SetScale(0.55f);
		Ant.attackable.SetInvul();
		Ant.attackable.SetMaxHpCinematic(50f);
		Ant.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant, AntWait3));
		Ant.attackable.ClearInvul();
		Monster Ant2 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3);
		Ant2.SetScale(0.6f);
		Ant2.attackable.SetInvul();
		Ant2.attackable.SetMaxHpCinematic(65f);
		Ant2.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, AntWait3));
		Ant2.attackable.ClearInvul();
		Monster Ant3 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3);
		Ant3.SetScale(0.7f);
		Ant3.attackable.SetInvul();
		Ant3.attackable.SetMaxHpCinematic(100f);
		Ant3.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, AntWait3));
		Ant3.attackable.ClearInvul();
		Monster Ant4 = Spawn(MonsterKind.ScorpionSmall, Player.Computer, AntSpawn3);
		Ant4.SetScale(0.65f);
		Ant4.attackable.SetInvul();
		Ant4.attackable.SetMaxHpCinematic(85f);
		Ant4.SetTargetNode(HeroSpawn);
		yield return StartCoroutine(WaitForUnitAppearsAt(Ant4, AntWait3));
		Ant4.attackable.ClearInvul();
	}
}
