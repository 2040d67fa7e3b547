/*
 * Minimal test setup that spawns the human hero and one computer Hammer to fight it.
 */
using UnityEngine;

class NewUnit_TestScenario : NativeScenario
{
	protected override void StartScenario()
	{
		SpawnHero(Player.Human);
		Spawn(MonsterKind.Hammer, Player.Computer);
	}
}
