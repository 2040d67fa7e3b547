using UnityEngine;

/// <summary>
/// The minimap camera. Its viewport, in 0..1 screen units, is MinimapArea: taps there belong to
/// the minimap and not to the battlefield.
/// </summary>
public class Minimap : MonoBehaviour {
    public static Rect MinimapArea;

    public Camera minimapCamera;

    void Start() {
        ResizeScreen();
    }

    public void ResizeScreen() {
        if (minimapCamera != null) MinimapArea = minimapCamera.rect;
    }
}
