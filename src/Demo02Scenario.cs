/*
 * Runs a scripted level with four ant waves and a batch of creeps. The human hero is spawned, then
 * three coroutines run side by side: the main script, the lose check and the win check. The main
 * script waits until WaitForHeroAppearsAt finishes for MeetingPoint. It then starts four ant waves
 * and one batch of computer creeps without waiting on any of them. Each wave sends four ants, one
 * at a time, from its own SpawnPoint toward the matching Antpoint.
 */
using UnityEngine;
using System.Collections;
class Demo02Scenario : NativeScenario
{
	public Node HeroSpawn, MeetingPoint, MeetingPoint1, MeetingPoint2, MonsterSpawn, MonsterSpawn1, MonsterSpawn2;
	/// <summary>
	/// SpawnPointN is used only by AntWaveN, where it is paired with AntpointN.
	/// </summary>
	public Node SpawnPoint1, SpawnPoint2, SpawnPoint3, SpawnPoint4;
	/// <summary>
	/// Each ant must reach its wave's Antpoint before it loses its invulnerability and before the
	/// next ant in that wave is spawned.
	/// </summary>
	public Node Antpoint1, Antpoint2, Antpoint3, Antpoint4;
    /// <summary>
    /// Creep1 puts an Ent on CrSpawn3 and an EntSmall on each of the other five.
    /// </summary>
    public Node CrSpawn1, CrSpawn2,CrSpawn3,CrSpawn4,CrSpawn5,CrSpawn6;
	public AudioClip helloSound;

	/// <summary>
	/// The coroutines are started but not awaited, so the win and lose checks run from the first
	/// frame, in parallel with the scripted waves.
	/// </summary>
	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(LoseCondition());
		StartCoroutine(WinCondition());
	}

	IEnumerator MainScenario()
	{
		// Every wave waits on this call; the 3f is passed to the base helper unchanged.
		yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 3f));
        // The four waves and Creep1 all start on the same frame and run independently;
        // MainScenario finishes right after this.
        StartCoroutine(AntWave());
        StartCoroutine(AntWave2());
        StartCoroutine(AntWave3());
        StartCoroutine(AntWave4());
        StartCoroutine(Creep1());
    }

	IEnumerator LoseCondition()
	{
		yield return StartCoroutine(DefaultLoseCondition());
		Lose();
	}

	IEnumerator WinCondition()
	{
		// When the base win check completes, PreWin runs, then a 2 second pause comes before Win.
		yield return DefaultWinCondition();
        PreWin();
		yield return new WaitForSeconds(2f);
		Win();
	}
    IEnumerator Creep1()
    {

        // No yield comes before these spawns, so all six creeps appear during the StartCoroutine
        // call itself.
        Spawn(MonsterKind.Ent, Player.Computer, CrSpawn3);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn1);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn2);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn4);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn5);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn6);


        yield break;
    }
    /// <summary>
    /// Spawns four GiantAntSmall units in turn from SpawnPoint1. Each one is scaled, made
    /// invulnerable and given a fixed max HP. The wave then waits until WaitForUnitAppearsAt
    /// finishes for that ant at Antpoint1, clears its invulnerability and spawns the next. So each
    /// wave has at most one invulnerable ant of its own at a time. Scale and HP go 0.55/50, 0.6/65,
    /// 0.7/100, 0.65/85, so the third ant is the largest and toughest.
    /// </summary>
    IEnumerator AntWave()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50f);
        // If this wait never finishes, the wave stays here and its remaining ants are never
        // spawned.
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint1, 1f));
        Ant.attackable.ClearInvul();

        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint1, 1f));
        Ant1.attackable.ClearInvul();

        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint1, 1f));
        Ant2.attackable.ClearInvul();

        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint1, 1f));
        Ant3.attackable.ClearInvul();
    }

    /// <summary>
    /// Same four-ant sequence and stats as AntWave, but it runs from SpawnPoint2 to Antpoint2.
    /// </summary>
    IEnumerator AntWave2()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint2, 1f));
        Ant.attackable.ClearInvul();

        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint2, 1f));
        Ant1.attackable.ClearInvul();

        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint2, 1f));
        Ant2.attackable.ClearInvul();

        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint2, 1f));
        Ant3.attackable.ClearInvul();
    }

    /// <summary>
    /// Same sequence as AntWave, using SpawnPoint3 and Antpoint3.
    /// </summary>
    IEnumerator AntWave3()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint3, 1f));
        Ant.attackable.ClearInvul();

        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint3, 1f));
        Ant1.attackable.ClearInvul();

        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint3, 1f));
        Ant2.attackable.ClearInvul();

        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint3, 1f));
        Ant3.attackable.ClearInvul();
    }

    /// <summary>
    /// Same sequence as AntWave, using SpawnPoint4 and Antpoint4; a change to ant stats has to be
    /// repeated in all four wave methods to keep them matching.
    /// </summary>
    IEnumerator AntWave4()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint4, 1f));
        Ant.attackable.ClearInvul();

        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint4, 1f));
        Ant1.attackable.ClearInvul();

        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint4, 1f));
        Ant2.attackable.ClearInvul();

        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85f);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint4, 1f));
        Ant3.attackable.ClearInvul();
    }
}
