/*
 * Works the other way round from a show effect: Play deactivates this object and Stop reactivates
 * it.
 */
using UnityEngine;

/// <summary>
/// Скрыть объект
/// </summary>
public class MobAnimatorHideObject : MobAnimatorAbstractEffect
{
    public override void Play(MobAnimator parent, Attackable target)
    {
        gameObject.SetActive(false);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        gameObject.SetActive(true);
    }
}
