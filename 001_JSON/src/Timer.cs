using UnityEngine;

/// <summary>
/// A countdown on game time (Time.time). A timer made with no duration has already ended.
/// </summary>
public class Timer
{
    private readonly float startTime;
    private readonly float duration;

    public Timer() : this(0)
    {
    }

    /// <summary>
    /// completed is the share (0..1) already run, so a reversed fade can start where the other
    /// one stopped.
    /// </summary>
    public Timer(float duration, float completed = 0)
    {
        this.duration = duration;
        startTime = Time.time - Mathf.Clamp01(completed) * duration;
    }

    public bool IsEnded()
    {
        return Time.time >= startTime + duration;
    }

    /// <summary>
    /// Seconds left, never below zero.
    /// </summary>
    public float Left()
    {
        return Mathf.Max(0, startTime + duration - Time.time);
    }

    /// <summary>
    /// Seconds left as m:ss.
    /// </summary>
    public string LeftString()
    {
        int seconds = Mathf.CeilToInt(Left());
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    public float GetCompletePercent()
    {
        if (duration <= 0.0001f)
        {
            return 1;
        }
        return Mathf.Clamp01((Time.time - startTime) / duration);
    }
}
