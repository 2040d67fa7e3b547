/*
 * Scripts a level as four coroutines started together: the main cutscene-and-objective chain, the
 * static enemy archer placement, and the lose and win watchers. MainScenario walks the hero to the
 * boss, runs dialogs, starts the tank reinforcement, then on reaching LastBossWait starts Drakon
 * and Tarelka. Those two share the Drako and UFO1 fields: each reads the monster the other
 * spawned, so Drakon must be started first. DrakoUFO later sets DragonVsUfO, which WinCondition
 * reads to decide whether to script the hero's walk back to LastBossWait.
 */
using UnityEngine;
using System.Collections;

class Level09scenario : NativeScenario
{
	/// <summary>
	/// Scene nodes used as spawn points, walk targets and distance checkpoints for the scripted
	/// moves.
	/// </summary>
	public Node HeroSpawn;
	public Node MeetTheBoss;
	public Node LastBoss;
	public Node LastBossWait;
	public Node RunAway;
	public Node UfoSpawn;
	public Node UfoWait;
	public Node UfoEnd;
	public Node DrakoWait;

	/// <summary>
	/// One stationary enemy archer is spawned on each of these nodes by CreepScenario.
	/// </summary>
	public Node MonsterSpawn;
	public Node MonsterSpawn02;
	public Node MonsterSpawn03;
	public Node MonsterSpawn1;
	public Node MonsterSpawn102;
	public Node MonsterSpawn103;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterSpawn5;
	public Node MonsterSpawn6;
	public Node MonsterSpawn7;
	public Node MonsterSpawn8;
	public Node MonsterSpawn9;
	public Node MonsterSpawn10;
	public Node MonsterSpawn105;
	public Node MonsterSpawn106;
	public Node MonsterSpawn11;
	public Node MonsterSpawn115;
	public Node MonsterSpawn116;
	public Node MonsterSpawn12;

	public Node TankNode;

	public AudioClip DragonCall;
	public AudioClip Lightning;

	/// <summary>
	/// Set by Drakon and Tarelka and read across several coroutines; they stay null if the matching
	/// Spawn returns null.
	/// </summary>
	private Monster Drako;
	private Monster UFO1;

	/// <summary>
	/// Becomes true only once DrakoUFO sets the dragon chasing the UFO; WinCondition skips the
	/// scripted hero walk when it is set.
	/// </summary>
	public bool DragonVsUfO;

	/// <summary>
	/// The hero is spawned before any coroutine starts because MainScenario reads hero.attackable
	/// before its first yield.
	/// </summary>
	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(CreepScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true);

		// Spawned as a non-fighting cinematic prop: invulnerable, AI off, not moving, health bar
		// hidden.
		var Mother = Spawn(MonsterKind.Atara, Player.Computer, MeetTheBoss);
		Mother.healthBar.visible = false;
		Mother.attackable.SetInvul();
		Mother.ai.Disable();
		Mother.StopMove();
		Mother.StartLookAtTarget(hero.attackable);
		Mother.attackable.SetMaxHpCinematic(10000);

		yield return new WaitForSeconds(1.5f);

