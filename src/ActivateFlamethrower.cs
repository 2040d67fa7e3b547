/*
 * A flamethrower mode for a unit that has a SteamShot spell. The first Effect in a window starts a
 * Timer and passes the duration and shot cost to the SteamShot. Later Effect calls inside that
 * window deal normal spell damage, and Update turns the shooting animation off once the timer runs
 * out. Fire sets a non-stacking burn on each enemy in range and angle that passes FitCategory, and
 * GetVictims makes the matching damage estimate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivateFlamethrower : AttackSpell
{
    public DamageOverTimeNonStack effectPrefab;
    public ResourceConfig shotCost;

    private Timer duration;
    /// <summary>
    /// Starts as a copy of the config list in ManualStart, so SetIncludeCategory can swap it
    /// without changing the config.
    /// </summary>
    List<UnitCategory> IncludeCategory;
    
    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
    {
        base.ManualStart(spellContainer, player, caster, animator);
        IncludeCategory = new List<UnitCategory>(config.IncludeCategory);
    }

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }
    
    public override bool RequiresCaster
    {
        get { return true; }
    }

    protected override void StartSpellAnimation()
    {
        if (animator != null) {
            animator.Casting(animatorSpellKind, true);
        }
    }

    public override SpellKind animatorSpellKind
    {
        get { return SpellKind.ActivateFlamethrower; }
    }

    private void Update()
    {
        // The timer is only cleared when an animator exists; with none, Effect still treats an
        // ended timer as a new window.
        if (duration != null && duration.IsEnded() && animator != null) {
            duration = null;
            animator.Shooting(animatorSpellKind, false);
        }
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        SteamShot steamShot = (SteamShot)caster.monster.SpellContainer.Get(SpellKind.SteamShot);
        if (steamShot != null) {
            // No window or an ended one opens a new window; a running window applies base damage
            // instead.
            if (duration == null || duration.IsEnded()) {
                duration = new Timer(config.Duration);
                steamShot.ActivateFlamethrower(config.Duration, shotCost.Resources, this);
            } else {
                base.Effect(casterPosition, targetPosition, theTarget);
            }
        }
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        // Stops the cast and releases the predicted target when the state has left Casting or the
        // caster is gone or dead. With no caster, these checks are skipped.
        if (spellState != SpellState.Casting && caster != null) {
            UnpredictTarget(target);
            StopShooting();
            yield break;
        }
        if (caster != null) {
            if (caster.gameObject == null || !caster.IsAlive()) {
                UnpredictTarget(target);
                StopShooting();
                yield break;
            }
        }

        // A null caster or target gives Vector3.zero for that position.
        DoEffectWithAnimation(target, caster != null ? caster.transform.position : Vector3.zero, target           != null ? target.Position : Vector3.zero);
        if (caster != null) {
            prefabConfig.attackSound.Play(caster.transform.position);
        }
        yield return StartCoroutine(DoFlamethrowerCooldown());
        
    }

    protected IEnumerator DoFlamethrowerCooldown(float? cooldown = null, bool withGlobalCooldown = true, bool actionEndedOk = true)
    {
        ++CastCount;
        if (cooldown == null) {
            cooldown = config.CooldownDelay;
        }
        // Keeps a cast end time that is already set. Example: end 9, now 10, cooldown 2 gives next
        // 11 and a wait of 1 second. Unset, it becomes now, so the wait is 2 seconds.
        if (CastTimeEnded == null) {
            CastTimeEnded = Time.time;
        }

        spellState = SpellState.Cooldown;
        float next = CastTimeEnded.Value + cooldown.Value;
        DelayTillNextAttack = next;
        VisualCooldownSize = next - Time.time;
        // Other spells may start while this cooldown is still running.
        spellContainer.AllowNextSpell = true;

        float leftCooldown = (next - Time.time);
        // Very small or negative waits are skipped, so no zero-length WaitForSeconds is yielded.
        if (leftCooldown > 0.0001f) {
            yield return new WaitForSeconds(leftCooldown);
        }
        CastTimeEnded = null;

        // Goes back to Idle only if IsIdle agrees; otherwise the state stays Cooldown.
        if (IsIdle()) {
            spellState = SpellState.Idle;
        }
    }

    internal void Fire()
    {
        var cell = caster;
        var inRange = The.Cells.GetEnemiesInRange(cell, config.AttackRange);

        foreach (var target in inRange) {
            if (CanBeTargeted(target) && IsInRange(target) && IsInAngle(target.transform)) {
                float effectPower = config.EffectPower * config.DamageKoef.GetBonus(target.Category);
                // Wooden targets burn with no end; others burn for EffectDuration.
                float duration = target.HasCategory(UnitCategory.Wooden) ? float.PositiveInfinity : config.EffectDuration;
                bool added = DamageOverTimeNonStack.TryAdd(effectPrefab, effectPower, 0, duration, target, BuffType.Burning, caster.player);
                // Effect runs only when a burn was newly added, since the burn does not stack on a
                // burning target.
                if (added) {
                    Effect(cell.Position, target.Position, target);
                }
            }
        }
    }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) 
    {
        List<KeyValuePair<Attackable, float>> victims = new List<KeyValuePair<Attackable, float>>();
        var cell = caster;
        var inRange = The.Cells.GetEnemiesInRange(cell, config.AttackRange);
        foreach (var unit in inRange) {
            if (CanBeTargeted(unit) && IsInRange(unit) && IsInAngle(unit.transform)) {
                float damage = GetDamage(unit);
                // The burn estimate is added only for units not already burning, matching the
                // non-stacking add in Fire.
                if (!unit.buffs.HasBuff(BuffType.Burning)) {
                    damage += config.EffectPower * config.DamageKoef.GetBonus(unit.Category);
                }
                victims.Add(new KeyValuePair<Attackable, float>(unit, damage));
            }
        }
        return victims;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return DefaultIsBetterTarget(a, b);
    }

    /// <summary>
    /// Stores the given list itself, so later changes made by the caller affect targeting.
    /// </summary>
    public void SetIncludeCategory(List<UnitCategory> newIncludeCategory)
    {
        IncludeCategory = newIncludeCategory;
    }

    public override bool FitCategory(Attackable otherMob)
    {
        //модификация для огнемета
        if (otherMob.config == null) { throw new System.Exception("U moba " + otherMob.name + " netu configa!"); }
        // The friendly-fire check applies only to positive (attacking) spells, as in FlameThrower.
        if (config.Kind == SpellComp.Positive && !config.FriendlyFire && player.IsFriend(otherMob.player)) {
            return false;
        }
        // Any excluded category rejects the unit, even if it also has an included category.
        if (config.ExcludeCategory != null) {
            foreach (var excat in config.ExcludeCategory) {
                if (otherMob.HasCategory(excat)) {
                    return false;
                }
            }
        }
        // An empty include list rejects every unit.
        foreach (var cat in IncludeCategory) {
            if (otherMob.HasCategory(cat)) {
                return true;
            }
        }
        return false;
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        var list = new List<KeyValuePair<string, string>>();
        toList("Duration", currentConfig.Duration, list);
        toList("DPS", currentConfig.EffectPower, list);
        toList("AttackDamage", currentConfig.AttackDamage, list);
        toList("BurningTime", currentConfig.EffectDuration, list);
        return list;
    }

}
