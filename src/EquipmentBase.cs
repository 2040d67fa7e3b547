/*
 * Serializable panel logic that shows the equipped artifact slots and a fixed row of backpack slot
 * widgets, and pages through backpack positions. ManualStart groups the equipment slots by slot
 * type and then calls ReloadSlots, which creates or reuses backpack widgets and refreshes both
 * groups. currentPlayer must be set before ManualStart, because SyncBackpackSlots asks it for the
 * backpack size. Each backpack widget gets this object's paging methods as callbacks, so paging
 * can start from a slot as well as from the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EquipmentBase
{
    public ArtifactItemSlot backpackSlotPrefab;

    public GameObject backpack;

    public UIButton prevBackpackButton;

    public UIButton nextBackpackButton;

    public List<ArtifactItemSlot> equipmentSlots;

    public UILabel currentBackpackPageLabel;

    /// <summary>
    /// 1-based first visible backpack position rather than a page number; it moves in steps of
    /// inventorySlotCount.
    /// </summary>
    private int currentBackpackPage = 1;

    public int inventorySlotCount = 5;

    /// <summary>
    /// Holds the player's backpack slot count plus one.
    /// </summary>
    private int totalBackpackPages;

    /// <summary>
    /// Backpack widgets keyed by their visible index, 0 to inventorySlotCount - 1; they are reused
    /// on later reloads.
    /// </summary>
    private Dictionary<int, ArtifactItemSlot> backpackSlots = new Dictionary<int, ArtifactItemSlot>();

    /// <summary>
    /// Several equipment widgets can share one artifactSlot type, so each type maps to a list.
    /// </summary>
    private Dictionary<ArtifactSlot, List<ArtifactItemSlot>> equipmentSlotsDict = new Dictionary<ArtifactSlot, List<ArtifactItemSlot>>();

    internal SessionPlayer currentPlayer;

    internal void ManualStart()
    {
        foreach (var equipmentSlot in equipmentSlots)
        {
            // The first widget of a type creates that type's list.
            if (!equipmentSlotsDict.ContainsKey(equipmentSlot.artifactSlot))
            {
                equipmentSlotsDict.Add(equipmentSlot.artifactSlot, new List<ArtifactItemSlot>());
            }
            equipmentSlotsDict[equipmentSlot.artifactSlot].Add(equipmentSlot);
        }
        ReloadSlots();
    }

    internal void ReloadSlots()
    {

        // AddSlotToBackpack reuses any widget already stored for i, so repeated reloads add no new
        // children.
        for (int i = 0; i < inventorySlotCount; i++)
        {
            AddSlotToBackpack(ArtifactItemSlot.ArtifactItemSlotState.Full, i);
        }
        SyncEquippedArtifacts();
        SyncBackpackSlots();
    }


    private void AddSlotToBackpack(ArtifactItemSlot.ArtifactItemSlotState newSlotState, int pos)
    {
        ArtifactItemSlot newBackpackSlot;
        if (!backpackSlots.ContainsKey(pos))
        {
            newBackpackSlot = NGUITools.AddChild(backpack, backpackSlotPrefab.gameObject).GetComponent<ArtifactItemSlot>();
            backpackSlots.Add(pos, newBackpackSlot);
        }
        else
        {
            newBackpackSlot = backpackSlots[pos];
        }
        newBackpackSlot.SetSlotState(newSlotState);
        newBackpackSlot.SetPosition(pos);
        // Lets the slot itself trigger the previous or next page.
        newBackpackSlot.SetScrollActions(PrevBackpackPage, NextBackpackPage);
        // This sets the unpaged position; SyncBackpackSlots then shifts it by the current start.
        newBackpackSlot.SetSlotInfo(ArtifactSlot.None, pos);

    }

    private void SyncEquippedArtifacts()
    {
        foreach (var equipmentSlot in equipmentSlotsDict)
        {
            var sameSlotEquipment = equipmentSlot.Value;
            foreach (var artifactItemSlot in sameSlotEquipment)
            {
                // Each slot is given back its own type and position so it refreshes its contents.
                artifactItemSlot.SetSlotInfo(artifactItemSlot.artifactSlot, artifactItemSlot.artifactSlotPos);
            }

        }
    }

    private void UpdateBackpackSlotCount()
    {
        // For example, 12 from GetMaxSlotCount gives totalBackpackPages 13.
        totalBackpackPages = currentPlayer.GetMaxSlotCount(ArtifactSlot.None, false) + 1;
    }

    internal void SyncBackpackSlots()
    {
        UpdateBackpackSlotCount();
        prevBackpackButton.SetEnabled(currentBackpackPage > 1);
        // With totalBackpackPages 13 and 5 visible slots, Next stays enabled while the start is 8
        // or less.
        nextBackpackButton.SetEnabled(currentBackpackPage <= totalBackpackPages - inventorySlotCount);

        // index counts widgets in enumeration order; the dictionary key itself is not used.
        int index = 0;
        foreach (KeyValuePair<int, ArtifactItemSlot> backpackSlotPair in backpackSlots)
        {
            // Start 6 and index 2 give backpack position 7; start 1 shows positions 0 to 4.
            int backpackPos = currentBackpackPage - 1 + index;
            var backpackSlot = backpackSlotPair.Value;

            backpackSlot.SetSlotInfo(ArtifactSlot.None, backpackPos);
            index++;
        }
        // Start 1, 5 slots and totalBackpackPages 13 give the label "1-5/12".
        currentBackpackPageLabel.text =currentBackpackPage + "-" + (currentBackpackPage + inventorySlotCount - 1) + "/" + (totalBackpackPages - 1);
    }

    internal void PrevBackpackPage()
    {
        if (currentBackpackPage > 1)
        {
            // Clamped at 1: start 6 goes to 1, and start 3 would go to -2 and is clamped to 1.
            currentBackpackPage = Mathf.Max(1, currentBackpackPage - inventorySlotCount);
        }
        SyncBackpackSlots();
    }

    internal void NextBackpackPage()
    {
        if (currentBackpackPage <= totalBackpackPages - inventorySlotCount)
        {
            // No upper clamp: start 6 with totalBackpackPages 13 moves to 11.
            currentBackpackPage = currentBackpackPage + inventorySlotCount;
        }
        SyncBackpackSlots();
    }
}
