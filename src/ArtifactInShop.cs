/*
 * Models an artifact offered in the shop. It picks a level from the config ranges for the player's
 * progress, prices and describes the artifact at that level, and turns it into a player-owned
 * Artifact when bought. The level is rolled lazily on the first call of GetArtifactLevel, so
 * GetPrice, GetStatsDescription, the purchase and SetLevelLabel all see the same level once it is
 * set. Buying checks for a free slot first and then takes gold, opening a popup when either is
 * missing.
 */
using UnityEngine;

public class ArtifactInShop
{
    public ArtifactKind ArtifactKind;
    public ArtifactsConfig Config;
    /// <summary>
    /// Zero means no level has been chosen yet; GetArtifactLevel replaces it with the rolled level.
    /// </summary>
    public int Level = 0;

    public ArtifactInShop()
    {
    }

    public int GetArtifactLevel()
    {
        if (Level == 0)
        {
            if (Config.ShopArtifactLevelMax == null || Config.ShopArtifactLevelMin == null)
            {
                Debug.LogWarning("Artifact has no ShopArtifactLevel attr!" + Config);
                // This fallback is not stored in Level, so the warning is logged again on every
                // call.
                return 1;
            }

            int maxLevel = Config.ShopArtifactLevelMax.GetIntValue(GetMaxUnlockedLevelIndex());
            int minLevel = Config.ShopArtifactLevelMin.GetIntValue(GetMaxUnlockedLevelIndex());
            if (maxLevel > minLevel)
            {
                // Random.Range with ints excludes the upper bound, hence the +1: with min 2 and
                // max 4 the level is 2, 3 or 4.
                Level = Random.Range(minLevel, maxLevel + 1);
                return Level;
            }
            else if (maxLevel < minLevel)
            {
                Debug.LogError("Wrong min/max level configuration for artifact level in shop:" + ArtifactKind);
            }
            // Equal bounds give that single level; inverted bounds fall back to the max value
            // after the error.
            Level = maxLevel;
            return Level;
        }
        return Level;
    }

    private int GetMaxUnlockedLevelIndex()
    {
        var player = Session.GetPlayer();
        return player.GetMaxUnlockedLevel();
    }

    public string GetDescription()
    {
        return Localization.Get(ArtifactKind + "Descr");
    }

    public string GetStatsDescription(SessionPlayer player, int level = 0)
    {
        if (level == 0)
        {
            level = GetArtifactLevel();
        }

        return Config.ArtifactDescription(ArtifactKind, level, player);
    }

    public override string ToString()
    {
        return string.Format("ArtifactKind: {0}, config: {1}", ArtifactKind, Config);
    }

    public int GetPrice()
    {
        return Config.GetArtifactBuyPrice(GetArtifactLevel());
    }

    public ArtifactSlot GetWorkingSlot()
    {
        return Config.Slot;
    }

    internal Artifact ConvertToArtifact(SessionPlayer currentPlayer, ArtifactSlot desiredSlot, int desiredSlotPos, System.Action onClose = null, System.Action onConvert = null)
    {
        Artifact result = ConvertToArtifact(currentPlayer, onClose, onConvert);
        if (result != null)
        {
            currentPlayer.MoveArtifactToSlotPos(result, desiredSlot, desiredSlotPos, false, true);
        }
        return result;
    }

    internal Artifact ConvertToArtifact(SessionPlayer currentPlayer, System.Action onClose = null, System.Action onConvert = null)
    {
        int price = GetPrice();
        bool packed = false;
        bool isCurrentWorkingSlotForNow = false;

        // packed stays false for the whole purchase. Without a free slot nothing is charged, and a
        // popup to buy a slot opens instead.
        if (!currentPlayer.HasEmptySlot(GetWorkingSlot(), packed, ref isCurrentWorkingSlotForNow))
        {
            GuiBase.OpenBuySlotPopup(null, null);
            return null;
        }

        Artifact newArtifact = null;
        if (currentPlayer.ConsumeGold(price))
        {
            newArtifact = currentPlayer.CreateArtifact(ArtifactKind, GetArtifactLevel());
            if (!currentPlayer.CollectArtifact(newArtifact, ArtifactCollectType.Bought, packed))
            {
                Debug.LogWarning("Zabrali goldu, a art ne dali! padli!");
            }
        }
        else
        {
            // onClose and onConvert are passed only to this payment window; a successful purchase
            // does not invoke them here.
            GuiBase.OpenGoldPaymentWindow(price, "YouNeedMoreGoldDescr2", onClose, onConvert);
            Debug.Log("no gold for buy" + this);
        }

        return newArtifact;
    }

    public void SetLevelLabel(UILabel lvlLabel, GameObject lvlLabelgameObject)
    {
        if (GetArtifactLevel() != 1)
        {
            NGUITools.SetActive(lvlLabelgameObject, true);
            if(GetArtifactLevel() != Config.MaxArtifactLevel)
            {
                // Level 3 of max 5 shows "3/5", while level 1 hides the label entirely.
                lvlLabel.text = GetArtifactLevel() + "/" + Config.MaxArtifactLevel;
            }
            else
            {
                lvlLabel.text = "[level]" + Config.MaxArtifactLevel;
            }
        }
        else
        {
            NGUITools.SetActive(lvlLabelgameObject, false);
        }
    }
}
