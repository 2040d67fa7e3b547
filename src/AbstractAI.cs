using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of a unit's AI: target search and casting at a target for the AIs built on it. On its own
/// (a unit with no mind of its own) it does nothing. Disable stops the AI's coroutines; Enable
/// starts it again.
/// </summary>
public class AbstractAI : MonoBehaviour {
    public enum AiType {
        None,
        AbstractAI,
        MobAI,
        SimpleMobAI,
        SkirmishHeroAI,
        HeroAI,
    }

    internal Monster monster;
    internal Attackable attackable;
    internal SpellContainer SpellContainer;

    internal bool AiRunning;

    /// <summary>
    /// Whether the AI may walk the unit (scripted scenes hold units in place).
    /// </summary>
    internal bool AllowMove = true;

    public virtual AiType GetAI() {
        return AiType.AbstractAI;
    }

    public virtual void ManualAwake() {
        AiRunning = false;
        AllowMove = true;
    }

    public virtual void ManualStart(bool isIdle) {
        if (monster == null) {
            monster = GetComponent<Monster>();
        }
        if (attackable == null) {
            attackable = GetComponent<Attackable>();
        }
        if (SpellContainer == null && monster != null) {
            SpellContainer = monster.SpellContainer;
        }
    }

    public virtual void RunAI() {
        AiRunning = true;
    }

    public virtual bool IsIdle() {
        return false;
    }

    /// <summary>
    /// The unit was hit; AIs that wait for enemies wake up.
    /// </summary>
    public virtual void OnHit(float damage) {
    }

    public bool IsAlive() {
        return monster != null ? monster.IsAlive() : Attackable.IsAlive(attackable);
    }

    public void Disable() {
        enabled = false;
        StopAllCoroutines();
        AiRunning = false;
    }

    public void Enable() {
        enabled = true;
        // An AI is ready to run once it has the unit's spells.
        if (!AiRunning && SpellContainer != null && IsAlive()) {
            RunAI();
        }
    }

    /// <summary>
    /// The best target of the spell that the unit sees: within the attack range, or with
    /// inAttackRange false anywhere in its vision range.
    /// </summary>
    public Attackable SearchTarget(Spell spell, bool inAttackRange = true) {
        if (attackable == null || spell == null || The.Cells == null) {
            return null;
        }
        float range = spell.config.AttackRange;
        if (!inAttackRange && attackable.config != null) {
            range = Mathf.Max(range, attackable.config.VisionRange);
        }
        Attackable best = null;
        foreach (var candidate in The.Cells.GetAttackablesInRange(spell.TargetPlayers, attackable.Position, range)) {
            if (!spell.CanBeTargeted(candidate)) {
                continue;
            }
            bool fits = inAttackRange
                ? spell.IsInRangeAndVision(candidate)
                : The.gameLogic == null || The.gameLogic.IsVisible(attackable.player, candidate, attackable);
            if (fits && (best == null || spell.IsBetterTarget(candidate, best))) {
                best = candidate;
            }
        }
        return best;
    }

    /// <summary>
    /// Tries the spells at the target: Casting when one casts (or already does), NotInAngle when
    /// one could but the unit must turn first.
    /// </summary>
    public CastResult TryCastSpells(Attackable target, out Spell currentSpell) {
        currentSpell = null;
        CastResult result = CastResult.DoNotCasting;
        if (SpellContainer == null) {
            return result;
        }
        bool canWalk = true;
        bool canTurn = true;
        foreach (var spell in new List<Spell>(SpellContainer.allSpells)) {
            if (spell == null) {
                continue;
            }
            CastResult spellResult = TryCastSpell(target, spell, ref canWalk, ref canTurn);
            if (spellResult == CastResult.Casting) {
                currentSpell = spell;
                return CastResult.Casting;
            }
            if (spellResult == CastResult.NotInAngle && result == CastResult.DoNotCasting) {
                currentSpell = spell;
                result = CastResult.NotInAngle;
            }
        }
        return result;
    }

    /// <summary>
    /// Tries one spell at the target. canWalk is cleared when the cast keeps the unit standing,
    /// canTurn when the unit must turn towards the target first.
    /// </summary>
    public CastResult TryCastSpell(Attackable target, Spell spell, ref bool canWalk, ref bool canTurn) {
        if (spell.IsCasting()) {
            canWalk &= spell.config.CanWalkAndCast;
            return CastResult.Casting;
        }
        if (target == null || !spell.CanCast() || !spell.IsInRangeAndVision(target)) {
            return CastResult.DoNotCasting;
        }
        if (spell.WantsTarget && !spell.CanBeTargeted(target)) {
            return CastResult.DoNotCasting;
        }
        if (!spell.IsInAngle(target.transform)) {
            canTurn = false;
            return CastResult.NotInAngle;
        }
        if (spell.Cast(spell.WantsTarget ? target : null, true)) {
            canWalk &= spell.config.CanWalkAndCast;
            return CastResult.Casting;
        }
        return CastResult.DoNotCasting;
    }
}
