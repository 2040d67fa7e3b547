/*
 * Spawns monsters through the game logic at its slot's node, and can spawn one initial monster for
 * a set player when created. It keeps the monsters it spawned so CanBuild can check the allowed
 * kinds and a count cap, dropping dead ones first when ReuseDeadMonsters is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterSpawn : Spawn {

	#region Public Fields
	public List<MonsterKind> AllowedMonsters;
	public Player InitialPlayer;
	public MonsterKind InitialMonster;
	/// <summary>
	/// Zero means unlimited; with 3, a fourth tracked monster is refused.
	/// </summary>
	public int MonsterLimit;
	public bool ReuseDeadMonsters;
	#endregion

	#region Private Fields
	internal Monster monster;
	private List<Monster> spawnedMonsters = new List<Monster>();
	#endregion

	#region Unity Lifecycle
	override public void OnCreate() {
		
		if (InitialMonster != MonsterKind.None) {
			if (InitialPlayer == Player.None) {
				Debug.LogError("Failed to spawn initial monster without a player at slot " + name);
			} else {
				AddMonster(InitialMonster, The.Players.GetPlayer(InitialPlayer));
			}
		}
	}
	#endregion
	public Monster AddMonster(MonsterKind monsterKind, PlayerClass player) {
		if (!CanBuild(monsterKind)) {
			return null;
		}
		monster = The.gameLogic.AddMonster
			(player,
				monsterKind,
				slot.Node
			);
		if (monster != null) {
			spawnedMonsters.Add(monster);			
		}
		return monster;
	}

	public bool CanBuild(MonsterKind monsterKind) {
		if (ReuseDeadMonsters) {
			// Without this pruning, dead monsters still count toward MonsterLimit.
			spawnedMonsters.RemoveAll(x => !x.IsAlive());
		}
		return AllowedMonsters.Contains(monsterKind) &&
		(MonsterLimit == 0 || spawnedMonsters.Count < MonsterLimit);
	}
}
