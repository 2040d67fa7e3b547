using UnityEngine;

/// <summary>
/// A countdown on real time, unaffected by the time scale or a pause. A timer made with no
/// duration has already ended.
/// </summary>
public class RealTimer {
    private readonly float endTime;

    public RealTimer() : this(0) {
    }

    public RealTimer(float duration) {
        endTime = Time.realtimeSinceStartup + duration;
    }

    public bool IsEnded() {
        return Time.realtimeSinceStartup >= endTime;
    }
}
