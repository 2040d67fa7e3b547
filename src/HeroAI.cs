using System.Collections;
using UnityEngine;

/// <summary>
/// The AI of a hero the player steers: the player walks it and casts its spells; while it stands
/// (or walks, with a spell cast on the move), it shoots its default attack at the best enemy it sees in range, turning to it first, and its
/// automatic spells cast themselves.
/// </summary>
public class HeroAI : AbstractAI {
    private const float ReactionTime = 0.1f;

    public override AiType GetAI() {
        return AiType.HeroAI;
    }

    public override void ManualStart(bool isIdle) {
        base.ManualStart(isIdle);
        RunAI();
    }

    public override void RunAI() {
        if (!AiRunning) {
            AiRunning = true;
            StartCoroutine(AI());
        }
    }

    /// <summary>
    /// Spells marked automatic (a reload when the ammunition is out) cast themselves when they
    /// can.
    /// </summary>
    private void CastAutomaticSpells(Spell defaultSpell) {
        if (SpellContainer == null) {
            return;
        }
        foreach (var spell in SpellContainer.allSpells.ToArray()) {
            if (spell != null && spell != defaultSpell && spell.config.Automatic && spell.CanCast(true)) {
                spell.Cast(null, true);
            }
        }
    }

    private IEnumerator AI() {
        yield return null;
        var delay = new WaitForSeconds(QualityDetection.DelayScale * ReactionTime);
        while (IsAlive() && enabled) {
            Spell defaultSpell = SpellContainer != null ? SpellContainer.DefaultSpell : null;
            if (defaultSpell != null && (monster.State != MonsterState.Walk || defaultSpell.config.CanWalkAndCast)
                && !SpellContainer.IsCasting()) {
                Attackable target = SearchTarget(defaultSpell);
                monster.CurrentTarget = target;
                if (target != null && defaultSpell.CanCast()) {
                    if (defaultSpell.IsInAngle(target.transform)) {
                        defaultSpell.Cast(defaultSpell.WantsTarget ? target : null, true);
                    } else {
                        monster.StartLookAtTarget(target);
                    }
                }
            }
            CastAutomaticSpells(defaultSpell);
            yield return delay;
        }
        AiRunning = false;
    }
}
