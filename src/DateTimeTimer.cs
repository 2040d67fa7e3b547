using System;

/// <summary>
/// A countdown on the UTC clock, for waits that run on while the game is closed (lives income).
/// </summary>
public class DateTimeTimer {
    internal DateTime endTime;

    public DateTimeTimer(long seconds) {
        endTime = DateTime.UtcNow.AddSeconds(seconds);
    }

    public bool IsEnded() {
        return DateTime.UtcNow >= endTime;
    }

    /// <summary>
    /// Seconds left, never below zero.
    /// </summary>
    public float Left() {
        return (float)Math.Max(0, (endTime - DateTime.UtcNow).TotalSeconds);
    }
}
