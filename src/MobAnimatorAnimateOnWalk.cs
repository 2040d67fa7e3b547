/*
 * Plays the legacy Animation component while the mob walks and stops it when walking ends; with
 * useWalkTypeFilter on, a walk start counts only if the last spell given to WalkType equals
 * walkingType.
 */
using UnityEngine;

public class MobAnimatorAnimateOnWalk : MobAnimatorEmpty
{
    public SpellKind walkingType;
    public bool useWalkTypeFilter = false;
    private SpellKind currentWalkType;

    public override void WalkType(SpellKind spell)
    {
        currentWalkType = spell;
        base.WalkType(spell);
    }

    public override bool Walking
    {
        set
        {
            if (value)
            {
                // The early return also skips base.Walking, so the base never gets a filtered-out
                // walk start.
                if (currentWalkType != walkingType && useWalkTypeFilter)
                {
                    return;
                }

                GetComponent<Animation>().Play();
            }
            else
            {
                GetComponent<Animation>().Stop();
            }
            base.Walking = value;
        }
    }
}
