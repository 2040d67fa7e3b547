/*
 * On Play, spawns an unparented copy of effectPrefab at the target's current position and destroys
 * it after duration seconds. The copy does not follow the target, and Stop does nothing.
 */
using UnityEngine;

public class MobAnimatorInstantiateEffect : MobAnimatorAbstractEffect
{
    public Transform effectPrefab;
    public float duration;

    public override void Play(MobAnimator parent, Attackable target)
    {
       var instance = (Transform)Instantiate(effectPrefab);
        instance.position = target.transform.position;
        Destroy(instance.gameObject, duration);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        
    }
}
