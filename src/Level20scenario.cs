/*
 * Runs a level whose intro is three dialog lines, after which nine archers are planted as
 * stationary turrets on the MonsterSpawn nodes. On a win, monsters are sent right, the camera
 * locks on Meet, and the hero walks right until within 12 units of SpawnP. A group of neutral
 * elves then spawns on the SpawnP nodes and walks to the Meet nodes; after 5 s all of them except
 * Atara are switched to the AgainstAll player, and the archers and mastadonts lose their next
 * spell before the closing line and Win.
 */
using System.Collections;
using UnityEngine;

internal class Level20scenario : NativeScenario
{	
	public Node HeroSpawn;	
	public Node MeetingPoint;
	public Node MeetingPoint1;
	public Node MeetingPoint2;
	public Node SpawnP;
	public Node SpawnP1;
	public Node SpawnP2;
	public Node SpawnP3;
	public Node SpawnP4;
	public Node SpawnP5;
	public Node Meet;
	public Node Meet1;
	public Node Meet2;
	public Node Meet2up;
	public Node Meet3;
	public Node Meet4;
	public Node Meet5;
	public Node MonsterSpawn;
	public Node MonsterSpawn1;
	public Node MonsterSpawn2;
	public Node MonsterSpawn3;
	public Node MonsterSpawn4;
	public Node MonsterSpawn5;
	public Node MonsterSpawn6;
	public Node MonsterSpawn7;
	public Node MonsterSpawn8;
	
	public AudioClip helloSound;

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
		
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(ShowDialogsList(0.5f,
		                                        new DialogConfig(hero, "hum_mis_20_in_01_vince", 3.5f, null, "start"),
		                                        new DialogConfig(hero, "hum_mis_20_in_02_vince", 4.0f, null, "start"),
		                                        new DialogConfig(hero, "hum_mis_20_in_03_vince", 4.5f, null, "start")
		                                        	));
		yield return new WaitForSeconds(1.0f);

		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
		StartCoroutine(Creep1());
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
		The.ui.CameraFollow(Meet.transform, 25);
		The.ui.LockCamera();
		// Unlike the other levels, this loop only checks that hero is not null; it ends once the
		// hero is within 12 units of SpawnP.
		while (hero != null && Vector3.Distance(hero.transform.position, SpawnP.transform.position) > 12.0f)
		{
			The.Players.Local.MoveHeroOneFrame (GraphDirection.Right);
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		// Each unit gets its own destination through SetTargetNode, except that Archer1 and Masta1
		// both start on SpawnP2.
		Monster Druid1  = Spawn (MonsterKind.Druid, Player.Neutral, SpawnP1);	
		Monster Druid2  = Spawn (MonsterKind.Druid, Player.Neutral, SpawnP3);	
		Monster Archer1 = Spawn (MonsterKind.ElfArcherBoss, Player.Neutral, SpawnP2);	
		Monster Archer2 = Spawn (MonsterKind.ElfArcherBoss, Player.Neutral, SpawnP4);	
		Monster Atara   = Spawn (MonsterKind.Elf, Player.Neutral, SpawnP);	
		Monster Masta1   = Spawn (MonsterKind.Mastadont, Player.Neutral, SpawnP2);	
		Monster Masta2   = Spawn (MonsterKind.Mastadont, Player.Neutral, SpawnP5);	
		Druid1.SetTargetNode(Meet1);
		Druid2.SetTargetNode(Meet2up);
		Archer1.SetTargetNode(Meet2);
		Archer2.SetTargetNode(Meet4);
		Masta1.SetTargetNode(Meet3);
		Masta2.SetTargetNode(Meet5);
		Atara.SetTargetNode(Meet);
		yield return new WaitForSeconds(5.0f);
		// Atara is the one spawned unit left on Player.Neutral; the six others change sides here,
		// 5 s after being sent to their nodes.
		Druid1.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		Druid2.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		Archer1.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		Archer2.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		Masta1.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		Masta2.SetPlayer (The.Players.GetPlayer(Player.AgainstAll));
		yield return new WaitForSeconds(0.5f);
		// Both druids and Atara keep AllowNextSpell unchanged; only the two archers and two
		// mastadonts are set to false.
		Archer1.SpellContainer.AllowNextSpell = false;
		Archer2.SpellContainer.AllowNextSpell = false;
		Masta1.SpellContainer.AllowNextSpell = false;
		Masta2.SpellContainer.AllowNextSpell = false;

		yield return StartCoroutine(ShowDialogsList(
			0.5f,
			new DialogConfig(hero, "hum_mis_20_ou_01_vince", 1.5f, null, "end")
			));
		yield return new WaitForSeconds(1.5f);

		Win();
	}

	/// <summary>
	/// Nine archers, alternating ElfArcher and ElfArcherBoss, are placed one per MonsterSpawn node.
	/// Each gets SetSimpleAi first, then AllowMove is turned off and the ai enabled, so they fight
	/// from their spawn nodes without walking.
	/// </summary>
	private IEnumerator Creep1()
	{
		Monster i1 = Spawn (MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
		i1.SetSimpleAi();
		i1.ai.AllowMove = false;
		i1.ai.Enable();
		Monster i2 = Spawn (MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn1, true);
		i2.SetSimpleAi();
		i2.ai.AllowMove = false;
		i2.ai.Enable();
		Monster i3 = Spawn (MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, true);
		i3.SetSimpleAi();
		i3.ai.AllowMove = false;
		i3.ai.Enable();
		Monster i4 = Spawn (MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn3, true);
		i4.SetSimpleAi();
		i4.ai.AllowMove = false;
		i4.ai.Enable();
		Monster i5 = Spawn (MonsterKind.ElfArcher, Player.Computer, MonsterSpawn4, true);
		i5.SetSimpleAi();
		i5.ai.AllowMove = false;
		i5.ai.Enable();
		Monster i6 = Spawn (MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn5, true);
		i6.SetSimpleAi();
		i6.ai.AllowMove = false;
		i6.ai.Enable();
		Monster i7 = Spawn (MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6, true);
		i7.SetSimpleAi();
		i7.ai.AllowMove = false;
		i7.ai.Enable();
		Monster i8 = Spawn (MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn7, true);
		i8.SetSimpleAi();
		i8.ai.AllowMove = false;
		i8.ai.Enable();
		Monster i9 = Spawn (MonsterKind.ElfArcher, Player.Computer, MonsterSpawn8, true);
		i9.SetSimpleAi();
		i9.ai.AllowMove = false;
		i9.ai.Enable();
		yield break;
	}
}
