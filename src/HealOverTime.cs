/*
 * A buff that heals its owner at a constant rate, so that about totalAddedHP is restored over the
 * duration, and it spawns a pinned healing effect.
 */
using UnityEngine;

/// <summary>
/// Лечение
/// </summary>
public class HealOverTime : Buff
{
	private float returnHpOverTimePerSecond;

	public bool ManualStart(float totalAddedHP, float duration, Attackable owner, BuffType type)
	{
		this.type = type;

		expireTime = duration + Time.time;
		// A zero or negative duration leaves the rate at 0, so ManualUpdate heals nothing.
		if(duration > float.Epsilon)
		{
			// For example, 100 HP over 5 seconds gives 20 HP per second, added as 20 × deltaTime
			// each frame.
			returnHpOverTimePerSecond = totalAddedHP / duration;
		}
		this.owner = owner;

		owner.NetworkInstatiateAndPin("BuffEffects/HealingBuffEffect", duration);

		return true;
	}

	internal override void ManualUpdate() {
		if (owner.IsAlive() && returnHpOverTimePerSecond > float.Epsilon)
		{
			owner.AddHP(returnHpOverTimePerSecond * Time.deltaTime);
		}
    }
	public override void DestroyBuff()
	{
		Destroy(gameObject,0.1f);
    }

	internal override void OnOwnerDied()
	{
		owner.buffs.RemoveBuff(this);
	}
}
