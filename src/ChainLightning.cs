/*
 * Hits the chosen target, then hops repeatedly to the nearest eligible unit within
 * SplashAttackRadius of the previous victim. It stops after SplashMaxMonsterCount victims in
 * total, and each hop multiplies the damage by Special1. GetVictims builds the ordered list with
 * per-victim damage, and Effect replays that list, hitting each unit in turn. ToPopup repeats the
 * same multiplier sequence to show the damage of each hop. Hero casters pick their target by
 * touching an attackable, while other casters need no touch input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ChainLightning : AttackSpell {
    public Transform Explosion;
    public LightningBolt LightningBolt;

    public override TouchInputKind RequiresTouchInput {
        get {
            if (caster != null && caster.IsHero()){
                return TouchInputKind.Attackable;
            }
            return TouchInputKind.None;
        }
    }

    public override bool RequiresCaster { get { return false; } }

    public override bool WantsTarget { get { return true; } }
    
    public bool CanBeTargetedSecondAsTarget(Attackable victim) { 
        return (config.FriendlyFire || player.IsEnemy(victim.player)) && FitCategory(victim);
    }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        
        List<KeyValuePair<Attackable, float>> victims = new List<KeyValuePair<Attackable, float>>();

        // Units already in the chain are skipped, so a chain never hits the same unit twice.
        List<Attackable> exists = new List<Attackable>();
        float mul = 1;
        
        // The first target takes full damage and is added outside the loop, which is why the loop
        // allows only SplashMaxMonsterCount - 1 hops.
        victims.Add(new KeyValuePair<Attackable, float>(theTarget, GetDamage(theTarget) * mul));
        exists.Add(theTarget);
        
        Attackable prev = theTarget;
        int c = 0; 
        while (c < config.SplashMaxMonsterCount - 1){
            float dist = float.PositiveInfinity;
            Attackable next = null;
            foreach (Attackable other in The.Cells.GetAttackablesInRange((caster != null ? caster.player : player).Enemies, prev.Position, config.SplashAttackRadius)){
                // The caster itself is never a link in the chain.
                if (!exists.Contains(other) && caster != other) {
                    if (CanBeTargetedSecondAsTarget(other)) {
                        float currDist = Vector3.Distance(prev.Position, other.Position);
                        // The nearest candidate wins, and it must be strictly inside the radius;
                        // on a distance tie the first one found is kept.
                        if (currDist < config.SplashAttackRadius && currDist < dist) {
                            dist = currDist;
                            next = other;
                        }
                    }
                }
            }

            if (next != null) {
                // With Special1 0.5 the multipliers run 1, 0.5, 0.25. A negative product ends the
                // chain before that unit is added. A zero product still extends the chain, but
                // LightningEffect then deals no damage.
                mul *= config.Special1;

                if (mul < 0) {
                    break;
                }

                exists.Add(next);
                victims.Add(new KeyValuePair<Attackable, float>(next, GetDamage(next) * mul));
                prev = next;
                c++;
            } else {
                // The chain ends early when no eligible unit lies near the last victim.
                break;
            }
        }
        
        return victims;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        List<KeyValuePair<Attackable, float>> victims = GetVictims(casterPosition, targetPosition, theTarget);

        UnpredictTarget(theTarget);

        // The chain starts from the caster, which may be null; LightningEffect does not read its
        // from argument.
        var prev = caster;

        foreach (var attackable in victims) {
            LightningEffect(prev, attackable.Key, attackable.Value);
            prev = attackable.Key;
        }
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        Attackable canKill = GetCanKill(a, b);
        if (canKill != null) {
            return canKill == a;
        }

        // When neither unit or both can be killed, the one with lower predicted HP is preferred.
        return a.GetPredictedHP() < b.GetPredictedHP();
    }

    protected void LightningEffect(Attackable from, Attackable to, float damage) {
        // Hops with damage at or below 0.0001, such as those from a zero multiplier, neither hit
        // nor animate.
        if (damage > 0.0001f) {
            // The damage is credited to the caster and its player, or to no player when there is
            // no caster.
            to.Hit(damage, config.DamageEffects, caster, caster != null ? caster.player : null);
            if (animator != null) {
                animator.Shooting(animatorSpellKind, true, to);
            }
        }
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
        float mul = 1;
        StringBuilder damage = new StringBuilder();
        // E.g. AttackDamage 30, Special1 0.6 and a count of 3 give "30+18+11", since 10.8 rounds
        // to 11.
        damage.AppendFormat("{0:0}", currentConfig.AttackDamage);
        int c = 0;
        while (c < currentConfig.SplashMaxMonsterCount - 1) {
            mul *= currentConfig.Special1;
            if (mul < 0) {
                break;
            }
            damage.AppendFormat("+{0:0}", currentConfig.AttackDamage * mul);
            c++;
        }
        toList("AttackDamage", damage.ToString(), pairs);
        pairs.AddRange(ToPopupBase(currentConfig));
        return pairs;
    }
    
    protected override void AnimateShooting(Attackable victim = null) {
        if (animator != null) {
            // Only the casting animation runs here; the per-victim Shooting animation is triggered
            // in LightningEffect.
            animator.Casting(animatorSpellKind, false);
        }
    }
}
