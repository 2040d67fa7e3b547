/*
 * Draws lightning that hops from target to target. The first Play after a reset spawns a
 * short-lived explosion on the target and a bolt from this object; each later Play draws a bolt
 * from the previous target's hit object to the new target. A null target or Stop clears
 * previousTarget and restarts the chain.
 */
using UnityEngine;

public class MobAnimatorChainLightning : MobAnimatorAbstractEffect
{
    public Transform Explosion;
    public LightningBolt LightningBolt;

    public float duration = 0.2f;

    private Attackable previousTarget;

    public override void Play(MobAnimator parent, Attackable target = null)
    {
        // While this object is inactive, Play does nothing and leaves the chain state unchanged.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (target == null)
        {
            previousTarget = null;
            return;
        }

        Transform from;
        // Example: Play(A), Play(B), Play(C) draws bolts this→A, A→B, B→C.
        if (previousTarget == null)
        {
            previousTarget = target;
            //стартовый взрыв
            Transform EffectExplosion = (Transform)Instantiate(Explosion, target.transform.position, Quaternion.identity);
            EffectExplosion.parent = target.transform;
            Destroy(EffectExplosion.gameObject, duration);

            from = transform;
        }
        else
        {
            from = previousTarget.hitTarget.transform;
            previousTarget = target;
        }

        Vector3 damageZoneOffset = target.damageZoneOffset; 
        GameObject sourceTarget = target.hitTarget;

        // The bolt sits at the target's hit object plus its damage zone offset and is parented
        // there so it moves with it; it is destroyed after 0.5 s, whatever duration is.
        Transform effect = (Transform)Instantiate(LightningBolt.transform, sourceTarget.transform.position + damageZoneOffset, Quaternion.identity);
        effect.parent = sourceTarget.transform;

        LightningBolt script = effect.GetComponent<LightningBolt>();
        script.ManualStart(from, Vector3.zero);

        Destroy(effect.gameObject, 0.5f);
    }

    public override void Stop(MobAnimator parent, Attackable target = null)
    {
        previousTarget = null;
    }
}
