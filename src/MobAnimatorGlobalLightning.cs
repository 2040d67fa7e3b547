/*
 * On Play, spawns an explosion and a lightning bolt at the target's position. The bolt's
 * ManualStart gets the target transform and an offset 20 units up. Both are destroyed after
 * duration seconds. Play needs a non-null target; Stop does nothing.
 */
using UnityEngine;

class MobAnimatorGlobalLightning : MobAnimatorAbstractEffect
{
    public Transform Explosion;
    public LightningBolt LightningBolt;

    public float duration;

    public override void Play(MobAnimator parent, Attackable target)
    {
        Transform explosion = (Transform)Instantiate(Explosion, target.Position, Quaternion.identity);
        Destroy(explosion.gameObject, duration);

        Transform inst = (Transform)Instantiate(LightningBolt.transform, target.Position, Quaternion.identity);
        LightningBolt script = inst.GetComponent<LightningBolt>();
        script.ManualStart(target.transform, new Vector3(0, 20, 0));
        Destroy(inst.gameObject, duration);  
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        
    }
}
