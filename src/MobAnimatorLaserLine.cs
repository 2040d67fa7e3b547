/*
 * On Play, draws a two-point line from this object 100 units along its forward axis; it clears the
 * line half a second after Stop. The LineRenderer is fetched in Start, so Play must not come
 * earlier.
 */
using UnityEngine;
using System.Collections;

class MobAnimatorLaserLine : MobAnimatorAbstractEffect
{
    private LineRenderer lineRenderer;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    public override void Play(MobAnimator parent, Attackable target)
    {
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(0, this.transform.position);
        // The end point depends only on this object's facing, not on the target: position +
        // forward × 100.
        var direction = (this.transform.rotation * Vector3.forward).normalized * 100;
        Vector3 end = this.transform.position + direction;
        lineRenderer.SetPosition(1, end);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        StartCoroutine(StopRenderer());
    }

    private IEnumerator StopRenderer()
    {
        yield return new WaitForSeconds(0.5f);
        // A vertex count of 0 hides the line. A Play during the 0.5 s wait is still cleared when
        // the wait ends.
        lineRenderer.SetVertexCount(0);
    }
}
