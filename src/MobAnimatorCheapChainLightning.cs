/*
 * Chains lightning from target to target with a LightningEffect prefab. The first Play after a
 * reset bursts an explosion on the target and draws from this object; each later Play draws from
 * the previous target's hit object. A null target or Stop restarts the chain.
 */
using UnityEngine;

class MobAnimatorCheapChainLightning : MobAnimatorAbstractEffect
{
    public Transform Explosion;
    public Transform lightningPrefab;

    public float duration = 0.2f;

    private Attackable previousTarget;

    public override void Play(MobAnimator parent, Attackable target)
    {
        if (target == null)
        {
            previousTarget = null;
            return;
        }

        Transform from;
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

        // The instance is left unparented: ManualStart gets both endpoints, the damage zone offset
        // and duration. The object itself is destroyed after 0.5 s.
        var effect = (Transform)Instantiate(this.lightningPrefab);

        effect.GetComponent<LightningEffect>().ManualStart(from.transform, target.hitTarget.transform, target.damageZoneOffset, duration);

        Destroy(effect.gameObject, 0.5f);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        previousTarget = null;
    }
}
