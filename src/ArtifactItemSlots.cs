using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the artifact slots on screen (equipment, backpack, shop) and of the artifact being
/// dragged or picked for an action. When the player's artifacts change, the slots showing them
/// sync again.
/// </summary>
public static class ArtifactItemSlots {
    public delegate void OnBackpackResize();

    public static event OnBackpackResize onBackpackResize;

    public static Color HighlightColor = new Color(0.3f, 1f, 0.3f, 0.6f);

    /// <summary>
    /// The artifact being dragged, or picked for the current slot mode (sell, repair ...).
    /// </summary>
    public static Artifact draggedArtifact;

    public static List<NewItemKind> newItemKinds = new List<NewItemKind>();

    static readonly List<ArtifactItemSlot> slots = new List<ArtifactItemSlot>();
    static readonly List<ArtifactShopItemSlot> shopSlots = new List<ArtifactShopItemSlot>();

    internal static void AddSlot(ArtifactItemSlot slot) {
        if (!slots.Contains(slot)) slots.Add(slot);
    }

    internal static void RemoveSlot(ArtifactItemSlot slot) {
        slots.Remove(slot);
    }

    public static void AddShopItemSlot(ArtifactShopItemSlot slot) {
        if (!shopSlots.Contains(slot)) shopSlots.Add(slot);
    }

    public static void RemoveShopItemSlot(ArtifactShopItemSlot slot) {
        shopSlots.Remove(slot);
    }

    static List<ArtifactItemSlot> LiveSlots() {
        slots.RemoveAll(s => s == null);
        return new List<ArtifactItemSlot>(slots);
    }

    public static void SyncAllArtifacts() {
        foreach (ArtifactItemSlot slot in LiveSlots()) slot.Sync();
        UpdateButtons();
    }

    /// <summary>
    /// The slot at that place shows what the player has there now.
    /// </summary>
    public static void UpdateArtifactSlotPos(ArtifactSlot artifactSlot, int artifactSlotPos) {
        foreach (ArtifactItemSlot slot in LiveSlots()) {
            if (slot.artifactSlot == artifactSlot && slot.artifactSlotPos == artifactSlotPos) slot.Sync();
        }
    }

    static void SyncShowing(Artifact artifact) {
        foreach (ArtifactItemSlot slot in LiveSlots()) {
            if (slot.artifact == artifact || (slot.artifact != null && artifact != null && slot.artifact.Serial == artifact.Serial)) {
                slot.Sync();
            }
        }
    }

    public static void DestroyArtifact(Artifact artifact) {
        if (draggedArtifact == artifact) draggedArtifact = null;
        SyncShowing(artifact);
    }

    public static void RepairArtifact(Artifact artifact) {
        SyncShowing(artifact);
    }

    public static void UpgradeArtifact(Artifact artifact) {
        SyncShowing(artifact);
    }

    /// <summary>
    /// The backpack has a new number of places; the screens showing it lay it out again.
    /// </summary>
    public static void SetBackpackSize(int size) {
        Debug.Log("Backpack size " + size);
        if (onBackpackResize != null) onBackpackResize();
    }

    /// <summary>
    /// The equip, repair, sell and sharpen buttons follow the slot mode and the picked artifact.
    /// </summary>
    public static void UpdateButtons() {
        foreach (EquipButton button in Object.FindObjectsOfType(typeof(EquipButton))) button.UpdateSlotMode();
        foreach (RepairButton button in Object.FindObjectsOfType(typeof(RepairButton))) button.UpdateSlotMode();
        foreach (SellButton button in Object.FindObjectsOfType(typeof(SellButton))) button.UpdateSlotMode();
        foreach (SharpenButton button in Object.FindObjectsOfType(typeof(SharpenButton))) button.UpdateSlotMode();
    }

    /// <summary>
    /// While the pointer is over a shop artifact, the equipment slots it would go to pulse.
    /// </summary>
    public static void HighlightSlotsFromShop(ArtifactInShop item, bool highlight) {
        ArtifactSlot target = ArtifactSlot.None;
        if (item != null) target = ArtifactsSetup.Artifacts[item.ArtifactKind].Slot;
        foreach (ArtifactItemSlot slot in LiveSlots()) {
            if (highlight && item != null && slot.artifactSlot != ArtifactSlot.None && slot.artifactSlot == target) {
                slot.StartHighlight();
            } else {
                slot.StopHighlight();
            }
        }
    }
}
