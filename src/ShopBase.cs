/*
 * Serializable shop panel that shows available artifacts in a fixed number of slot widgets and
 * pages through them in steps of shopSlotCount. ReloadSlots fetches up to maxItemsCount artifacts
 * from ShopSetup, keyed by item index, creates or reuses the widgets and then fills them in
 * SyncShopSlots. RerollShop clears ShopSetup's cache before reloading. RemoveFromShop sets the
 * matching entry to null, so indices and totalShopItems are unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShopBase
{
    public ArtifactShopItemSlot shopSlotPrefab;

    public GameObject shop;

    public UIButton prevShopButton;

    public UIButton nextShopButton;

    public UILabel currentShopPageLabel;

    private int currentShopPage = 1;

    public int shopSlotCount = 5;

    private int totalShopItems;

    /// <summary>
    /// Limit passed to ShopSetup for the number of artifacts fetched.
    /// </summary>
    private int maxItemsCount = 5;

    private Dictionary<int, ArtifactShopItemSlot> shopSlots = new Dictionary<int, ArtifactShopItemSlot>();

    /// <summary>
    /// Keyed by item index; SyncShopSlots reads index currentShopPage - 1 + i.
    /// </summary>
    private Dictionary<int, ArtifactInShop> artifactsForShop = new Dictionary<int, ArtifactInShop>();

    internal SessionPlayer currentPlayer;

    private void ReloadSlots()
    {
        // currentPlayer must be set first; ManualStart reaches this method.
        artifactsForShop = ShopSetup.GetListOfAvailableArtifacts(currentPlayer.CurrentCampaign, currentPlayer.GetMaxUnlockedLevel(), maxItemsCount);
        totalShopItems = artifactsForShop.Count;
        Debug.Log("Total arts for sell:" + totalShopItems);
        for (int i = 0; i < shopSlotCount; i++)
        {
            // Widgets start empty; SyncShopSlots assigns the actual artifacts.
            AddSlotToShop(ArtifactShopItemSlot.ArtifactItemSlotState.Full, i, null);
        }

        SyncShopSlots();
    }

    internal void RerollShop()
    {
        // The cache is cleared before ReloadSlots fetches again.
        ShopSetup.ClearCache();
        ReloadSlots();
    }

    private void AddSlotToShop(ArtifactShopItemSlot.ArtifactItemSlotState newSlotState, int pos, ArtifactInShop art)
    {
        ArtifactShopItemSlot newShopSlot;
        if (!shopSlots.ContainsKey(pos))
        {
            newShopSlot = NGUITools.AddChild(shop, shopSlotPrefab.gameObject).GetComponent<ArtifactShopItemSlot>();
            shopSlots.Add(pos, newShopSlot);
        }
        else
        {
            newShopSlot = shopSlots[pos];
        }
        newShopSlot.SetArtifactInShop(art);
        newShopSlot.SetScrollActions(PrevShopPage, NextShopPage);
        newShopSlot.SetSlotState(newSlotState);
        newShopSlot.SetShopBase(this);
        newShopSlot.SetPosition(pos);

    }

    private void SyncShopSlots()
    {
        prevShopButton.transform.SetEnabled(currentShopPage > 1);
        // With 12 items and 5 slots, Next is enabled only while the start is 7 or less; with 5
        // items it is never enabled.
        nextShopButton.transform.SetEnabled(currentShopPage <= totalShopItems - shopSlotCount);

        for (int i = 0; i < shopSlotCount; i++)
        {
            int index = currentShopPage - 1 + i;
            // An index past the item count leaves the slot empty.
            if (totalShopItems > index && index >= 0)
            {
                // A missing key gives an empty slot; an entry already nulled by RemoveFromShop
                // also passes null through.
                if (artifactsForShop.ContainsKey(index))
                {
                    var artForSale = artifactsForShop[index];
                    shopSlots[i].SetArtifactInShop(artForSale);
                }
                else
                {
                    shopSlots[i].SetArtifactInShop(null);
                }
            }
            else
            {
                // Checks that a widget exists for i before clearing it.
                if (shopSlots.Count > i)
                {
                     shopSlots[i].SetArtifactInShop(null);
                }
            }
        }

        // Start 1, 5 slots and 12 items give "1-5/12".
        currentShopPageLabel.text = currentShopPage + "-" + (currentShopPage + shopSlotCount - 1) + "/" + (totalShopItems);
    }

    internal void PrevShopPage()
    {
        if (currentShopPage > 1)
        {
            currentShopPage = Mathf.Max(1, currentShopPage - shopSlotCount);
        }
        SyncShopSlots();
    }

    internal void NextShopPage()
    {
        // With 12 items the start goes 1, 6, 11; at 11 only indices 10 and 11 are filled.
        if (currentShopPage <= totalShopItems - shopSlotCount)
        {
            currentShopPage = currentShopPage + shopSlotCount;
        }
        SyncShopSlots();
    }


    internal void ManualStart()
    {
        ReloadSlots();
    }

    public void RemoveFromShop(ArtifactInShop artInShop)
    {
        // Only the first matching key is nulled, and no slot is refreshed here; the next
        // SyncShopSlots shows it as empty.
        if (artifactsForShop.ContainsValue(artInShop))
        {
            foreach (var artPerKey in artifactsForShop)
            {
                if (artPerKey.Value == artInShop)
                {
                    artifactsForShop[artPerKey.Key] = null;
                    break;
                }
            }
        }
    }
}
