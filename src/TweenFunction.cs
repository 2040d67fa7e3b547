using UnityEngine;

/// <summary>
/// Tween that hands each step's eased factor (0..1) to a callback.
/// </summary>
public class TweenFunction : UITweener {
    System.Action<float> function;

    protected override void OnUpdate(float factor, bool isFinished) {
        if (function != null) function(factor);
    }

    public static TweenFunction Begin(GameObject go, float duration, System.Action<float> function) {
        TweenFunction comp = UITweener.Begin<TweenFunction>(go, duration);
        comp.function = function;
        if (duration <= 0f) comp.Sample(1f, true);
        return comp;
    }
}
