using UnityEngine;

/// <summary>
/// Frames per second, measured over half-second spans of real time, as text.
/// </summary>
public class FPS : MonoBehaviour {
    const float Span = 0.5f;

    internal string stringFPS = string.Empty;

    int frames;
    float spanStart;

    void Start() {
        spanStart = Time.realtimeSinceStartup;
    }

    void Update() {
        frames++;
        float now = Time.realtimeSinceStartup;
        if (now - spanStart >= Span) {
            stringFPS = (frames / (now - spanStart)).ToString("0.0");
            frames = 0;
            spanStart = now;
        }
    }
}
