/*
 * Shows an artifact the caller passes in: its kind names the icon sprite, its level fills the
 * label and its durability fills the bar. A null artifact hides the icon and clears both.
 */
using UnityEngine;

/// <summary>
/// Shows one given artifact (not a place of the player's): icon, level and wear.
/// </summary>
public class ArtifactCustomItemSlot : MonoBehaviour {
    public UISprite icon;
    public UILabel levelLabel;
    public UISprite durability;

    internal Artifact artifact;

    public void SetArtifact(Artifact newArtifact) {
        artifact = newArtifact;
        // Without an assigned icon, a child sprite is created once and kept in the field, so later
        // calls reuse it.
        if (icon == null) {
            GameObject go = NGUITools.AddChild(gameObject);
            go.name = "Icon";
            icon = go.AddComponent<UISprite>();
        }
        icon.enabled = artifact != null;
        if (artifact != null) icon.spriteName = artifact.ArtifactKind.ToString();
        if (levelLabel != null) levelLabel.text = artifact != null ? artifact.Level.ToString() : string.Empty;
        if (durability != null) durability.fillAmount = artifact != null ? artifact.Durability : 0f;
    }
}
