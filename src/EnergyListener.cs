using UnityEngine;

/// <summary>
/// The hero's energy bar in the HUD: the bar sprite is filled by the energy share.
/// </summary>
public class EnergyListener : MonoBehaviour {
    public UISprite bar;
    public UILabel label;

    public void UpdateEnergy(float energyPercent) {
        float percent = Mathf.Clamp01(energyPercent);
        if (bar != null) bar.fillAmount = percent;
        if (label != null) label.text = Mathf.RoundToInt(percent * 100f) + "%";
    }
}
