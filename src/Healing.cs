/*
 * Heals the caster at once by AttackDamage, removes one Acid buff, and adds a heal-over-time buff
 * when its ManualStart accepts; otherwise the spawned buff is destroyed. The static wereUsed flag
 * is set on every cast.
 */
using UnityEngine;

class Healing : Spell {
    public static bool wereUsed = false;
	public HealOverTime buffPrefab;
    public override bool WantsTarget { get { return false; } }
    public override TouchInputKind RequiresTouchInput { get { return TouchInputKind.None; } }
    public override bool RequiresCaster { get { return false; } }

	protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        wereUsed = true;
        HealOverTime buff = (HealOverTime)Object.Instantiate(buffPrefab);
		caster.AddHP(config.AttackDamage);
		// Only the first Acid buff found is removed.
		Buff b = caster.buffs.GetFirstBuff( BuffType.Acid );
		if( b != null )
			caster.buffs.RemoveBuff( b );
		if( buff.ManualStart( config.EffectPower, config.EffectDuration, caster, BuffType.Healing ) ) {
			caster.AddBuff( buff );
			animator.CurrentSpell( prefabConfig.SpellKind );
		} else {
			Destroy( buff.gameObject );
		}
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return caster.player.IsFriend(victim.player) &&
               victim.HP < victim.MaxHP &&
               FitCategory(victim);
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        // The target with the lowest absolute HP wins, not the one with the lowest percentage.
        return a.HP < b.HP;
    }

    public override bool CheckCaster(bool isAutomatic = false)
    {
        // Casting is allowed only below full health, and the threshold allows for float rounding
        // near 1.
        return base.CheckCaster(false) && caster.HpPercent < 0.9999f;
    }

    public override bool OnEnqueue(int queueSize)
    {
        // Enqueueing is refused once the queue already holds more than one entry.
        return queueSize <= 1 && CheckCaster(false);
    }
}
