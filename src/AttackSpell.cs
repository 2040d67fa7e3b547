/*
 * Handles damage-dealing spells. GetVictims only estimates who a cast would hit and for how much.
 * Effect applies the real hit to the chosen target and then passes to EffectSplash, which damages
 * everything within the splash radius. When SplashMaxMonsterCount has a value, candidates are
 * sorted nearest-first and the loop stops once that many are hit; otherwise every qualifying
 * candidate in range is hit in query order. Damage reserved by PredictTarget is summed per target
 * in predictedTargets, so UnpredictTarget and UnpredictAllTargets can release exactly the amount
 * that was registered.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public abstract class AttackSpell : Spell
{
    /// <summary>
    /// Running total of predicted damage per target that has not been released yet. A target
    /// predicted twice gets both amounts added here, and the whole sum is released with one
    /// UnpredictHit call.
    /// </summary>
    private Dictionary<Attackable, float> predictedTargets = new Dictionary<Attackable, float>();

    public override bool WantsTarget { get { return true; } }

    /// <summary>
    /// Builds (target, damage) pairs without applying any damage. The main target is not excluded
    /// from the splash scan, so it can appear twice: once with direct damage and once with splash
    /// damage.
    /// </summary>
    public virtual List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget = null)
    {
        List<KeyValuePair<Attackable, float>> result = new List<KeyValuePair<Attackable, float>>();
        if (theTarget != null)
        {
            float damage = GetDamage(theTarget);

            // A direct damage of 0.0001 or less is treated as no hit, and the target is left out.
            if (damage > .0001f)
            {
                result.Add(new KeyValuePair<Attackable, float>(theTarget, damage));
            }
        }
        
        if (config.SplashMaxMonsterCount.HasValue)
        {
            int splashCount = 0;
            if (config.SplashAttackDamage > 0)
            {
                List<Attackable> allTargets = new List<Attackable>(The.Cells.GetAttackablesInRange(TargetPlayers, targetPosition, config.SplashAttackRadius));

                // Sorts nearest-first by the difference of squared distances times 100, rounded.
                // Distances of 1.00 and 1.004 give -0.4, which rounds to 0, so the two count as
                // equal and their order is not fixed.
                allTargets.Sort((x, y) =>
                {
                    return Mathf.RoundToInt(((targetPosition - x.Position).sqrMagnitude - 
                        (targetPosition - y.Position).sqrMagnitude) * 100);
                });

                foreach (Attackable other in allTargets)
                {
                    if (CanBeTargeted(other))
                    {
                        // Linear falloff from the centre. With radius 4, a target 1 away gets
                        // power 0.75, and a target at or beyond 4 gets 0 or less and is skipped.
                        float power = 1f - (targetPosition - other.Position).magnitude / config.SplashAttackRadius;
                        if (power > 0)
                        {
                            result.Add(new KeyValuePair<Attackable, float>(other, config.GetSplashDamage(other, power)));
                            splashCount++;
                            // Only entries added to the result count toward the cap, so with a cap
                            // of 3 the loop stops after the third target that passed the filter
                            // and had positive power.
                            if (config.SplashMaxMonsterCount != null && splashCount >= config.SplashMaxMonsterCount)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Without a cap, every attackable in range that fits the category is listed, in
            // whatever order the cell query returns them.
            foreach (Attackable other in The.Cells.GetAttackablesInRange(TargetPlayers, targetPosition, config.SplashAttackRadius))
            {
                if (FitCategory(other))
                {
                    float power = 1f - (targetPosition - other.Position).magnitude / config.SplashAttackRadius;
                    if (power > 0)
                    {
                        result.Add(new KeyValuePair<Attackable, float>(other, config.GetSplashDamage(other, power)));
                    }
                }
            }            
        }

        return result;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        // Releases this spell's predicted damage on the target before the real hit lands, so the
        // prediction for this cast is no longer counted.
        UnpredictTarget(theTarget);

        Attackable textTarget = null;
        // With no caster, the identity rotation is used as the knockback direction.
        var casterRotation = caster == null ? Quaternion.identity : caster.transform.rotation;
        if (theTarget != null)
        {
            float damage = GetDamage(theTarget);
            if (damage > .0001f)
            {
                theTarget.Hit(damage, config.DamageEffects, caster, caster != null ? caster.player : null);
                textTarget = theTarget;

                // Knockback at full power 1, only when PunchSpeed is positive and the hit monster
                // is still active.
                if (config.PunchSpeed > 0 && theTarget.monster != null && theTarget.monster.IsActive())
                {
                    theTarget.monster.Punch(casterRotation, targetPosition, config, 1);
                }
            }
        }
        
        // Splash runs even without a main target. The directly hit target is passed as exclude,
        // which only stops it from being punched a second time in the capped branch. It still
        // takes splash damage.
        if (config.SplashAttackDamage > 0.0001f)
        {
            EffectSplash(targetPosition, casterRotation, textTarget, config, caster, player, CanBeTargeted);
        }
    }

    /// <summary>
    /// Damages casterPlayer.Enemies around targetPosition, filtered by canBeTargeted, using the
    /// falloff from GetSplashAttackPower. casterPlayer is dereferenced, so it must not be null;
    /// caster may be null.
    /// </summary>
    public static void EffectSplash(Vector3 targetPosition, Quaternion casterRotation, Attackable exclude, 
        SpellLevelConfig config, Attackable caster, PlayerClass casterPlayer, Func<Attackable, bool> canBeTargeted)
    {
        if (config.SplashMaxMonsterCount.HasValue)
        {
            int splashCount = 0;

            List<Attackable> allTargets = new List<Attackable>(The.Cells.GetAttackablesInRange(casterPlayer.Enemies, targetPosition, config.SplashAttackRadius));

            allTargets.Sort((x, y) =>
            {
                return Mathf.RoundToInt(((targetPosition - x.Position).sqrMagnitude -
                    (targetPosition - y.Position).sqrMagnitude) * 100);
            });

            foreach (Attackable other in allTargets)
            {
                if (canBeTargeted(other))
                {
                    float power = GetSplashAttackPower(targetPosition, config, caster, other);
                    // Powers of 0.0001 or less deal no damage, and they do not count toward the
                    // cap.
                    if (power > .0001f)
                    {
                        float damage = config.GetSplashDamage(other, power);
                        other.Hit(damage, config.DamageEffects, caster, casterPlayer);

                        // The capped path punches the single monster if it is still alive after
                        // the hit, skipping the excluded main target.
                        if (config.PunchSpeed > 0 && other != exclude && other.monster != null && other.monster.IsAlive())
                        {
                            other.monster.Punch(casterRotation, targetPosition, config, power);
                        }
                        
                        splashCount++;
                        if (config.SplashMaxMonsterCount != null && splashCount >= config.SplashMaxMonsterCount)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            foreach (Attackable other in The.Cells.GetAttackablesInRange(casterPlayer.Enemies, targetPosition, config.SplashAttackRadius))
            {
                if (canBeTargeted(other))
                {
                    float power = GetSplashAttackPower(targetPosition, config, caster, other);
                    if (power > .0001f)
                    {
                        float damage = config.GetSplashDamage(other, power);

                        // The uncapped path punches the whole MonsterStack of the victim's kind in
                        // its group. The stack is looked up before Hit, and it is punched only if
                        // the victim is still active afterwards.
                        if (config.PunchSpeed > 0 && other.monster != null && other.monster.Group != null)
                        {
                            MonsterStack join = other.monster.Group[other.monster.MonsterKind];
                            other.Hit(damage, config.DamageEffects, caster, casterPlayer);
                            if (other.monster.IsActive())
                            {
                                join.PunchStack(casterRotation, targetPosition, config, power);
                            }
                        }
                        else
                        {
                            other.Hit(damage, config.DamageEffects, caster, casterPlayer);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Measures distance surface to surface. With radius 4, a centre distance of 3 and half-widths
    /// of 0.5 for both target and caster, dist is 2 and power is 0.5. Overlapping bodies give a
    /// negative dist, which clamps to power 1.
    /// </summary>
    private static float GetSplashAttackPower(Vector3 targetPosition, SpellLevelConfig config, Attackable caster, Attackable a)
    {
        float dist = Vector3.Distance(targetPosition, a.Position);
        dist -= a.config.HalfWidth + (caster != null ? caster.config.HalfWidth : 0);
        float result = Mathf.Clamp01(1f - dist / config.SplashAttackRadius);
        return result;
    }

    public bool CanKill(Attackable someTarget)
    {
        // Direct damage only, and strictly greater, so damage exactly equal to HP does not count
        // as a kill.
        return GetDamage(someTarget) > someTarget.HP;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return DefaultIsBetterTarget(a, b);
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        // With prediction on, targets already expected to die from pending predicted damage are
        // rejected.
        return player.IsEnemy(victim.player) && FitCategory(victim) &&
            (UsePrediction ? victim.IsPredictedAlive() : victim.IsAlive());
    }

    /// <summary>
    /// Prefers the target this spell can kill. If both can be killed, it takes the one with higher
    /// HP. It returns null when neither can be killed or their HP is within 0.0001, leaving the
    /// choice to the caller.
    /// </summary>
    protected Attackable GetCanKill(Attackable a, Attackable b)
    {
        bool ak = CanKill(a);
        bool bk = CanKill(b);
        if (ak && !bk)
        {
            return a;
        }
        if (!ak && bk)
        {
            return b;
        }
        if (ak && bk && Math.Abs(a.HP - b.HP) > .0001f)
        {
            return a.HP > b.HP ? a : b;
        }
        return null;
    }

    protected override void PredictTarget(Attackable someTarget)
    {
        AttackSpellPredictTarget(someTarget);
    }

    protected void AttackSpellPredictTarget(Attackable someTarget)
    {
        if (UsePrediction && someTarget != null)
        {
            var predictedDamage = GetPredictedDamage(someTarget);
            // Registers the hit on the target and records the same amount here, so the release
            // later subtracts what was added.
            someTarget.PredictHit(predictedDamage, caster);

            if (!predictedTargets.ContainsKey(someTarget))
            {
                predictedTargets.Add(someTarget, 0);
            }
            predictedTargets[someTarget] += predictedDamage;
        }
    }

    private float GetPredictedDamage(Attackable someTarget)
    {
        // The estimate is direct damage plus splash damage at a fixed power of 0.8.
        return GetDamage(someTarget) + config.GetSplashDamage(someTarget, .8f); 
    }

    protected override void UnpredictTarget(Attackable someTarget)
    {
        if (UsePrediction && someTarget != null && predictedTargets.ContainsKey(someTarget))
        {
            // Releases the accumulated amount in one call and forgets the target, so a second
            // unpredict does nothing.
            someTarget.UnpredictHit(predictedTargets[someTarget], caster);
            predictedTargets.Remove(someTarget);
        }
    }

    public override void UnpredictAllTargets()
    {
        // Releases every outstanding prediction, then clears the map so nothing is released twice.
        foreach(var pair in predictedTargets)
        {
            pair.Key.UnpredictHit(pair.Value, caster);
        }
        predictedTargets.Clear();
    }

    /// <summary>
    /// Estimates victims of a walking monster: the distance it covers is EffectDuration times its
    /// speed, and its damage, range and cooldown come from its spell of spellKind at this spell's
    /// level. The monster config is expected to list that spell. caster must be set, since its
    /// position and player are read.
    /// </summary>
    protected List<KeyValuePair<Attackable, float>> CalculateWalkDistanceVictims(Vector3 targetPosition, 
        MonsterKind monsterKind, SpellKind spellKind, float damageScale = 1f, bool limitByDistance = true)
    {
        MonsterLevelConfig target = MonstersSetup.GetMonsterLevelConfig(monsterKind, config.Level);
        float speed = target.UnitLevelConfig.Speed;
        float distance = config.EffectDuration * speed;
        SpellConfig targetSpellConfig = null;
        foreach (var spell in MonstersSetup.GetMonsterConfig(monsterKind, true).SpellConfig)
        {
            if (spell.SpellKind == spellKind)
            {
                targetSpellConfig = spell;
                break;
            }
        }
        SpellLevelConfig targetSpellLevelConfig = targetSpellConfig.MakeLevel(config.Level, null);
        float cooldownDelay = targetSpellLevelConfig.CooldownDelay;
        float damage = targetSpellLevelConfig.AttackDamage * damageScale;
        float attackRange = targetSpellLevelConfig.AttackRange;

        List<KeyValuePair<Attackable, float>> result = new List<KeyValuePair<Attackable, float>>();

        // Starting at -cooldownDelay makes the first candidate at any positive distance pass. With
        // cooldownDelay 1: d=2.5 is taken, 3.2 lies within 1.5 to 3.5 and is skipped, and 4 is
        // taken.
        float lastDistance = -cooldownDelay;

        float left, right;
        // The scan runs forward by the walk distance and back by the attack range, mirrored for
        // players whose default direction is not Right.
        if (player.DefaultDirection == GraphDirection.Right)
        {
            left = -attackRange;
            right = distance; 
        }
        else
        {
            left = distance;
            right = -attackRange;
        }
        
        foreach (Attackable other in The.Cells.GetAttackablesInRange(caster.player.Enemy.player, caster.Position, left, right))
        {
            if (CanBeTargeted(other))
            {
                float d = Vector3.Distance(targetPosition, other.Position);

                if (!limitByDistance || d > (lastDistance + cooldownDelay) || d < (lastDistance - cooldownDelay))
                {
                    result.Add(new KeyValuePair<Attackable, float>(other, damage));
                    lastDistance = d;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Lists the splash lines only when splash damage is positive and attack damage only when
    /// positive, then appends the base entries.
    /// </summary>
    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

        if (currentConfig.SplashAttackDamage > Single.Epsilon)
        {
            toList("SplashAttackDamage", currentConfig.SplashAttackDamage, result);
            toList("SplashAttackRadius", currentConfig.SplashAttackRadius, result);
        }

        if (currentConfig.AttackDamage > Single.Epsilon)
        {
            toList("AttackDamage", currentConfig.AttackDamage, result);
        }

        result.AddRange(base.ToPopup(currentConfig, kind));
        return result;
    }
}
