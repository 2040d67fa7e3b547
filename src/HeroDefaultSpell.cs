using UnityEngine;

/// <summary>
/// A hero's default shot: a normal attack whose base damage a hero spell may raise (a combo), and
/// which tells the AI how many shots a victim needs.
/// </summary>
public class HeroDefaultSpell : NormalAttack {
    protected virtual float GetBaseAttackDamage() {
        return config.AttackDamage;
    }

    /// <summary>
    /// The config's damage to the target (its category bonuses) scaled to the base damage.
    /// </summary>
    public override float GetDamage(Attackable target) {
        float damage = config.GetDamage(target);
        if (config.AttackDamage <= 0.0001f) {
            return damage;
        }
        return damage * GetBaseAttackDamage() / config.AttackDamage;
    }

    /// <summary>
    /// Shots until the damage is above the victim's hit points.
    /// </summary>
    public virtual int GetNeededShotCountToKill(Attackable victim) {
        float damage = GetDamage(victim);
        if (damage <= 0.0001f) {
            return int.MaxValue;
        }
        return Mathf.FloorToInt(victim.HP / damage) + 1;
    }
}
