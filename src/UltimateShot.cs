/*
 * Burst attack that fires ShotAmount shots spaced DelayBetweenShots apart and then runs the normal
 * cooldown. The target is searched again before each shot. If nothing is in attack range, the unit
 * only turns toward a target beyond it, and a dead caster cancels the burst.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class UltimateShot : NormalAttack
{
    public int ShotAmount = 6;
    public float DelayBetweenShots = 1.0f;

    override protected IEnumerator SpellAction(Attackable target)
    {
        if (spellState != SpellState.Casting && caster != null)
        {
            StopShooting();
            yield break;
        }

        animator.Shooting(animatorSpellKind, true);
        animator.Casting(animatorSpellKind, false);

        // Waits come only between shots: 6 shots at 1 s take about 5 s before the shooting
        // animation stops and the cooldown begins.
        for (int i = 0; i < ShotAmount; i++)
        {
            // Checked before every shot because the caster can die during the waits.
            if (!caster.IsAlive())
            {
                Cancel();
                yield break;
            }
            animator.Shooting(animatorSpellKind, true);

            target = caster.ai.SearchTarget(this); // re-search target
            if (target != null)
            {
                monster.StartLookAt(target.transform.position);
                Effect(caster.transform.position, target.transform.position, target);
            }
            else
            {
                target = caster.ai.SearchTarget(this, false); // re-search target outside of attackrange
                if (target != null)
                {
                    monster.StartLookAt(target.transform.position);
                }
            }
            if (i < ShotAmount - 1)
            {
                yield return new WaitForSeconds(DelayBetweenShots);
            }
        }
        animator.Shooting(animatorSpellKind, false);
        yield return StartCoroutine(DoCooldown());
    }

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }
}
