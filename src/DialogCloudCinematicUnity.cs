using UnityEngine;

/// <summary>
/// The uGUI cinematic dialog panel: speaker portrait and text.
/// </summary>
public class DialogCloudCinematicUnity : MonoBehaviour {
    public UnityEngine.UI.Text dialogLabel;
    public UnityEngine.UI.RawImage dialogFaceTexture;

    /// <summary>
    /// Sets the alpha of every graphic of the panel.
    /// </summary>
    public void SetAlpha(float alpha) {
        foreach (UnityEngine.UI.Graphic graphic in GetComponentsInChildren<UnityEngine.UI.Graphic>(true)) {
            Color c = graphic.color;
            graphic.color = new Color(c.r, c.g, c.b, alpha);
        }
    }
}
