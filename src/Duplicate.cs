/*
 * Copies one of the caster's own non-hero monsters by adding a new monster of the same kind for
 * the caster's player at the target's graph position. When targets are compared, the one with the
 * higher weighted buy cost is preferred.
 */
using UnityEngine;

public class Duplicate : Spell {

    public override bool WantsTarget { get { return true; } }

    public override TouchInputKind RequiresTouchInput { get { return TouchInputKind.Attackable; } }

    public override bool RequiresCaster {
        get { return true; }
    }

    public override bool CanBeTargeted(Attackable victim) {
        // Only the owner's own monsters that fit the category and are not heroes qualify, which
        // guarantees theTarget.monster is non-null in Effect.
        return victim.player == player && FitCategory(victim) && victim.monster != null && !victim.IsHero();
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        Monster duplicate = The.gameLogic.AddMonster(caster.player, theTarget.monster.MonsterKind);
        duplicate.graphTraveler.SetGraphPosition(theTarget.graphTraveler.graphPosition);
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        float aCost = GetCostForDuplicate(a);
        float bCost = GetCostForDuplicate(b);
        return aCost > bCost;
    }

    /// <summary>
    /// Weights one crystal as three gold and ignores every other resource; for example, 100 gold
    /// plus 10 crystal scores 130.
    /// </summary>
    private static float GetCostForDuplicate(Attackable a) {
        float cost = 0;
        foreach (var pair in a.monster.config.BuyCost) {
            if (pair.Key == ResourceType.Crystal) {
                cost += 3 * pair.Value;
            } else if (pair.Key == ResourceType.Gold) {
                cost += pair.Value;
            }
        }
        return cost;
    }
}
