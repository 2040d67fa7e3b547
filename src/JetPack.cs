/*
 * Turns the caster into a temporary flyer that sets nearby enemies burning. The first Effect lifts
 * the caster, switches it from Ground to Flying, and raises its speed by Special1. It also points
 * any flamethrower spell the caster has at flying units. FlyAndLand applies burning each tick
 * until Duration ends, the caster dies, or a second Effect sets forceStop. Land then restores the
 * caster's category, keeps burning for up to two seconds, and unlocks the death that stayed locked
 * all flight. The flags flying, locked and forceStop coordinate these coroutines with Effect and
 * Cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class JetPack : Spell {
    public DamageOverTimeNonStack effectPrefab;
    /// <summary>
    /// Found lazily by exact type the first time a living caster is checked, then cached; with
    /// several matches, the last one in the list wins.
    /// </summary>
    ActivateFlamethrower flamethrower;
    /// <summary>
    /// Set in FlyAndLand and cleared at the start of Land, so the landing steps and UnlockDeath run
    /// once per flight.
    /// </summary>
    private bool locked;
    /// <summary>
    /// Stays true until Land finishes, including the landing burn; a cast during that span only
    /// sets forceStop.
    /// </summary>
    private bool flying;
    /// <summary>
    /// Ends the flight loop early and also cuts short the landing burn loop in Land.
    /// </summary>
    private bool forceStop;

    private void UpdateFlamethrower(bool fly) {
        if (flamethrower == null && Attackable.IsAlive(caster)) {
            foreach (Spell spell in caster.monster.SpellContainer.allSpells) {
                if (spell.GetType() == typeof(ActivateFlamethrower)) {
                    flamethrower = (ActivateFlamethrower) spell;
                }
            }
        }

        if (flamethrower == null) {
            return;
        }

        // Flying restricts the flamethrower to Flying units, and landing restricts it to Ground
        // units.
        if (fly){
            flamethrower.SetIncludeCategory( new List<UnitCategory>(){UnitCategory.Flying} );
        } else {
            flamethrower.SetIncludeCategory( new List<UnitCategory>(){UnitCategory.Ground} );
        }
    }

    public override bool WantsTarget { get { return false; } }

    public override bool RequiresCaster { get { return true; } }

    public override bool CanBeTargeted(Attackable victim) { return player.IsEnemy(victim.player) && FitCategory(victim); }

    protected override IEnumerator SpellAction(Attackable target) {
        // When the spell has left the Casting state or the caster is gone, the predicted target is
        // released and shooting stops without any effect; a null caster skips both checks.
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

        // A missing caster or target is passed as the zero vector.
        DoEffectWithAnimation(target, caster != null ? caster.transform.position : Vector3.zero, 
            target != null ? target.Position : Vector3.zero);

        if (caster != null) {
            prefabConfig.attackSound.Play(caster.transform.position);
        }
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        // Casting again while airborne requests an early landing instead of starting a new flight.
        if (flying) {
            forceStop = true;
            return;
        }
        flying = true;
        caster.graphTraveler.Fly(2, 1);
        caster.buffs.RemoveBuff(BuffType.Frozen);
        caster.ChangeUnitCategory(UnitCategory.Ground, UnitCategory.Flying);
        animator.WalkType(animatorSpellKind);
        // A one-unit cooldown starts at takeoff; the full cooldown follows at the end of
        // FlyAndLand.
        StartCoroutine(DoCooldown(1) );
        // Clears any stale stop request so it cannot end the new flight at once.
        forceStop = false;
        StartCoroutine(FlyAndLand(config.Duration));
    }

    public override void Cancel() {
        base.Cancel();
        // Without an active flight, locked is false, so Land only rechecks drops and clears
        // flying.
        StartCoroutine(Land());
    }

    public override void CancelRemove() {
        if (animator != null) {
            animator.WalkType(SpellKind.None);
        }
    }

    private IEnumerator Land() {

        if (locked) {

            locked = false;

            // The caster is read once, so the rest of the landing works on the same unit across
            // the waits below.
            Attackable realCaster = caster;

            if (realCaster != null) {

                if (Attackable.IsAlive(realCaster)) {
                    realCaster.graphTraveler.Land(2, 1);
                    Timer timer = new Timer(2);
                    // Burning continues through the two-second descent, ticking every 0.1 s scaled
                    // by DelayScale.
                    while (!timer.IsEnded() && !forceStop && Attackable.IsAlive(realCaster)) {
                        DamageEnemies();
                        yield return new WaitForSeconds(QualityDetection.DelayScale*0.1f);
                    }

                    if (animator != null) {
                        animator.WalkType(SpellKind.None);
                    }

                } else {
                
                    // A dead caster is not flown down; it is dropped at its horizontal offset plus
                    // its graph position plus one velocity step, at zero height offset.
                    realCaster.graphTraveler.enabled = false;
                    animator.WalkType(SpellKind.None);
                    Vector3 pos = new Vector3(realCaster.graphTraveler.offset.x, 0, realCaster.graphTraveler.offset.z) +
                                    realCaster.graphTraveler.graphPosition.GetRealPosition();
                    realCaster.monster.Drop(pos + realCaster.graphTraveler.GetVelocity(), 0);
                }

                if (realCaster != null) {
                    // Both the living and dead branches restore the Ground category and release
                    // the death lock taken in FlyAndLand.
                    realCaster.ChangeUnitCategory(UnitCategory.Flying, UnitCategory.Ground);
                    realCaster.monster.UnlockDeath();
                }
            }
        }

        // Every dropped resource in the scene rechecks collection after the landing.
        foreach (AbstractDroppedResource drop in FindObjectsOfType(typeof(AbstractDroppedResource)) ) {
            drop.CheckCollected();
        }
        flying = false;
    }

    private IEnumerator FlyAndLand(float effectDuration) {

        // Death stays locked for the whole flight and is unlocked only in Land.
        caster.monster.LockDeath();
        locked = true;
        Timer timer = new Timer(effectDuration);
        if (caster != null && caster.monster != null) {
            OnStartFly();
        }

        // The first burn tick comes 0.1 s after takeoff.
        yield return new WaitForSeconds(0.1f);

        while (!timer.IsEnded() && Attackable.IsAlive(caster) && !forceStop) {
            DamageEnemies();
            yield return new WaitForSeconds(QualityDetection.DelayScale*0.1f);
        }

        // Cleared so an early stop does not also cut short the landing burn in Land.
        forceStop = false;

        OnEndFly();
        StartCoroutine(Land());

        // The full cooldown runs while Land proceeds in its own coroutine.
        yield return StartCoroutine(DoCooldown());
    }

    private void DamageEnemies() {

        if (caster != null) {
            foreach (Attackable target in The.Cells.GetEnemiesInRange(caster, config.AttackRange)) {
                if (CanBeTargeted(target) && IsInRange(target)) {
                    
                    // Wooden targets burn with no time limit, while all others burn for
                    // EffectDuration.
                    float duration = target.HasCategory(UnitCategory.Wooden) ? 
                        float.PositiveInfinity : config.EffectDuration; 
                    
                    DamageOverTimeNonStack.TryAdd(effectPrefab, config.AttackDamage, 0, duration, target, BuffType.Burning, caster.player);
                }
            }
        }
    }

    private void OnStartFly() {
        // Speed is raised additively, but OnEndFly resets it to the configured Speed instead of
        // subtracting Special1.
        caster.monster.graphTraveler.SetSpeed(caster.monster.graphTraveler.GetSpeed() + config.Special1);
        UpdateFlamethrower(true);
    }

    private void OnEndFly() {
        if (Attackable.IsAlive(caster)) {
            caster.monster.graphTraveler.SetSpeed(caster.config.Speed);
        }
        UpdateFlamethrower(false);
    }

    /// <summary>
    /// Every target counts as better, because the spell chooses no target.
    /// </summary>
    internal override bool IsBetterTarget(Attackable a, Attackable b) { return true; }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
        toList("Duration", currentConfig.Duration, pairs);
        toList("UnitSpeed", currentConfig.Special1, pairs);
        toList("DPS", currentConfig.AttackDamage, pairs);
        toList("BurningTime", currentConfig.EffectDuration, pairs);
        return pairs;
    }
    
    public override KeyValuePair<string, string> GetPopupParam(SpellParamKind spellParamKind, float value) {
        switch (spellParamKind) {
            case SpellParamKind.Duration:
                return new KeyValuePair<string, string>("Duration", Utils.NormSigned(value));
            case SpellParamKind.Special1:
                return new KeyValuePair<string, string>("UnitSpeed", Utils.NormSigned(value));
            case SpellParamKind.AttackDamage:
                return new KeyValuePair<string, string>("DPS", Utils.NormSigned(value));
            case SpellParamKind.EffectDuration:
                return new KeyValuePair<string, string>("BurningTime", Utils.NormSigned(value));
            default:
                return base.GetPopupParam(spellParamKind, value);
        }
    }
}
