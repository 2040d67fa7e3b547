/*
 * Channelled flame attack whose phases are driven by expireTimer. When the timer has ended, a call
 * charges the full base cost, sets listener stage 0, stops the shooting animation and opens a new
 * window of config.Duration without firing; the cooldown is scheduled for the end of that window.
 * Calls inside the window set stage 1 and apply a non-stacking burn to fitting enemies in range
 * and angle, each costing only shotCost. Category checks use a private IncludeCategory list,
 * copied from the config and replaceable through SetIncludeCategory.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class FlameThrower : AttackSpell {

    public DamageOverTimeNonStack effectPrefab;
    public ResourceConfig shotCost;

    /// <summary>
    /// An ended timer means the firing window is closed; both CastCost and SpellAction branch on
    /// it.
    /// </summary>
    private Timer expireTimer = new Timer();

    GameResources shotCostResources;

    List<UnitCategory> IncludeCategory;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator) {
        base.ManualStart(spellContainer, player, caster, animator);
        // Copied so the list can be swapped or edited without changing the config.
        IncludeCategory = new List<UnitCategory>(config.IncludeCategory);
        shotCostResources = shotCost.Resources;
    }

    public override TouchInputKind RequiresTouchInput {
        get { return TouchInputKind.None; }
    }

    public override bool RequiresCaster {
        get { return true; }
    }

    public override bool WantsTarget {
        get { return false; }
    }

    protected override IEnumerator SpellAction(Attackable target) {
        if (expireTimer.IsEnded()) {
            if (listener != null) listener.SetSpellStage(0);

            animator.Shooting(animatorSpellKind, false);
            expireTimer = new Timer(config.Duration);
            // The cooldown is started by name when the window closes, not when the window opens.
            Invoke("FlameThrowerCooldown", config.Duration);

            yield return StartCoroutine(StopShootingRoutine(false));
            spellState = SpellState.Idle;
            DelayTillNextAttack = Time.time;
            yield break;
        }

        if (listener != null)
	        listener.SetSpellStage(1);

        animator.Shooting(animatorSpellKind, true);

        foreach (var a in The.Cells.GetEnemiesInRange(caster, config.AttackRange)) {
            if (CanBeTargeted(a) && IsInRange(a, 0, 1) && IsInAngle(a.transform)) {
                // Per-target burn damage is EffectPower times the category bonus, so power 10 with
                // a bonus of 1.5 gives 15.
                var damage = config.EffectPower * config.DamageKoef.GetBonus(a.Category);
                // Wooden targets burn without end; all others burn for config.EffectDuration.
                float effectDuration = a.HasCategory(UnitCategory.Wooden) ? Mathf.Infinity : config.EffectDuration;
                // Effect runs only for targets that accepted the burn.
                if (DamageOverTimeNonStack.TryAdd(effectPrefab, damage, 0, effectDuration, a, BuffType.Burning, caster.player)) {
                    Effect(caster.Position, a.Position, a);
                }
            }
        }

        animator.Shooting(animatorSpellKind, false);
        yield return StartCoroutine(StopShootingRoutine(false));
        spellState = SpellState.Idle;
        DelayTillNextAttack = Time.time;
    }

    private void FlameThrowerCooldown() {
        StartCoroutine(DoCooldown(expires: true, ignoreWithdrawTime: true));
    }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        List<KeyValuePair<Attackable, float>> victims = new List<KeyValuePair<Attackable, float>>();
        // Uses the same filter as SpellAction but lists only targets that are not already burning,
        // each paired with its burn damage.
        foreach (var a in The.Cells.GetEnemiesInRange(caster, config.AttackRange)) {
            if (CanBeTargeted(a) && IsInRange(a, 0, 1) && IsInAngle(a.transform)) {
                var damage = config.EffectPower * config.DamageKoef.GetBonus(a.Category);
                if (!a.buffs.HasBuff(BuffType.Burning)) {
                    victims.Add(new KeyValuePair<Attackable, float>(a, damage));
                }
            }
        }
        return victims;
    }

    public void SetIncludeCategory(List<UnitCategory> newIncludeCategory) {
        IncludeCategory = newIncludeCategory;
    }

    public override bool FitCategory(Attackable otherMob) {
		// A mob without a config is treated as a setup error and throws.
		if (otherMob.config == null) throw new Exception("U moba "+otherMob.name+" netu configa!");
        // Friendly units are refused for positive spells unless friendly fire is on. Exclusions
        // win over inclusions, and a unit matching no included category is rejected, so an empty
        // IncludeCategory rejects every unit.
        if (config.Kind == SpellComp.Positive && !config.FriendlyFire && player.IsFriend(otherMob.player))
            return false;
        if (config.ExcludeCategory != null) {
            foreach (UnitCategory u in config.ExcludeCategory)
                if (otherMob.HasCategory(u))
                    return false;
        }
        foreach (UnitCategory u in IncludeCategory)
            if (otherMob.HasCategory(u))
                return true;
        return false;
    }

    public override GameResources CastCost {
        // Outside a window the full base cost opens one, and inside a window each shot costs only
        // shotCost.
        get { return expireTimer.IsEnded() ? base.CastCost : shotCostResources; }
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
        // Only Duration is listed in the popup.
        toList("Duration", currentConfig.Duration, result);
        return result;
    }
}
