/*
 * Scenario that turns on auto-research, spawns the human hero and then starts a wave coroutine.
 * The coroutine builds wave descriptions for several monster kinds and spawns the Mastadont wave
 * for the computer.
 */
using System.Collections;
using UnityEngine;

public class RalrizoScenario : NativeScenario
{
	public Node weaponDrop;
	public Transform weaponPrefab;

	protected override void StartScenario()
	{
		DevSetup.AutoResearch();
		
		SpawnHero(Player.Human);
		StartCoroutine(MainScenario());
	}

	/// <summary>
	/// Started from StartScenario after the hero exists. It builds WaveInfo values for both players
	/// but spawns only one wave.
	/// </summary>
	IEnumerator MainScenario() // Workaround. We need main-like function
	{
		var ent = new WaveInfo(MonsterKind.AlienWithGun, The.Players.Computer);
		var entBoss = new WaveInfo(MonsterKind.EntBoss, The.Players.Computer);
		var firstWave = new WaveInfo(MonsterKind.Ent, The.Players.Computer);
		var scorpionBossWave = new WaveInfo(MonsterKind.ScorpionBoss, The.Players.Computer);
		var secondWave = new WaveInfo(MonsterKind.Scorpion, The.Players.Computer);
		var finalWave = new WaveInfo(MonsterKind.Mastadont, The.Players.Computer);
		var winWave = new WaveInfo(MonsterKind.RevoGirl, The.Players.Human);
		var outroWave = new WaveInfo(MonsterKind.Airship, The.Players.Human);

		// finalWave is a computer wave of Mastadonts.
		SpawnWave(finalWave, 1, 1, 1.0f);
		yield return new WaitForSeconds(1);
		// The loop runs exactly once, so the coroutine finishes about three seconds after it
		// starts (1 s, then 2 s).
		for (int i = 0; i < 1; i++)
		{
			yield return new WaitForSeconds(2);
		}
	}
}
