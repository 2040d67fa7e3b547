using UnityEngine;

/// <summary>
/// The menu of one artifact: its name, stats and the equip, repair, sell and sharpen buttons,
/// which act on it and refresh the menu.
/// </summary>
public class ArtifactMenuPopup : IngamePopup {
    public UILabel artifactName;
    public UILabel description;
    public ArtifactCustomItemSlot artifactSlot;
    public EquipButton equipButton;
    public RepairButton repairButton;
    public SellButton sellButton;
    public SharpenButton sharpenButton;

    Artifact artifact;

    internal void SetArtifact(Artifact newArtifact) {
        artifact = newArtifact;
        RefreshData();
    }

    /// <summary>
    /// Shows the artifact's current state; an artifact the player no longer has closes the menu.
    /// </summary>
    public void RefreshData() {
        SessionPlayer player = Session.sessionPlayer;
        if (artifact == null || player == null || !artifact.IsOwnedBy(player)) {
            Close();
            return;
        }
        if (artifactName != null) artifactName.text = Localization.Get(artifact.ArtifactKind.ToString());
        if (description != null) description.text = artifact.GetStatsDescription(player, artifact.Level);
        if (artifactSlot != null) artifactSlot.SetArtifact(artifact);
        if (equipButton != null) {
            equipButton.parentPopup = this;
            equipButton.SetArtifact(artifact);
        }
        if (repairButton != null) {
            repairButton.parentPopup = this;
            repairButton.SetArtifact(artifact);
        }
        if (sellButton != null) {
            sellButton.parentPopup = this;
            sellButton.SetArtifact(artifact);
        }
        if (sharpenButton != null) {
            sharpenButton.parentPopup = this;
            sharpenButton.SetArtifact(artifact);
        }
    }
}
