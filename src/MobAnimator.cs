/*
 * Abstract animation interface for mob animators. Subclasses implement state flags, spell and
 * shooting calls, aiming and parameter checks, while ManualStart stores an optional parent
 * animator and the Attackable.
 */
using UnityEngine;

/**
 * Abstract class defines interface which should be supported by any implementation.
 */
public abstract class MobAnimator : Script
{
	protected MobAnimator parent;
	protected Attackable attackable;

	public abstract int CurrentState { get; }

	public abstract void Casting(SpellKind spell, bool isShooting);

	public abstract void Shooting(SpellKind spell, bool isShooting = true, Attackable target = null);

	public abstract void CurrentSpell(SpellKind spell);

	public abstract void WalkType(SpellKind spell);

	public abstract void UnderEffect(SpellKind effect, bool isUnderEffect);

	public abstract bool SeeTarget { set; }

	public abstract bool Walking { set; }

	public abstract bool Running { set; }

	public abstract bool Idle { set; }

	public abstract bool Death { set; }

	public abstract void Reset();

	public abstract void AimAt(Vector3? target);

	public virtual void ManualStart(Monster monster, Attackable attackable1, MobAnimator parent1 = null)
	{
		parent = parent1;
		attackable = attackable1;
	}

	/// <summary>
	/// Returns its own Attackable or, when that is unset, walks up the parent chain; the result is
	/// null if no animator in the chain has one.
	/// </summary>
	public Attackable GetAttackable()
	{
		if (attackable != null)
		{
			return attackable;
		}
		if (parent != null)
		{
			return parent.GetAttackable();
		}
		return null;
	}

	/// <summary>
	/// Defaults for implementations without fades or float parameters: not fading, every float
	/// reads 0, and every event reports true.
	/// </summary>
	public virtual bool IsFading()
	{
		return false;
	}

	public virtual float GetFloat(string s) {
		return 0f;
	}

	public virtual float GetFloat(int hash) {
		return 0f;
	}

	public virtual bool GetEvent(string eventName)
	{
		return true;
	}

	public abstract bool FitsFloat(string paramName, float value);
}
