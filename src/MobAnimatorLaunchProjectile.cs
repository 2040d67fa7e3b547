/*
 * Fires one projectile per Play at the target's hit object. It passes on speed, a random hit
 * sound, keepProjectile, the spell and a starting velocity. A null target launches nothing, and
 * Stop does nothing.
 */
using UnityEngine;

/// <summary>
/// Запустить снаряд
/// </summary>
public class MobAnimatorLaunchProjectile : MobAnimatorAbstractEffect
{
    public Projectile rocketPrefab;
    public SoundPool hitSound;
    public float speed;
    public bool keepProjectile;
    public Vector3 initialProjectileSpeed = Vector3.zero;
    public Vector3 defaultOffset;
    /// <summary>
    /// Not assigned in this class; whatever it holds when Play runs is passed to the projectile.
    /// </summary>
    internal Spell spell;

    public override void Play(MobAnimator parent, Attackable target)
    {
        if (target != null)
        {
            var projectile = (Projectile)Instantiate(rocketPrefab);
            var startPosition = transform.position;
            // When the shooter is not visible in the stack, the launch point moves from this
            // transform to the shooter's root position plus defaultOffset.
            if (!parent.GetAttackable().IsVisibleInStack())
            {
                startPosition = parent.GetAttackable().transform.position + defaultOffset;
            }
            // initialProjectileSpeed is given in the shooter's local space and rotated into world
            // space by its root rotation; for example, (0, 0, 5) becomes 5 along the shooter's
            // facing.
            projectile.ManualStart(
                startPosition, 
                target.hitTarget, 
                speed, 
                target, 
                hitSound.GetRandomSound(), 
                keepProjectile, 
                spell,
                parent.GetAttackable().transform.rotation * initialProjectileSpeed);
         }
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {

    }
}
