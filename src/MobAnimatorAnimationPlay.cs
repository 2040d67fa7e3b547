/*
 * Plays the named clip on the legacy Animation component when the effect fires; Stop is empty, so
 * the clip runs to its end.
 */
using UnityEngine;

public class MobAnimatorAnimationPlay : MobAnimatorAbstractEffect
{
    public string animationName;
    public override void Play(MobAnimator parent, Attackable target)
    {
        GetComponent<Animation>().Play(animationName);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        
    }
}
