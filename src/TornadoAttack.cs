/*
 * Lifts whole monster stacks into a spinning tornado and later drops or flings them when the spell
 * is cancelled. SpellAction captures the stack that a target belongs to. It records the stack in
 * victims and its members in allVictims, switches them from ground to flying, and starts them
 * rotating around the caster. Cancel undoes this. Stacks that still have members fall or fly off
 * depending on their height relative to the caster. Captured monsters no longer in a released
 * stack are dropped without damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class TornadoAttack : Spell
{
    /// <summary>
    /// Captured stacks, each with a vector whose x component CancelVictim uses as the horizontal
    /// throw direction.
    /// </summary>
    private Dictionary<MonsterStack, Vector3> victims = new Dictionary<MonsterStack, Vector3>();
    /// <summary>
    /// Every captured monster, so CanBeTargeted skips monsters already in the tornado.
    /// </summary>
    private HashSet<Monster> allVictims = new HashSet<Monster>();

    public override bool WantsTarget
    {
        get { return true; }
    }

    public override bool RequiresCaster
    {
        get { return true; }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        // Only monsters in an active group, not already captured and not the caster itself, can be
        // picked up.
        return victim.monster != null
        && FitCategory(victim)
        && !allVictims.Contains(victim.monster)
        && victim.monster.Group != null
        && victim.monster.Group.IsActive
        && victim != caster;
    }

    /// <summary>
    /// The effect runs in SpellAction rather than here.
    /// </summary>
    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        var group = target.monster.Group;
        var stack = group[target.monster.MonsterKind];

        if (victims.ContainsKey(stack))
        {
            // Hitting a stack that is already captured releases everything captured so far.
            Cancel();
            yield break;
        }

        // Registered with a zero vector before RotateStack receives the dictionary.
        victims.Add(stack, default(Vector3));

        foreach (var victim in stack)
        {
            allVictims.Add(victim);

            foreach (var other in stack)
            {
                // Every member becomes flying while carried; Cancel restores the category with
                // RestoreCategory.
                other.attackable.ChangeUnitCategory(UnitCategory.Ground, UnitCategory.Flying);
            }
        }

        stack.Visible.animator.UnderEffect(animatorSpellKind, true);
        stack.Visible.RotateStack(caster, victims);

        StartCoroutine(StopShootingRoutine(true));
        spellState = SpellState.Idle;
        // Returns to idle and sets the next-attack delay to the current time right after a
        // capture.
        DelayTillNextAttack = Time.time;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        // Always true, so any candidate replaces the current pick.
        return true;
    }

    public override void Cancel()
    {
        base.Cancel();

        foreach (var item in victims)
        {
            var stack = item.Key;
            var win = stack.Visible;

            // Empty stacks are skipped, so their former members stay in allVictims for the loop
            // below.
            if (stack.Count == 0) continue;

            foreach (var victim in stack)
            {
                victim.attackable.RestoreCategory();
                allVictims.Remove(victim);
            }

            CancelVictim(stack, win, item);
        }

        // The remaining captured monsters drop at their nearest graph position with zero damage,
        // get their death unlocked, and have their AI notified.
        foreach (var item in allVictims)
        {
            if (item != null)
            {
                var pos = item.graphTraveler.graph.GetNearestPosition(item.transform.position, item.attackable.player.DefaultDirection);

                item.Drop(pos.GetRealPosition() + item.graphTraveler.offset, 0, config.DamageEffects);

                item.animator.UnderEffect(animatorSpellKind, false);
                item.UnlockDeath();
                item.ai.OnHit(0);
            }
        }

        victims.Clear();
        allVictims.Clear();
    }

    private void CancelVictim(MonsterStack stack, Monster victim, KeyValuePair<MonsterStack, Vector3> s)
    {
        victim.animator.UnderEffect(animatorSpellKind, false);
        victim.ActivateStackAndRPC(false);

        // Height of the visible monster above the caster's level, after subtracting its own
        // resting y offset.
        var zDistance = victim.transform.position.y - caster.transform.position.y - victim.graphTraveler.offset.y;

        float time;

        if (zDistance > 0)
        {
            time = MathUtils.GetDropTime(zDistance);
        }
        else
        {
            // When the monster is not above the caster, the negated height becomes the flight
            // time.
            time = -zDistance;
        }

        var direction = s.Value;
        direction.z = 0;
        direction.y = 0;

        // Landing x is the current x plus time times direction.x, so a time of 0.5 with
        // direction.x of 4 lands 2 units along x, at the caster's y and z.
        var realPos = new Vector3(victim.transform.position.x + time * direction.x, caster.transform.position.y, caster.transform.position.z);

        var pos = s.Key.Visible.graphTraveler.graph.GetNearestPosition(realPos, victim.attackable.player.DefaultDirection);
        
        if (zDistance > 0)
        {
            foreach (var stackItem in stack)
            {
                // Stacks above the caster fall and take AttackDamage; others fly to the point at
                // their own speed.
                stackItem.Drop(pos.GetRealPosition() + victim.graphTraveler.offset, config.AttackDamage, config.DamageEffects);
            }
        }

        else
        {
            foreach (var stackItem in stack)
            {
                stackItem.FlyTo(pos.GetRealPosition() + victim.graphTraveler.offset, direction, stackItem.config.UnitLevelConfig.Speed);
            }
        }
    }
}
