/*
 * Emits countOfEmits particles once per cast: on the first frame that the parent animator's float
 * named eventName is above limit. Casting(…, true) rearms it. Example: with limit 0.5 and the
 * curve going 0.2, 0.6, 0.8, particles are emitted only at 0.6, and not again until the next cast
 * starts.
 */
using UnityEngine;

/// <summary>
/// Эмит по графику
/// </summary>
class MobAnimatorEmitOnCurve : MobAnimatorEmpty
{
    public float limit;
    /// <summary>
    /// Starts false, so one emission can happen before the first cast.
    /// </summary>
    private bool emitted = false;
    public int countOfEmits = 1;
    public string eventName = string.Empty;

    void Start()
    {
        // Only logs the problem; Update still queries the parent with the empty name.
        if (this.eventName == string.Empty)
        {
            Debug.LogError("EventName is not set at " + name);
        }
    }

    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        if (isShooting)
        {
            emitted = false;
        }
    }

    void Update()
    {
        if (emitted)
        {
            return;
        }

        var hitEvent = parent.GetFloat(eventName);
        if (hitEvent > limit)
        {
            GetComponent<ParticleSystem>().Emit(countOfEmits);
            emitted = true;
        }
    }
}
