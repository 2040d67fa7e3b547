/*
 * Scenario in which both players start from DevSetup.HumanRace progress. On start it runs the
 * RespawnHero coroutine for the human player and turns on auto-research.
 */
using System.Collections;
using UnityEngine;

public class LanvavanScenario : NativeScenario
{
	public Node node2;
	public Node node1;
	public Transform DialogPrefab;

	public override InitialProgress HumanPlayer { get { return DevSetup.HumanRace; } }
	public override InitialProgress ComputerPlayer { get { return DevSetup.HumanRace; } }


	protected override void StartScenario()
	{
		StartCoroutine(RespawnHero(The.Players.Human, 0, 2));
		DevSetup.AutoResearch();
	}

	IEnumerator Scenario()
	{
		// Spawns ten computer scorpions, one per second, so the loop lasts about ten seconds.
		for (int i = 0; i < 10; i++)
		{
			Spawn(MonsterKind.Scorpion, Player.Computer);
			yield return new WaitForSeconds(1);
		}
	}
}
