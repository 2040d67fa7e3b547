/*
 * Runs a level whose intro dialog leads into a field of scorpions, most of them grouped around a
 * boss, and whose win sequence is a scripted cutscene. On a win the hero is made invulnerable,
 * walked up to a 15-unit ring around the Main node and back out to it, then a neutral army led by
 * Garoff spawns there and closes in behind the hero. The hero is then walked right until within 5
 * units of Garoff for a closing exchange before Win. The Garoff field is shared only within this
 * win sequence, which creates it and later steers it to GaroffPoint.
 */
using System.Collections;
using UnityEngine;

internal class Level19scenario : NativeScenario
{	
	public Node HeroSpawn;
	public Node Main;
	public Node Tank1;
	public Node Tank2;
	public Node Copter1;
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node GaroffPoint;
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterSpawn5;
	public Node MonsterSpawn6;
	public Node MonsterSpawn7;
	public Node MonsterSpawn8;
	public Node MonsterSpawn9;
	public Node MonsterSpawn10;
	public Node MonsterSpawn11;
	public Node MonsterSpawn12;
	public Node MonsterSpawn13;
	public Node MonsterSpawn14;

	Monster Garoff;

	protected override void StartScenario ()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());		
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	private IEnumerator MainScenario()
	{
		The.ui.SetCinematicMode(true);
		
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                        new DialogConfig(hero, "hum_mis_19_in_01_vince", 3f, null, "start")));
		yield return new WaitForSeconds(1.0f);
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		// Creeps are spawned only after the intro dialog and the 1 s pause, not at level start.
		StartCoroutine (Creep1 ());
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
		
		// The hero is made invulnerable before the scripted walk so the neutral units spawned
		// around it cannot end the cutscene by killing it.
		hero.attackable.SetInvul();
		PreWin();
		MoveAllMonstersToLeft();
		The.ui.SetCinematicMode(true);
		GameLogic.CollectAllResources();

		yield return new WaitForSeconds(1.5f);
		The.ui.CameraFollow(Main.transform, 25);
		The.ui.LockCamera();
		// The two loops settle the hero on the 15-unit boundary around Main: starting 20 units
		// away it is moved right until the distance is at most 15, then the second loop moves it
		// left while the distance is under 15. Each loop also stops if the hero dies, so neither
		// can spin forever.
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) > 15.0f)
		{
			The.Players.Local.MoveHeroOneFrame (GraphDirection.Right);
			yield return null;
		}
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Main.transform.position) < 15.0f)
		{
			The.Players.Local.MoveHeroOneFrame (GraphDirection.Left);
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		// Every unit here belongs to Player.Neutral; Garoff is made invulnerable as well, so
		// nothing can kill it before the closing dialog.
		Garoff = Spawn (MonsterKind.SteamHeroEnemy, Player.Neutral, Main);
		Garoff.attackable.SetInvul();
		Monster tank1 = Spawn (MonsterKind.SteamTankSmall, Player.Neutral, Tank2);		
		Monster tank2 = Spawn (MonsterKind.SteamTankSmall, Player.Neutral, Main);		
		Monster ham1 = Spawn (MonsterKind.Hammer, Player.Neutral, Main);
		Monster ham2 = Spawn (MonsterKind.Hammer, Player.Neutral, Main);
		Monster ham3 = Spawn (MonsterKind.Hammer, Player.Neutral, Main);
		Monster ham4 = Spawn (MonsterKind.Hammer, Player.Neutral, Main);
		Monster ham5 = Spawn (MonsterKind.Hammer, Player.Neutral, Tank2);
		Monster ham6 = Spawn (MonsterKind.Hammer, Player.Neutral, Tank2);
		
		// Each follower gets its own number in Follow and a few have their speed set to 2.0 first,
		// so the army spreads out behind the hero instead of stacking.
		tank1.Follow (hero.graphTraveler, 5.7f);
		tank2.Follow (hero.graphTraveler, 6.5f);		
		ham1.Follow (hero.graphTraveler, 3.0f);
		ham2.graphTraveler.SetSpeed(2.0f);
		ham2.Follow (hero.graphTraveler, 3.0f);
		ham5.Follow (hero.graphTraveler, 4.0f);
		ham6.graphTraveler.SetSpeed(2.0f);
		ham6.Follow (hero.graphTraveler, 5.0f);

		yield return new WaitForSeconds(1.5f);

		// A second wave spawns 1.5 s later at Main and Tank1, with the two boss copters set to
		// patrol between MeetingPoint and MeetingPoint2 and also told to follow the hero.
		Monster tank3 = Spawn (MonsterKind.SteamTank, Player.Neutral, Main);		
		Monster tank4 = Spawn (MonsterKind.SteamTank, Player.Neutral, Tank1);		
		Monster girl1 = Spawn (MonsterKind.RevoGirl, Player.Neutral, Main);
		Monster girl2 = Spawn (MonsterKind.RevoGirl, Player.Neutral, Main);
		Monster girl3 = Spawn (MonsterKind.RevoGirl, Player.Neutral, Tank1);
		Monster girl4 = Spawn (MonsterKind.RevoGirl, Player.Neutral, Tank1);
		Monster girl5 = Spawn (MonsterKind.RevoGirl, Player.Neutral, Tank1);
		Monster copter1 = Spawn (MonsterKind.SteamoCopterBoss, Player.Neutral, Main, true);
		Monster copter2 = Spawn (MonsterKind.SteamoCopterBoss, Player.Neutral, Copter1, true);	
		
		Patrol (copter1, MeetingPoint, MeetingPoint2);
		Patrol (copter2, MeetingPoint, MeetingPoint2);
		tank3.Follow (hero.graphTraveler, 9.5f);
		// tank4 follows tank1 rather than the hero.
		tank4.Follow (tank1.graphTraveler, 2.5f);
		copter1.Follow (hero.graphTraveler, 5.5f);
		copter2.Follow (hero.graphTraveler, 7.5f);
		
		ham3.Follow (hero.graphTraveler, 3.5f);
		ham4.graphTraveler.SetSpeed(2.0f);
		ham4.Follow (hero.graphTraveler, 4.0f);
		girl1.Follow (hero.graphTraveler, 4.3f);
		girl3.Follow (hero.graphTraveler, 4.5f);
		girl4.graphTraveler.SetSpeed(2.0f);
		girl4.Follow (hero.graphTraveler, 5.6f);

		yield return new WaitForSeconds(0.5f);
		
		girl2.Follow (hero.graphTraveler, 4.8f);	
		
		// Garoff is sent to GaroffPoint only after the second wave is in place, and the final walk
		// below measures distance to Garoff's current position.
		Garoff.SetTargetNode(GaroffPoint);

		girl5.Follow (hero.graphTraveler, 4.9f);
		yield return new WaitForSeconds(1.5f);
		// Called a second time so the units spawned after the first call are covered too.
		MoveAllMonstersToLeft();
		// Moves the hero right until it is within 5 units of Garoff, again stopping early if the
		// hero dies.
		while (Monster.IsAlive(hero) && Vector3.Distance(hero.transform.position, Garoff.transform.position) > 5.0f)
		{
			The.Players.Local.MoveHeroOneFrame (GraphDirection.Right);
			yield return null;
		}
		// The hero faces Garoff before the three-line dialog starts.
		hero.StartLookAtTarget(Garoff.attackable);	
		yield return new WaitForSeconds(2.5f);

		yield return StartCoroutine(ShowDialogsList(
			0.5f,
			new DialogConfig(Garoff, "hum_mis_19_ou_01_garoff", 2.5f, null, "end"),
			new DialogConfig(hero, "hum_mis_19_ou_03_vince", 1.5f, null, "end"),
			new DialogConfig(Garoff, "hum_mis_19_ou_04_garoff", 2.0f, null, "end")
			));
		yield return new WaitForSeconds(2.5f);

		The.ui.ClearGoal();
		Win();
	}
	/// <summary>
	/// Spawns 15 scorpions for the computer player, one per MonsterSpawn node; monster11 at
	/// MonsterSpawn10 is the boss. Seven of the small ones are kept in variables, follow the boss
	/// with distinct numbers from 1 to 7, and look at it; the other seven are left as spawned.
	/// </summary>
	private IEnumerator Creep1()
	{		
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn, true);
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn1, true);
		Spawn (MonsterKind.Scorpion, Player.Computer, MonsterSpawn2, true);
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn3, true);
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn4, true);
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn5, true);
		Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn6, true);
		Monster monster8 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7, true);
		Monster monster9 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn8, true);
		Monster monster10 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn9, true);
		Monster monster11 = Spawn (MonsterKind.ScorpionBoss, Player.Computer, MonsterSpawn10, true);
		Monster monster12 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn11, true);
		Monster monster13 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn12, true);
		Monster monster14 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn13, true);
		Monster monster15 = Spawn (MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn14, true);
		monster8.Follow(monster11.graphTraveler,3.0f);
		monster9.Follow(monster11.graphTraveler,2.0f);
		monster10.Follow(monster11.graphTraveler,4.0f);
		monster12.Follow(monster11.graphTraveler,5.0f);
		monster13.Follow(monster11.graphTraveler,1.0f);
		monster14.Follow(monster11.graphTraveler,6.0f);
		monster15.Follow(monster11.graphTraveler,7.0f);
		monster8.StartLookAtTarget(monster11.attackable);
		monster9.StartLookAtTarget(monster11.attackable);
		monster10.StartLookAtTarget(monster11.attackable);
		monster12.StartLookAtTarget(monster11.attackable);
		monster13.StartLookAtTarget(monster11.attackable);
		monster14.StartLookAtTarget(monster11.attackable);
		monster15.StartLookAtTarget(monster11.attackable);
		
		// Every step above runs in a single frame; the coroutine form only lets MainScenario start
		// it with StartCoroutine.
		yield break;
	}
}
