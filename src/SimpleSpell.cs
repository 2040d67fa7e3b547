/*
 * An attack spell with no target, no caster, no effect and no prediction steps, which never ranks
 * any target as better.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleSpell : AttackSpell
{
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

	protected internal override void Effect (Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
	{}

	internal override bool IsBetterTarget (Attackable a, Attackable b)
	{
		return false;
	}


	protected override void PredictTarget (Attackable someTarget)
	{}

	protected override void UnpredictTarget (Attackable someTarget)
	{}

	/// <summary>
	/// This returns a new empty list for any config and kind.
	/// </summary>
	public override System.Collections.Generic.List<KeyValuePair<string, string>> ToPopup (SpellLevelConfig currentConfig, SpellKind kind)
	{
		return new List<KeyValuePair<string, string>> ();
	}
}
