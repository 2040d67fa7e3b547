using UnityEngine;

/// <summary>
/// A countdown on game time (Time.time), which may be sped up. A timer made with no duration has
/// already ended.
/// </summary>
public class Timer {
    private readonly float duration;
    private float anchorTime;
    private float doneAtAnchor;
    private float speed = 1;

    public Timer() : this(0) {
    }

    /// <summary>
    /// completed is the share (0..1) already run, so a reversed fade can start where the other
    /// one stopped.
    /// </summary>
    public Timer(float duration, float completed = 0) {
        this.duration = duration;
        anchorTime = Time.time;
        doneAtAnchor = Mathf.Clamp01(completed) * duration;
    }

    /// <summary>
    /// Seconds of the duration run so far.
    /// </summary>
    private float Done {
        get { return doneAtAnchor + (Time.time - anchorTime) * speed; }
    }

    /// <summary>
    /// From now on the timer runs k times faster.
    /// </summary>
    public void Speedup(float k) {
        doneAtAnchor = Done;
        anchorTime = Time.time;
        speed *= k;
    }

    public bool IsEnded() {
        return Done >= duration;
    }

    /// <summary>
    /// Seconds left (of real game time, after any speed-up), never below zero.
    /// </summary>
    public float Left() {
        return Mathf.Max(0, (duration - Done) / speed);
    }

    /// <summary>
    /// Seconds left as m:ss.
    /// </summary>
    public string LeftString() {
        int seconds = Mathf.CeilToInt(Left());
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    public float GetCompletePercent() {
        if (duration <= 0.0001f) {
            return 1;
        }
        return Mathf.Clamp01(Done / duration);
    }
}