		// Steps the hero right one frame at a time until it is within 5 units of the boss; the
		// loop also ends if the hero becomes null.
		while (hero != null && Vector3.Distance(hero.transform.position, Mother.transform.position) > 5)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(Mother, "hum_mis_09_in_01_atara", 2.5f, null, "start"),
			new DialogConfig(Mother, "hum_mis_09_in_02_atara", 3f, null, "start"),
			new DialogConfig(hero, "hum_mis_09_in_03_vince", 2.5f, null, "start")));

		PlayAudio(DragonCall);

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_09_in_04_vince", 2f, null, "start"),
			new DialogConfig(Mother, "hum_mis_09_in_05_atara", 2.5f, null, "start")));

		yield return new WaitForSeconds(0.2f);

		The.ui.SetCinematicMode(false);

		yield return new WaitForSeconds(0.5f);
		Mother.StopLookAt();
		yield return new WaitForSeconds(1f);

		// Plays the lightning animation and sound, hides the boss 0.1 s later, and destroys it 0.5
		// s after that.
		Mother.animator.Shooting(SpellKind.GlobalLightning, true, Mother.attackable);
		Mother.animator.Shooting(SpellKind.GlobalLightning, false);
		PlayAudio(Lightning);
		yield return new WaitForSeconds(0.1f);
		Mother.attackable.HideForced();

		yield return new WaitForSeconds(0.5f);
		Mother.Destroy();

		// TankSupport is started before the wave is spawned, so it is already waiting when the
		// first SteamTank appears.
		StartCoroutine(TankSupport());

		var Tank = new WaveInfo(MonsterKind.SteamTank, The.Players.Human);
		SpawnWave(Tank, 3, 10, 85);

		The.ui.SetGoal("tut_step_07R_goa_02");

		// Holds here until the hero comes within 5 units of LastBossWait. From here the hero stays
		// invulnerable until Drakon clears it at the end of the dragon sequence.
		yield return StartCoroutine(WaitForHeroAppearsAt(LastBossWait, 5));

		hero.attackable.SetInvul();
		The.ui.SetCinematicMode(true);

		// Takes the computer player's current hero, or its old one if there is none, and removes
		// it with the same lightning effect before the second boss is spawned.
		var oldMother = The.Players.Computer.Hero ?? The.Players.Computer.OldHero;
		if (oldMother != null)
		{
			if (oldMother.IsAlive())
			{
				oldMother.ai.Disable();
				oldMother.StopMove();
				oldMother.animator.Shooting(SpellKind.GlobalLightning, true, oldMother.attackable);
				oldMother.animator.Shooting(SpellKind.GlobalLightning, false);
				PlayAudio(Lightning);
				yield return new WaitForSeconds(0.1f);
			}
			if (oldMother != null)
			{
				oldMother.attackable.HideForced();
				oldMother.Destroy();
			}
		}

		// Spawned hidden and invulnerable. Its visibility is cleared 0.1 s after the lightning, so
		// the boss shows up with the strike.
		var Mother2 = Spawn(MonsterKind.Atara, Player.Computer, LastBossWait);
		Mother2.attackable.SetInvul();
		Mother2.attackable.HideForced();
		Mother2.ai.Disable();
		Mother2.StopMove();
		Mother2.StartLookAtTarget(hero.attackable);
		Mother2.animator.Shooting(SpellKind.GlobalLightning, true, Mother2.attackable);
		Mother2.animator.Shooting(SpellKind.GlobalLightning, false);
		PlayAudio(Lightning);
		yield return new WaitForSeconds(0.1f);
		Mother2.attackable.ClearVisibility();
		Mother2.healthBar.visible = false;

		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(Mother2, "hum_mis_09_ig_03_atara", 2.5f, null, "mid2")));

		yield return new WaitForSeconds(0.5f);
		Mother2.StopLookAt();
		Mother2.StartMove(GraphDirection.Right, true);

		// Drakon must start before Tarelka: Tarelka aims the UFO at Drako.attackable before its
		// first yield, and Drakon only sets Drako.
		StartCoroutine(Drakon());
		StartCoroutine(Tarelka());

		// The second boss walks right for 4.5 s and is then destroyed; Drakon and Tarelka keep
		// running on their own.
		yield return new WaitForSeconds(4.5f);

		Mother2.Destroy();
	}

	/// <summary>
	/// Waits for a human-owned SteamTank to exist, then briefly reveals it and locks the camera on
	/// it for its dialog. Afterwards it unlocks the camera and follows the hero again.
	/// </summary>
	IEnumerator TankSupport()
	{
		yield return StartCoroutine(WaitForUnitAppears(The.Players.Human, MonsterKind.SteamTank));

		var TankSupport = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SteamTank);

		The.Players.Human.Vision.UpdateVision(TankSupport.transform, 7);
		The.ui.CameraFollow(TankSupport.transform, 30);
		The.ui.LockCamera();

		yield return new WaitForSeconds(1.5f);
		yield return new WaitForSeconds(0.5f);
		ShowDialog(new DialogConfig(TankSupport, "hum_mis_09_ig_01_tank", 2.5f, null, "mid"));
		yield return new WaitForSeconds(1f);
		ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_02_vince", 2, null, "mid"));
		The.ui.UnlockCamera();
		The.ui.CameraFollow(hero.transform, 10);
	}

	/// <summary>
	/// Runs the dragon's part of the cutscene. It spawns a tougher neutral dragon and sends it to
	/// HeroSpawn while the hero flees left. It then hands the dragon over to the computer player to
	/// follow the UFO, and finally ends the cinematic and starts DrakoUFO.
	/// </summary>
	IEnumerator Drakon()
	{
		Drako = Spawn(MonsterKind.Dragon, Player.Neutral, LastBoss, false);

		if (Drako == null)
			yield break;

		Drako.attackable.SetMaxHpCinematic(25000);
		Drako.attackable.AutoHealSpeed = 100;
		Drako.SetScale(1.5f);

		// Builds the FireWindAir damage from the level-1 value times 20 on a cloned config and
		// installs it as level 1 of this dragon's spell.
		var dragonAttack = Drako.SpellContainer.Get(SpellKind.FireWindAir);
		var cloned = dragonAttack.config.OriginalConfig.Clone();
		cloned.AttackDamage = cloned.AttackDamage.GetValue(1, null) * 20;
		dragonAttack.config = cloned.MakeLevel(1);

		// Starts the healing ramp that keeps the dragon from dying.
		StartCoroutine(DrakonHP());

		Drako.SetTargetNode(HeroSpawn);

		ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_05_vince", 1.5f, null, "mid2"));
		yield return new WaitForSeconds(1f);

		PlayAudio(DragonCall);

		yield return new WaitForSeconds(1f);
		StartCoroutine(HeroRun());

		// While the dragon travels it belongs to ComputerAlly. Once it has moved 13 units from
		// LastBossWait it switches to the Computer player and follows the UFO at distance 8.
		Drako.SetPlayer(The.Players.ComputerAlly);

		yield return ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_06_vince", 1.5f, null, "mid2"));

		MoveAllMonstersToLeft();

		yield return ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_07_vince", 3, null, "mid2"));
		The.ui.CameraFollow(Drako.transform, 5);

		yield return StartCoroutine(WaitForUnitMovedFrom(Drako, LastBossWait, 13));

		Drako.ClearTargetNode();
		Drako.SetPlayer(The.Players.GetPlayer(Player.Computer));
		Drako.ai.Disable();
		// Reads UFO1, which Tarelka assigned when it started.
		Drako.Follow(UFO1.graphTraveler, 8);

		yield return ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_08_vince", 2.5f, null, "mid2"));
		MoveAllMonstersToRight();

		yield return new WaitForSeconds(0.5f);
		yield return ShowDialog(new DialogConfig(hero, "hum_mis_09_ig_09_vince", 2, null, "mid2"));
		The.ui.UnlockCamera();
		The.ui.CameraFollow(hero.transform, 10);

		// Once the dragon is within 9 units of UfoWait it stops following and DrakoUFO takes over
		// the fight. Two seconds later the cinematic ends and the hero loses invulnerability.
		yield return StartCoroutine(WaitForUnitAppearsAt(Drako, UfoWait, 9));
		Drako.Unfollow();
		StartCoroutine(DrakoUFO());
		yield return new WaitForSeconds(2);
		The.ui.SetCinematicMode(false);
		hero.attackable.ClearInvul();
		The.ui.CameraFollow(hero.transform, 20, 0.1f);
	}

	/// <summary>
	/// Pushes the hero left one frame at a time until within 9 units of RunAway, or until the hero
	/// is gone.
	/// </summary>
	IEnumerator HeroRun()
	{
		while (hero != null && Vector3.Distance(hero.transform.position, RunAway.transform.position) > 9)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
	}

	/// <summary>
	/// Raises the dragon's AutoHealSpeed in steps as its health drops (100, then 1000, 2500, 5000)
	/// and makes it invulnerable below the last threshold. If the fractions are taken of the 25000
	/// max set in Drakon, the steps fall at 13750, 8750, 6250 and 3750 HP.
	/// </summary>
	IEnumerator DrakonHP()
	{
		yield return StartCoroutine(WaitForUnitHpLessPercent(Drako.attackable, 0.55f));
		Drako.attackable.AutoHealSpeed = 1000;
		yield return StartCoroutine(WaitForUnitHpLessPercent(Drako.attackable, 0.35f));
		Drako.attackable.AutoHealSpeed = 2500;
		yield return StartCoroutine(WaitForUnitHpLessPercent(Drako.attackable, 0.25f));
		Drako.attackable.AutoHealSpeed = 5000;
		yield return StartCoroutine(WaitForUnitHpLessPercent(Drako.attackable, 0.15f));
		Drako.attackable.SetInvul();
	}

	/// <summary>
	/// Spawns the UFO as an invulnerable, AI-less, hidden-bar unit that flies to UfoWait while
	/// facing the dragon. After 4.5 s it locks the camera on the UFO until Drakon unlocks it.
	/// </summary>
	IEnumerator Tarelka()
	{
		UFO1 = Spawn(MonsterKind.Ufo, Player.AgainstAll, UfoSpawn, false);

		if (UFO1 == null)
			yield break;

		UFO1.attackable.SetMaxHpCinematic(2500000);
		UFO1.healthBar.visible = false;
		UFO1.ai.Disable();
		UFO1.attackable.SetInvul();
		UFO1.SetTargetNode(UfoWait);

		UFO1.StartLookAtTarget(Drako.attackable);

		yield return new WaitForSeconds(4.5f);
		The.ui.CameraFollow(UFO1.transform, 5);
		The.ui.LockCamera();
	}

	/// <summary>
	/// Turns the UFO's AI and vulnerability back on and sends it toward UfoEnd. It then sets the
	/// dragon chasing it at distance 10, and destroys both once the UFO is within 3 units of
	/// UfoEnd.
	/// </summary>
	IEnumerator DrakoUFO()
	{
		UFO1.attackable.ClearInvul();
		UFO1.ai.Enable();
		yield return new WaitForSeconds(1);

		UFO1.SetTargetNode(UfoEnd);

		yield return new WaitForSeconds(1.5f);

		Drako.ai.Enable();
		Drako.Follow(UFO1.graphTraveler, 10);
		DragonVsUfO = true;

		yield return StartCoroutine(WaitForUnitAppearsAt(UFO1, UfoEnd, 3));

		UFO1.Destroy();
		Drako.Destroy();
	}

	/// <summary>
	/// After the default lose check fires, switches to cinematic mode and calls Lose three seconds
	/// later.
	/// </summary>
	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		The.ui.SetCinematicMode(true);
		yield return new WaitForSeconds(3f);
		Lose();
	}

	IEnumerator WinCondition()
	{
		yield return DefaultWinCondition();

		PreWin();
		The.ui.SetCinematicMode(true);

		// When the dragon fight never started, the hero is walked away from LastBossWait if it is
		// within 5 units. It is then walked back until within 5 units, so the ending always plays
		// from that spot.
		if (!DragonVsUfO)
		{
			while (hero != null && Vector3.Distance(hero.transform.position, LastBossWait.transform.position) < 5)
			{
				The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
				yield return null;
			}
			while (hero != null && Vector3.Distance(hero.transform.position, LastBossWait.transform.position) > 5)
			{
				The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
				yield return null;
			}
		}

		yield return new WaitForSeconds(1);

		// Adds a fixed 30 s wait while the dragon still exists and is alive before resources are
		// collected.
		if (Drako != null && Drako.IsAlive())
		{
			yield return new WaitForSeconds(30f);
		}

		GameLogic.CollectAllResources();

		The.ui.ClearGoal();

		// Clears the goal and moves every monster right, then plays the outro line and calls Win.
		MoveAllMonstersToRight();

		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f, new DialogConfig(hero, "hum_mis_09_ou_01_vince", 4f)));
		yield return new WaitForSeconds(1.5f);

		Win();
	}

	/// <summary>
	/// Places 21 enemy archers, one per MonsterSpawn node. Each runs the simple AI with AllowMove
	/// off, so it attacks from its spot without walking. Some are marked flying and scaled to 0.9
	/// or 1.1, while the last keeps its default scale. The coroutine ends right after spawning.
	/// </summary>
	IEnumerator CreepScenario()
	{
		var ScoutFlame = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn);
		ScoutFlame.SetScale(0.9f);
		ScoutFlame.SetSimpleAi();
		ScoutFlame.ai.AllowMove = false;
		ScoutFlame.ai.Enable();

		var ScoutFlamefly = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn02);
		ScoutFlamefly.SetScale(0.9f);
		ScoutFlamefly.attackable.SetFlying();
		ScoutFlamefly.SetSimpleAi();
		ScoutFlamefly.ai.AllowMove = false;
		ScoutFlamefly.ai.Enable();

		var ScoutFlamefly2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn03);
		ScoutFlamefly2.SetScale(0.9f);
		ScoutFlamefly2.attackable.SetFlying();
		ScoutFlamefly2.SetSimpleAi();
		ScoutFlamefly2.ai.AllowMove = false;
		ScoutFlamefly2.ai.Enable();

		var ElfArcher = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1);
		ElfArcher.SetScale(0.9f);
		ElfArcher.SetSimpleAi();
		ElfArcher.ai.AllowMove = false;
		ElfArcher.ai.Enable();

		var movingSpawnPoint4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn102);
		movingSpawnPoint4.SetScale(0.9f);
		movingSpawnPoint4.attackable.SetFlying();
		movingSpawnPoint4.SetSimpleAi();
		movingSpawnPoint4.ai.AllowMove = false;
		movingSpawnPoint4.ai.Enable();

		var ScoutFlamefly3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn103);
		ScoutFlamefly3.SetScale(0.9f);
		ScoutFlamefly3.attackable.SetFlying();
		ScoutFlamefly3.SetSimpleAi();
		ScoutFlamefly3.ai.AllowMove = false;
		ScoutFlamefly3.ai.Enable();

		var movingSpawnPoint = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2);
		movingSpawnPoint.SetScale(0.9f);
		movingSpawnPoint.SetSimpleAi();
		movingSpawnPoint.ai.AllowMove = false;
		movingSpawnPoint.ai.Enable();

		var GiantElfArcher = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn3);
		GiantElfArcher.SetScale(0.9f);
		GiantElfArcher.SetSimpleAi();
		GiantElfArcher.ai.AllowMove = false;
		GiantElfArcher.ai.Enable();

		var ScoutFlame4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn4);
		ScoutFlame4.SetScale(1.1f);
		ScoutFlame4.SetSimpleAi();
		ScoutFlame4.ai.AllowMove = false;
		ScoutFlame4.ai.Enable();

		var ScoutFlame5 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn5);
		ScoutFlame5.SetScale(1.1f);
		ScoutFlame5.SetSimpleAi();
		ScoutFlame5.ai.AllowMove = false;
		ScoutFlame5.ai.Enable();

		var movingSpawnPoint5 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6);
		movingSpawnPoint5.SetScale(0.9f);
		movingSpawnPoint5.attackable.SetFlying();
		movingSpawnPoint5.SetSimpleAi();
		movingSpawnPoint5.ai.AllowMove = false;
		movingSpawnPoint5.ai.Enable();

		var ScoutFlamefly4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn7);
		ScoutFlamefly4.SetScale(0.9f);
		ScoutFlamefly4.attackable.SetFlying();
		ScoutFlamefly4.SetSimpleAi();
		ScoutFlamefly4.ai.AllowMove = false;
		ScoutFlamefly4.ai.Enable();

		var GiantElfArcher6 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn8);
		GiantElfArcher6.SetScale(1.1f);
		GiantElfArcher6.SetSimpleAi();
		GiantElfArcher6.ai.AllowMove = false;
		GiantElfArcher6.ai.Enable();

		var ElfArcher3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn9);
		ElfArcher3.SetScale(1.1f);
		ElfArcher3.SetSimpleAi();
		ElfArcher3.ai.AllowMove = false;
		ElfArcher3.ai.Enable();

		var ScoutFlamefly7 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn10);
		ScoutFlamefly7.SetScale(0.9f);
		ScoutFlamefly7.attackable.SetFlying();
		ScoutFlamefly7.SetSimpleAi();
		ScoutFlamefly7.ai.AllowMove = false;
		ScoutFlamefly7.ai.Enable();

		var movingSpawnPoint7 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn105);
		movingSpawnPoint7.SetScale(0.9f);
		movingSpawnPoint7.attackable.SetFlying();
		movingSpawnPoint7.SetSimpleAi();
		movingSpawnPoint7.ai.AllowMove = false;
		movingSpawnPoint7.ai.Enable();

		var movingSpawnPoint8 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn106);
		movingSpawnPoint8.SetScale(0.9f);
		movingSpawnPoint8.attackable.SetFlying();
		movingSpawnPoint8.SetSimpleAi();
		movingSpawnPoint8.ai.AllowMove = false;
		movingSpawnPoint8.ai.Enable();

		var ScoutFlamefly9 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn11);
		ScoutFlamefly9.SetScale(0.9f);
		ScoutFlamefly9.attackable.SetFlying();
		ScoutFlamefly9.SetSimpleAi();
		ScoutFlamefly9.ai.AllowMove = false;
		ScoutFlamefly9.ai.Enable();

		var ScoutFlamefly10 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn115);
		ScoutFlamefly10.SetScale(0.9f);
		ScoutFlamefly10.attackable.SetFlying();
		ScoutFlamefly10.SetSimpleAi();
		ScoutFlamefly10.ai.AllowMove = false;
		ScoutFlamefly10.ai.Enable();

		var movingSpawnPoint9 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn116);
		movingSpawnPoint9.SetScale(0.9f);
		movingSpawnPoint9.attackable.SetFlying();
		movingSpawnPoint9.SetSimpleAi();
		movingSpawnPoint9.ai.AllowMove = false;
		movingSpawnPoint9.ai.Enable();

		var GiantElfArcher15 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn12);
		GiantElfArcher15.SetSimpleAi();
		GiantElfArcher15.ai.AllowMove = false;
		GiantElfArcher15.ai.Enable();
		yield break;
	}
}
