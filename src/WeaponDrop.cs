/*
 * Pickup that, when the hero walks over it, unlocks and researches its spell for the local player
 * and destroys its GameObject. It returns Destroyed so the edge removes it; other walkers pass
 * over it.
 */
using System;
using UnityEngine;

public class WeaponDrop : GraphObject
{
	public override WalkResult OnWalked(GraphTraveler walker)
	{
		if (walker.IsHero())
		{
			The.Players.Local.sessionPlayer.UnlockSpellRaw(this.spell);
			The.Players.Local.UnlockSpellForScene(this.spell, 1);
			The.Players.Local.ResearchSpell(this.spell, false);
			UnityEngine.Object.Destroy(base.gameObject);
			return WalkResult.Destroyed;
		}
		return WalkResult.None;
	}

	public override GraphPosition GraphPosition { get; set; }

	public void ManualStart(GraphPosition graphPosition, SpellKind weapon)
	{
		this.GraphPosition = graphPosition;
		this.spell = weapon;
	}

	public SpellKind spell;
}
