using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small building button drawn with uGUI: icon, level text, health and progress bars, and a
/// frame that lights up when the upgrade is affordable.
/// </summary>
public class SmallUpgradeButtonUnity : SmallUpgradeButtonVirtual {
    public Image icon;
    public Image cooldown;
    public Image health;
    public Image frame;
    public Text levelLabel;

    static readonly Color HighlightColor = new Color(1f, 0.85f, 0.2f);

    protected override void ShowIcon(string spriteName) {
        UnityUIUtils.SetSpriteName(icon, spriteName);
    }

    protected override void ShowCooldown(float percent) {
        cooldown.fillAmount = Mathf.Clamp01(percent);
    }

    protected override void ShowHealth(float percent) {
        health.fillAmount = Mathf.Clamp01(percent);
    }

    protected override void ShowLevel(string level) {
        levelLabel.text = level;
    }

    protected override void ShowHighlight(bool affordable) {
        frame.color = affordable ? HighlightColor : Color.white;
    }
}
