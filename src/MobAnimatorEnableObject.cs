/*
 * Shows this object when the effect plays, and hides it again after timeout seconds, or on Stop
 * when there is no timeout; Start hides it at first. Play can first wait startDelay seconds.
 * Coroutines cannot run on an inactive object, so while it is hidden the wait runs on the parent
 * animator, and its handle is kept in delayed so Stop can cancel it.
 */
using UnityEngine;
using System.Collections;

class MobAnimatorEnableObject : MobAnimatorAbstractEffect
{
    public float timeout = 0;
    public float startDelay = 0;
    private Coroutine delayed;

    void Start()
    {
        gameObject.SetActive(false);
    }

    public override void Play(MobAnimator parent, Attackable target)
    {
        // Values at or below 0.0001 count as zero for both startDelay and timeout.
        if (startDelay > 0.0001f)
        {
            // While this object is hidden, the delay runs on the parent animator instead.
            MonoBehaviour runner = gameObject.activeInHierarchy ? (MonoBehaviour)this : parent;
            if (runner != null && runner.gameObject.activeInHierarchy)
            {
                // Only the latest handle is kept; an earlier pending delay stays unreachable
                // through delayed.
                delayed = runner.StartCoroutine(StartDelayed());
            }
            else
            {
                // If neither this object nor the parent can run a coroutine, the delay is dropped
                // and the object is shown at once.
                PlayNow();
            }
        }
        else
        {
            PlayNow();
        }
    }

    private IEnumerator StartDelayed()
    {
        if (startDelay > 0)
        {
            yield return new WaitForSeconds(startDelay);
        }

        PlayNow();
    }

    private void PlayNow()
    {
        gameObject.SetActive(true);
        if (timeout > 0.0001f)
        {
            // SetActive(true) does not make the object active in the hierarchy when an ancestor is
            // inactive; then no auto-hide is scheduled.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(StopDelayed());
            }
        }
    }

    private IEnumerator StopDelayed()
    {
        yield return new WaitForSeconds(timeout);
        gameObject.SetActive(false);
    }

    public override void Stop(MobAnimator parent, Attackable target)
    {
        // With a timeout set, Stop does nothing; the object hides only when StopDelayed ends.
        if (timeout <= 0.0001f)
        {
            // A delay running on the parent would show the object after this Stop.
            if (delayed != null && parent != null)
            {
                parent.StopCoroutine(delayed);
            }
            gameObject.SetActive(false);
        }
    }
}
