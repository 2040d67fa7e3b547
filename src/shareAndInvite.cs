/*
 * Builds the text and link data for a social share post about a game action. The constructor fills
 * the title, name, message, image text and button text by calling one selector per field. Each
 * selector lists localized candidates or placeholder tokens for the action, some of them depending
 * on the player's campaign, and passes them to GetRandomText. GetRandomText picks one candidate at
 * random and fills its $key$ tokens from the supplied dictionary. GetOgUrl and GetOgJson later
 * turn the stored type, name, message and image, plus price and item for purchases, into a query
 * string on a fixed host.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

#pragma warning disable 169

#pragma warning disable 429


public class ShareObject
{
    public string title;
    public string name;
    public string message;
    public string imageHref;
    public string imageUrl;
    public string imageText;
    public string actionHref;
    public string actionText;
    /// <summary>
    /// Placeholder values keyed without the surrounding dollar signs, such as "level" for the
    /// $level$ token; the constructor stores the caller's dictionary itself and GetArrData reads
    /// from it.
    /// </summary>
    Dictionary<string, string> arr;

    internal Artifact artifact;
    internal MonsterKind monsterKind;
    internal SpellKind spellKind;
    internal BuildingKind buildingKind;
    /// <summary>
    /// Read only by GetOgJson for BuyVip and BuyItem, to look up the price and fill the item
    /// parameter; the constructor never sets it, so it keeps the enum's default unless assigned
    /// before GetOgJson is called.
    /// </summary>
    internal ItemType itemType;
    /// <summary>
    /// Set only when Session.GetPlayer returns a player; otherwise it keeps the enum's default
    /// value, and that default then decides which campaign-specific Win and LevelUp texts are
    /// offered.
    /// </summary>
    internal Campaign currentCampaign;
    internal int CurrentLevelIndex;
    internal int currentHeroLevel;

    /// <summary>
    /// Assigned last in the constructor, after all the texts are built; GetOgType, GetOgObject and
    /// the purchase branches of GetOgJson all switch on it.
    /// </summary>
    public ShareActionTypes type;


    public ShareObject(ShareActionTypes action, string imageUrl, Dictionary<string, string> arr)
    {
        // With no player, the campaign is left at its default rather than failing, so a share can
        // still be built outside a loaded session.
        var player = Session.GetPlayer();
        if (player != null)
        {
            this.currentCampaign = player.CurrentCampaign;
        }

        // The dictionary is not checked for null; a null value makes GetRandomText throw as soon
        // as any selector finds at least one candidate.
        this.arr = arr;
        // GetShareImageTitle adds exactly one entry for every action it handles, so this title and
        // imageText below come out the same string even though they are drawn in two separate
        // calls.
        title = GetShareImageTitle(action, currentCampaign, arr);
        name = GetShareName(action, arr);
        // Only the message selector offers several variants per action, so it is the field that
        // really varies from one share to the next.
        message = GetShareText(action, currentCampaign, arr);
        this.imageUrl = imageUrl;
        imageText = GetShareImageTitle(action, currentCampaign, arr);
        actionText = GetShareButtonText(action, currentCampaign, arr);
        // The image link and the action link both point to the same partner URL.
        imageHref = Session.IntegrationService.GetPartnerUrl();
        actionHref = Session.IntegrationService.GetPartnerUrl();
        this.type = action;
    }

    /// <summary>
    /// Uses the dictionary indexer, so a key that is not present throws KeyNotFoundException
    /// instead of returning null.
    /// </summary>
    public string GetArrData(string key)
    {
        return arr[key];
    }

    /// <summary>
    /// Maps the action to a namespaced action string: all bonus kinds and LevelUp map to get,
    /// unlocks to unlock, upgrades to upgrade, Win to complete, and both purchases to og:product.
    /// Any action not listed returns null.
    /// </summary>
    internal string GetOgType()
    {
        switch (type)
        {
            case ShareActionTypes.BonusDaily:
                return "steamdefense:get";
            case ShareActionTypes.BonusReferral:
                return "steamdefense:get";
            case ShareActionTypes.BonusPerDay:
                return "steamdefense:get";
            case ShareActionTypes.BonusOneTime:
                return "steamdefense:get";
            case ShareActionTypes.BonusVip:
                return "steamdefense:get";
            case ShareActionTypes.CollectArtifact:
                return "steamdefense:collect";
            case ShareActionTypes.UnlockMonster:
                return "steamdefense:unlock";
            case ShareActionTypes.UnlockSpell:
                return "steamdefense:unlock";
            case ShareActionTypes.UnlockBuilding:
                return "steamdefense:unlock";
            case ShareActionTypes.UpgradeMonster:
                return "steamdefense:upgrade";
            case ShareActionTypes.UpgradeSpell:
                return "steamdefense:upgrade";
            case ShareActionTypes.UpgradeBuilding:
                return "steamdefense:upgrade";
            case ShareActionTypes.BuyItem:
                return "og:product";
            case ShareActionTypes.BuyVip:
                return "og:product";
            case ShareActionTypes.LevelUp:
                return "steamdefense:get";
            case ShareActionTypes.Win:
                return "steamdefense:complete";
        }
        return null;
    }

    /// <summary>
    /// Apart from the two purchase actions, the name is just a single placeholder token, so the
    /// result is the caller's raw value. For example, LevelUp with {"level": "7"} gives "$level$",
    /// which becomes "7". A missing key leaves the token text in place, and an unlisted action
    /// gives an empty string plus a warning.
    /// </summary>
    static string GetShareName(ShareActionTypes action, Dictionary<string, string> jsonVar)
    {
        List<string> arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;

            case ShareActionTypes.BonusDaily:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusReferral:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusPerDay:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusOneTime:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.BonusVip:
                arr.Add("$bonusAmount$");
                break;
            case ShareActionTypes.LevelUp:
                arr.Add("$level$");
                break;
            case ShareActionTypes.Win:
                arr.Add("$levelNumber$");
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add("$artifactName$");
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add("$spellName$");
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add("$unitName$");
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add("$buildingName$");
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add("$unitName$");
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add("$spellName$");
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add("$buildingName$");
                break;
            default:
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// Builds the pool of message variants; campaign checks add entries to the pool rather than
    /// replacing it. For example, UnlockMonster in NatureCampaign has six candidates, each with a
    /// one-in-six chance, while LevelUp in HumanCampaign has five.
    /// </summary>
    static string GetShareText(ShareActionTypes action, Campaign campaign, Dictionary<string, string> jsonVar)
    {
        List<string> arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;

            case ShareActionTypes.BonusDaily:
                arr.Add(Localization.Get("shareBonusTypePER_DAY_CHAINED"));
                break;
            case ShareActionTypes.BonusReferral:
                arr.Add(Localization.Get("shareBonusTypeREFERRAL"));
                break;
            case ShareActionTypes.BonusPerDay:
                arr.Add(Localization.Get("shareBonusTypePER_DAY"));
                break;
            case ShareActionTypes.BonusOneTime:
                arr.Add(Localization.Get("shareBonusTypeONE_TIME"));
                break;
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareBonusTypeVIP"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareCollectArtifact01"));
                arr.Add(Localization.Get("shareCollectArtifact02"));
                arr.Add(Localization.Get("shareCollectArtifact03"));
                arr.Add(Localization.Get("shareCollectArtifact04"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareUnlockSpell01"));
                arr.Add(Localization.Get("shareUnlockSpell02"));
                arr.Add(Localization.Get("shareUnlockSpell03"));
                arr.Add(Localization.Get("shareUnlockSpell04"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareUnlockMonster01"));
                arr.Add(Localization.Get("shareUnlockMonster02"));
                arr.Add(Localization.Get("shareUnlockMonster03"));
                arr.Add(Localization.Get("shareUnlockMonster04"));
                arr.Add(Localization.Get("shareUnlockMonster05"));
                if (campaign == Campaign.NatureCampaign)
                {
                    arr.Add(Localization.Get("shareUnlockMonsterNature01"));
                }
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareUnlockBuilding01"));
                arr.Add(Localization.Get("shareUnlockBuilding02"));
                arr.Add(Localization.Get("shareUnlockBuilding03"));
                arr.Add(Localization.Get("shareUnlockBuilding04"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareLevelUp01"));
                arr.Add(Localization.Get("shareLevelUp02"));
                arr.Add(Localization.Get("shareLevelUp03"));
                if (campaign == Campaign.HumanCampaign)
                {
                    arr.Add(Localization.Get("shareLevelUpHuman01"));
                    arr.Add(Localization.Get("shareLevelUpHuman02"));
                }
                break;
            case ShareActionTypes.Win:

                // Win has three separate pools: HumanCampaign, NatureCampaign, and any other
                // campaign value, which falls through to the network texts.
                if (campaign == Campaign.HumanCampaign)
                {
                    arr.Add(Localization.Get("shareWinHuman01"));
                    arr.Add(Localization.Get("shareWinHuman02"));
                    arr.Add(Localization.Get("shareWinHuman03"));
                    arr.Add(Localization.Get("shareWinHuman04"));
                }
                else if (campaign == Campaign.NatureCampaign)
                {
                    arr.Add(Localization.Get("shareWinNature01"));
                    arr.Add(Localization.Get("shareWinNature02"));
                    arr.Add(Localization.Get("shareWinNature03"));
                }
                else
                {
                    arr.Add(Localization.Get("shareWinNetwork01"));
                    arr.Add(Localization.Get("shareWinNetwork02"));
                    arr.Add(Localization.Get("shareWinNetwork03"));
                }
                break;
            default:
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// Each handled action gets one title. For Win, only HumanCampaign gets the human title; every
    /// other campaign, including the network case, gets the nature title.
    /// </summary>
    static string GetShareImageTitle(ShareActionTypes action, Campaign campaign, Dictionary<string, string> jsonVar)
    {
        List<string> arr = new List<string>();
        switch (action)
        {
            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
            case ShareActionTypes.BonusReferral:
            case ShareActionTypes.BonusPerDay:
            case ShareActionTypes.BonusOneTime:
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareTitleBonus"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareTitleCollectArtifact01"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareTitleUnlockMonster01"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareTitleUnlockSpell01"));
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareTitleUnlockBuilding01"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareTitleUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareTitleUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareTitleUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareTitleLevelUp01"));
                break;
            case ShareActionTypes.Win:
                // This two-way choice differs from the three-way split that GetShareText makes for
                // Win.
                arr.Add(campaign == Campaign.HumanCampaign ? Localization.Get("shareTitleWinHuman01") : Localization.Get("shareTitleWinNature01"));
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// Follows the same one-entry-per-action pattern as GetShareImageTitle, including the same
    /// two-way split for Win; unlisted actions give an empty string plus a warning.
    /// </summary>
    static string GetShareButtonText(ShareActionTypes action, Campaign campaign, Dictionary<string, string> jsonVar)
    {
        List<string> arr = new List<string>();
        switch (action)
        {

            case ShareActionTypes.BuyVip:
                arr.Add(Localization.Get("share_premium_account"));
                break;
            case ShareActionTypes.BuyItem:
                arr.Add(Localization.Get("share_purchase_rubies"));
                break;
            case ShareActionTypes.BonusDaily:
            case ShareActionTypes.BonusReferral:
            case ShareActionTypes.BonusPerDay:
            case ShareActionTypes.BonusOneTime:
            case ShareActionTypes.BonusVip:
                arr.Add(Localization.Get("shareButtonBonus"));
                break;
            case ShareActionTypes.CollectArtifact:
                arr.Add(Localization.Get("shareButtonCollectArtifact01"));
                break;
            case ShareActionTypes.UnlockMonster:
                arr.Add(Localization.Get("shareButtonUnlockMonster01"));
                break;
            case ShareActionTypes.UnlockSpell:
                arr.Add(Localization.Get("shareButtonUnlockSpell01"));
                break;
            case ShareActionTypes.UnlockBuilding:
                arr.Add(Localization.Get("shareButtonUnlockBuilding01"));
                break;
            case ShareActionTypes.UpgradeMonster:
                arr.Add(Localization.Get("shareButtonUpgradeMonster01"));
                break;
            case ShareActionTypes.UpgradeSpell:
                arr.Add(Localization.Get("shareButtonUpgradeSpell01"));
                break;
            case ShareActionTypes.UpgradeBuilding:
                arr.Add(Localization.Get("shareButtonUpgradeBuilding01"));
                break;
            case ShareActionTypes.LevelUp:
                arr.Add(Localization.Get("shareButtonLevelUp01"));
                break;
            case ShareActionTypes.Win:

                arr.Add(campaign == Campaign.HumanCampaign ? Localization.Get("shareButtonWinHuman01") : Localization.Get("shareButtonWinNature01"));
                break;
        }
        return GetRandomText(arr, jsonVar, action);
    }

    /// <summary>
    /// Shared picker behind all four text selectors. It returns the empty string when the pool is
    /// empty, and the dictionary is only touched when there is at least one candidate.
    /// </summary>
    static string GetRandomText(List<string> arr, Dictionary<string, string> jsonVar, ShareActionTypes action)
    {
        string resultText = string.Empty;
        if (arr.Count > 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so the index always
            // falls between 0 and Count - 1.
            resultText = arr[UnityEngine.Random.Range(0, arr.Count)];
            // Replacements run in dictionary enumeration order and are case-sensitive. For
            // example, "$unitName$ unlocked" with {"unitName": "Golem"} becomes "Golem unlocked".
            // A value that itself contains a token for a later key would also be replaced.
            foreach (var item in jsonVar)
            {
                resultText = resultText.Replace('$' + item.Key + '$', item.Value);

            }
        }
        else
        {
            // Logs a warning instead of throwing, so an action with no texts still yields a share,
            // just with empty fields.
            Debug.LogWarning("Share text not found for action:" + action);
        }

        return resultText;
    }

    /// <summary>
    /// Returns a URL query string rather than JSON. It always starts with "?" and the type, and the
    /// order of the parameters is fixed. For example, UnlockMonster gives
    /// "?type=steamdefense:troop&amp;image=…&amp;title=…&amp;message=…", with no price or item.
    /// </summary>
    public string GetOgJson()
    {
        StringBuilder jsonArr = new StringBuilder(512);


        // If GetOgObject returns null, string concatenation treats it as empty, so the value ends
        // up as just "steamdefense:".
        jsonArr.Append("?type=steamdefense:" + GetOgObject());

        if (type == ShareActionTypes.BuyVip || type == ShareActionTypes.BuyItem)
        {
            float price = Session.IntegrationService.GetItemPriceFloat(itemType);
            // The float is turned into text using the invariant culture, so the decimal mark is
            // always a dot.
            jsonArr.Append("&price=" + price.ToString(System.Globalization.CultureInfo.InvariantCulture));
            jsonArr.Append("&currency=USD");
        }

        // Each free-text value is URL-escaped on its own so that characters such as & or = in
        // localized text cannot split the query string.
        jsonArr.Append("&image=" + WWW.EscapeURL(imageUrl));
        // The title parameter is taken from the name field, not from title. Newlines are widened
        // to " \r\n" before escaping.
        jsonArr.Append("&title=" + WWW.EscapeURL(name.Replace("\n", " \r\n")));
        jsonArr.Append("&message=" + WWW.EscapeURL(message.Replace("\n", " \r\n")));

        if (type == ShareActionTypes.BuyVip || type == ShareActionTypes.BuyItem)
        {
            // Appending the enum uses its ToString, so the item parameter carries the enum
            // member's name, not a number.
            jsonArr.Append("&item=" + itemType);
        }

        var result = jsonArr.ToString();
        return result;
    }


    /// <summary>
    /// Adds the fixed host and a slash in front of the query, giving host/?type=… Each call
    /// rebuilds the query, so for purchases the price is looked up again on every call.
    /// </summary>
    public string GetOgUrl()
    {
        var result = "http://game-share.example/" + GetOgJson();
        Debug.Log("Url:" + result);
        return result;
    }


    /// <summary>
    /// Gives the noun part of the type parameter. Unlocks and upgrades of the same kind share a
    /// noun (troop, weapon, building), so only the message text tells them apart. Unlisted actions
    /// return null.
    /// </summary>
    public string GetOgObject()
    {
        switch (type)
        {
            case ShareActionTypes.BonusDaily:
                return "bonus";
            case ShareActionTypes.BonusReferral:
                return "bonus";
            case ShareActionTypes.BonusPerDay:
                return "bonus";
            case ShareActionTypes.BonusOneTime:
                return "bonus";
            case ShareActionTypes.BonusVip:
                return "bonus";
            case ShareActionTypes.CollectArtifact:
                return "artifact";
            case ShareActionTypes.UnlockMonster:
                return "troop";
            case ShareActionTypes.UnlockSpell:
                return "weapon";
            case ShareActionTypes.UnlockBuilding:
                return "building";
            case ShareActionTypes.UpgradeMonster:
                return "troop";
            case ShareActionTypes.UpgradeSpell:
                return "weapon";
            case ShareActionTypes.UpgradeBuilding:
                return "building";
            case ShareActionTypes.BuyItem:
                return "rubies";
            case ShareActionTypes.BuyVip:
                return "premium_account";
            case ShareActionTypes.LevelUp:
                return "level_up";
            case ShareActionTypes.Win:
                return "level";
        }
        return null;
    }

}
