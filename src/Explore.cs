/*
 * A spell that needs no target or caster, and whose effect sets the player's vision from the x
 * position of the player's default target.
 */
using UnityEngine;

class Explore : Spell {
	public override bool WantsTarget {
		get {
			return false;
		}
	}

	public override bool RequiresCaster {
		get {
			return false;
		}
	}

	public override bool CanBeTargeted (Attackable victim) {
		return false;
	}

	protected internal override void Effect (Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
	{
		player.Vision.SetVision(player.DefaultTarget.transform.position.x);
	}

	internal override bool IsBetterTarget (Attackable a, Attackable b)
	{
		return false;
	}
}
