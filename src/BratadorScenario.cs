/*
 * Scenario setup that turns on auto-research and spawns the human hero plus one computer
 * SteamoCopter with its cinematic max HP set to 20. The class also holds two scripted coroutines.
 * One replays a hero respawn cinematic each time the default lose condition completes. The other
 * spawns an Eagle and then several Hammers at one-second steps.
 */
using System.Collections;
using UnityEngine;

public class BratadorScenario : NativeScenario
{
	public Node weaponDrop;
	public Transform weaponPrefab;

	protected override void StartScenario()
	{
		DevSetup.AutoResearch();

		SpawnHero(Player.Human);
		Monster guy = Spawn(MonsterKind.SteamoCopter, Player.Computer);
		guy.attackable.SetMaxHpCinematic(20f);
	}

	/// <summary>
	/// Runs forever. Each pass first waits for the DefaultLoseCondition coroutine to finish. It
	/// then runs a cinematic with a freshly spawned hero and loops back to wait again. The hero
	/// parameter is overwritten on every pass by the new spawn.
	/// </summary>
	IEnumerator RessurectHero(Monster hero)
	{
		while (true)
		{
			yield return StartCoroutine(DefaultLoseCondition());
			
			The.ui.SetCinematicMode(true);
			yield return new WaitForSeconds(5);
			hero = SpawnHero(Player.Human);
			The.ui.CameraFollowHero(hero, 1, 2);
			
			yield return StartCoroutine(CastSpellByHero(hero, SpellKind.Grenade));
			
			yield return new WaitForSeconds(3);
			
			yield return StartCoroutine(CastSpellByHero(hero, SpellKind.SteamShot));
			
			yield return new WaitForSeconds(2);
			
			// Drives the hero right every frame until a Timer(5) ends, then left for a second
			// Timer(5), so the walk is scripted rather than player-controlled.
			Timer timer = new Timer(5);
			while (!timer.IsEnded())
			{
				The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
				yield return null;
			}
			
			timer = new Timer(5);
			while (!timer.IsEnded())
			{
				The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
				yield return null;
			}
			
			yield return new WaitForSeconds(5);
			// Cinematic mode is switched off only after the final five-second pause, so the player
			// regains control at the very end of the sequence.
			The.ui.SetCinematicMode(false);
			hero.attackable.ClearInvul();
		}
	}

	/// <summary>
	/// Spawns a computer Eagle with 1 max HP, then three human Hammers one second apart, each with
	/// 200000 max HP. The coroutine ends about four seconds after it starts.
	/// </summary>
	IEnumerator MainScenario() // Workaround. We need main-like function
	{
		Monster tweety = Spawn(MonsterKind.Eagle, Player.Computer);
		tweety.attackable.SetMaxHpCinematic(1f);
		
		yield return new WaitForSeconds(1);
		Monster monster = Spawn(MonsterKind.Hammer, Player.Human);
		monster.attackable.SetMaxHpCinematic(200000f);

		yield return new WaitForSeconds(1);
		monster = Spawn(MonsterKind.Hammer, Player.Human);
		monster.attackable.SetMaxHpCinematic(200000f);

		yield return new WaitForSeconds(1);
		monster = Spawn(MonsterKind.Hammer, Player.Human);
		monster.attackable.SetMaxHpCinematic(200000f);
		
		yield return new WaitForSeconds(1);
	}

	
}
