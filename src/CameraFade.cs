using System;
using UnityEngine;

/// <summary>
/// Full-screen colour fade over the game: to the colour (fade out) or from it (fade in), after a
/// delay, then a callback. The fade in removes itself when done; a fade out stays covering the
/// screen until the next fade.
/// </summary>
public class CameraFade : MonoBehaviour {
    static CameraFade instance;

    internal Color color = Color.black;
    internal float alpha;

    float fromAlpha;
    float toAlpha;
    float duration;
    float delay;
    float elapsed;
    bool running;
    Action onComplete;

    public static void StartAlphaFade(Color newColor, bool isFadeIn, float duration, float delay, Action onComplete) {
        if (instance == null) {
            GameObject go = new GameObject("CameraFade");
            instance = go.AddComponent<CameraFade>();
        }
        instance.Begin(newColor, isFadeIn, duration, delay, onComplete);
    }

    void Begin(Color newColor, bool isFadeIn, float newDuration, float newDelay, Action newOnComplete) {
        color = newColor;
        fromAlpha = isFadeIn ? 1f : alpha;
        toAlpha = isFadeIn ? 0f : 1f;
        duration = newDuration;
        delay = newDelay;
        elapsed = 0f;
        onComplete = newOnComplete;
        running = true;
        alpha = fromAlpha;
        if (duration <= 0f && delay <= 0f) Finish();
    }

    void Update() {
        if (!running) return;
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
        alpha = Mathf.Lerp(fromAlpha, toAlpha, t);
        if (t >= 1f) Finish();
    }

    void Finish() {
        running = false;
        alpha = toAlpha;
        Action callback = onComplete;
        onComplete = null;
        if (toAlpha <= 0f) {
            instance = null;
            Destroy(gameObject);
        }
        if (callback != null) callback();
    }
}
