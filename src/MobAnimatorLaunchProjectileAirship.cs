/*
 * Fires only on every other Play, letting two launchers alternate: with even false on shots 1, 3,
 * 5, with even true on shots 2, 4, 6. The count also advances while the object is inactive.
 */
using UnityEngine;

public class MobAnimatorLaunchProjectileAirship : MobAnimatorLaunchProjectile
{
    public bool even;
    private int shot;

    public override void Play(MobAnimator parent, Attackable target)
    {
        shot++;
        if (shot%2 == (even?0:1) && gameObject.activeInHierarchy)
        {
            base.Play(parent, target);
        }
    }
}
