/*
 * Keeps a single lightning bolt, as a child of this object, aimed at the latest target, and
 * removes it duration seconds after the last Play. Each Play retargets the existing bolt and
 * restarts the removal timer, so quick repeated Plays keep one bolt alive. Deactivating the object
 * removes the bolt at once.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Эффект молнии от цели к цели
/// </summary>
public class MobAnimatorLighting : MobAnimatorAbstractEffect
{
    public LightningBolt LightningBolt;

    private LightningBolt boltScript;

    public float duration = 0.2f;

    public override void Play(MobAnimator parent, Attackable target = null)
    {
        if (target == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (boltScript == null)
        {
            Transform effect = (Transform)Instantiate(LightningBolt.transform, transform.position, Quaternion.identity);
            effect.parent = transform;
            boltScript = effect.GetComponent<LightningBolt>();
        }

        // When the target is the caster itself, an offset 20 units up is passed instead of zero.
        boltScript.ManualStart(target.hitTarget.transform, target == parent.GetAttackable() ? new Vector3(0, 20, 0) : Vector3.zero);
        // The coroutine is started by name so that StopCoroutine can cancel the previous timer
        // before the new one starts.
        StopCoroutine("DestroyAfter");
        StartCoroutine("DestroyAfter");
    }

    public override void Stop(MobAnimator parent, Attackable target = null)
    {
        
    }

    private IEnumerator DestroyAfter()
    {
        yield return new WaitForSeconds(duration);
        // Two more frames pass after the wait before the bolt is destroyed.
        yield return null;
        yield return null;
        if (boltScript != null)
        {
            Destroy(boltScript.gameObject);
            boltScript = null;
        }
    }

    void OnDisable()
    {
        // Deactivation halts DestroyAfter, so the bolt is removed here instead of being left
        // behind.
        if (boltScript != null)
        {
            Destroy(boltScript.gameObject);
            boltScript = null;
        }
    }
}
