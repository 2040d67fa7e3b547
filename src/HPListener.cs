using UnityEngine;

/// <summary>
/// The hero's health bar in the HUD: the bar sprite is as wide as the health share of the full
/// bar width (the background's width), and the label shows the percentage.
/// </summary>
public class HPListener : MonoBehaviour {
    public UISprite background;
    public UISprite bar;
    public UILabel label;

    float percent = 1f;

    public void updateHp(float hpPercent) {
        percent = Mathf.Clamp01(hpPercent);
        Resize();
    }

    /// <summary>
    /// Lays the bar out again for the current background width.
    /// </summary>
    public void Resize() {
        if (bar != null) {
            int fullWidth = background != null ? background.width : bar.width;
            bar.width = Mathf.RoundToInt(fullWidth * percent);
        }
        if (label != null) label.text = Mathf.RoundToInt(percent * 100f) + "%";
    }
}
