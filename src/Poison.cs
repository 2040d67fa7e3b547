/// <summary>
/// Attack spell that also applies a non-stacking acid damage-over-time effect to biological targets
/// before the regular attack, and prefers targets that do not carry acid yet.
/// </summary>
public class Poison : AttackSpell
{
    public DamageOverTimeNonStack effectPrefab;
    public float MinHpLeft = 1;

    public override bool RequiresCaster { get { return false; } }

    protected internal override void Effect(UnityEngine.Vector3 casterPosition, UnityEngine.Vector3 targetPosition, Attackable target)
    {
        if (target.HasCategory(UnitCategory.Biological))
        {
            // RequiresCaster is false, so caster may be null; the effect is then owned by the
            // spell's own player.
            DamageOverTimeNonStack.TryAdd(effectPrefab, config.EffectPower, MinHpLeft, config.EffectDuration, target, BuffType.Acid, caster != null ? caster.player : player);
        }
        base.Effect(casterPosition, targetPosition, target);
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        float dist = UnityEngine.Vector3.Distance(a.Position, b.Position);
        // Poison status only ranks candidates less than one unit apart; it returns true when a
        // lacks acid and b has it, and otherwise the base ranking decides.
        if (dist < 1)
        {
            bool isDamageA = a.buffs.HasBuff(BuffType.Acid);
            bool isDamageB = b.buffs.HasBuff(BuffType.Acid);
            if (isDamageA && !isDamageB) // unit without Poison Status is more preferable
            {
                return false;
            }
            if (!isDamageA && isDamageB)
            {
                return true;
            }
        }
        return base.IsBetterTarget(a, b);
    }
}
