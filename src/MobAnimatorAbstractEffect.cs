/*
 * Abstract effect that a MobAnimator plays or stops on a target.
 */
using UnityEngine;

public abstract class MobAnimatorAbstractEffect : Script
{
	public abstract void Play(MobAnimator parent, Attackable target);

	public abstract void Stop(MobAnimator parent, Attackable target);
}
