/*
 * Fills an in-game popup with the outcome of an artifact action. SetContents records the outcome
 * type and sets the header and description text, creating plain labels under the popup when none
 * are wired. It then shows or hides the icon, the artifact slot and the retry button according to
 * what the caller passes.
 */
using System;
using UnityEngine;

/// <summary>
/// The result of an artifact action (repair, sell, sharpen, equip, collect): header, text, a
/// result icon and the artifact. A retry button shows when a retry action is given.
/// </summary>
public class ArtifactPopup : IngamePopup {
    public enum PopupType {
        ArtifactCollected,
        ArtifactEquipFailed,
        ArtifactRepairDone,
        ArtifactRepairFailed,
        ArtifactFullyRepaired,
        ArtifactSellDone,
        ArtifactSellFailed,
        ArtifactSharpenDone,
        ArtifactSharpenFailed,
    }

    public UILabel header;
    public UILabel description;
    public UISprite resultIcon;
    public ArtifactCustomItemSlot artifactSlot;
    public UIButton retryButton;

    /// <summary>
    /// The outcome passed to the latest SetContents call.
    /// </summary>
    internal PopupType popupType;

    internal void SetContents(Artifact artifact, PopupType type, string headerText, string descr, string iconName, bool showArtifact, Action onRetry) {
        popupType = type;
        // The fallback header sits 120 units above the popup's origin, and the fallback
        // description sits at the origin.
        if (header == null) header = AddLabel("Header", new Vector3(0f, 120f, 0f));
        if (description == null) description = AddLabel("Description", Vector3.zero);
        header.text = headerText;
        description.text = descr;
        if (resultIcon != null) {
            // A null or empty icon name hides the icon and leaves its previous sprite name
            // untouched.
            NGUITools.SetActive(resultIcon.gameObject, !string.IsNullOrEmpty(iconName));
            if (!string.IsNullOrEmpty(iconName)) resultIcon.spriteName = iconName;
        }
        if (artifactSlot != null) {
            NGUITools.SetActive(artifactSlot.gameObject, showArtifact && artifact != null);
            if (showArtifact && artifact != null) artifactSlot.SetArtifact(artifact);
        }
        if (retryButton != null) {
            NGUITools.SetActive(retryButton.gameObject, onRetry != null);
            if (onRetry != null) {
                // onClick is assigned rather than added to, so a later SetContents replaces the
                // earlier retry handler instead of stacking a second one. The popup closes before
                // the retry action runs.
                UIEventListener.Get(retryButton.gameObject).onClick = go => {
                    Close();
                    onRetry();
                };
            }
        }
    }

    /// <summary>
    /// Creates a child of the popup named labelName at a local position and gives it a new UILabel.
    /// It is used only when the header or description field is empty.
    /// </summary>
    UILabel AddLabel(string labelName, Vector3 position) {
        GameObject go = NGUITools.AddChild(gameObject);
        go.name = labelName;
        go.transform.localPosition = position;
        return go.AddComponent<UILabel>();
    }
}
