using System;
using System.Collections.Generic;

/// <summary>
/// The partner (store and log-in provider) of this build, which picks the payment service, and each
/// partner's settings. The standalone partner logs in by device id; its purchases stay unpaid
/// unless the billing answers paid.
/// </summary>
public static class PartnerSetup
{
    public class PartnerConfig
    {
        public bool AuthDisabled;
        public bool MultiplayerDisabled;
        public bool ProfilesEnabled;
        public bool GiftCardEnabled;
        public bool KeyOptionsEnabled;
        public bool RealMoneyPurchaseDisabled;
        public bool CanLoginWithFb;
        public bool CanLoginWithOk;
        public bool CanShare;
        public bool AutoShare;
        public bool IsFriendsSupported;
        public string PartnerCurrencyIcon = "ruby-icon";
        public string PartnerShareIcon = string.Empty;
        public Dictionary<ItemType, ItemCost> Prices = new Dictionary<ItemType, ItemCost>();
    }

    public static PartnerKind Partner = PartnerKind.DalderioStandalone;

    public static Dictionary<PartnerKind, PartnerConfig> Partners = new Dictionary<PartnerKind, PartnerConfig> {
        {
            PartnerKind.DalderioStandalone, new PartnerConfig {
                ProfilesEnabled = true, GiftCardEnabled = true, KeyOptionsEnabled = true,
                CanShare = true, IsFriendsSupported = true,
                Prices = StandardPrices()
            }
        },
        {
            PartnerKind.Nopay, new PartnerConfig {
                ProfilesEnabled = true, KeyOptionsEnabled = true, RealMoneyPurchaseDisabled = true
            }
        },
        {
            PartnerKind.None, new PartnerConfig {
                AuthDisabled = true, MultiplayerDisabled = true, KeyOptionsEnabled = true, RealMoneyPurchaseDisabled = true
            }
        },
        {
            PartnerKind.Facebook, new PartnerConfig {
                CanLoginWithFb = true, CanShare = true, AutoShare = true, IsFriendsSupported = true,
                PartnerShareIcon = "facebook-icon", Prices = StandardPrices()
            }
        },
    };

    /// <summary>
    /// A partner without settings of its own uses the standalone partner's.
    /// </summary>
    public static PartnerConfig CurrentPartnerConfig {
        get {
            PartnerConfig config;
            return Partners.TryGetValue(Partner, out config) ? config : Partners[PartnerKind.DalderioStandalone];
        }
    }

    /// <summary>
    /// Address of a scene pack's asset bundle under the bundle server (a setting, this machine by
    /// default); the fast variant lies in its own folder.
    /// </summary>
    public static string GetAssetBundlePath(Pack pack, bool useFast, string fileName) {
        var root = Environment.GetEnvironmentVariable("GAME_BUNDLES_URL");
        if (string.IsNullOrEmpty(root)) {
            root = GlobalSetup.ServerUrl.TrimEnd('/') + "/bundles";
        }
        return root.TrimEnd('/') + "/" + (useFast ? "fast/" : string.Empty) + fileName;
    }

    private static Dictionary<ItemType, ItemCost> StandardPrices() {
        return new Dictionary<ItemType, ItemCost> {
            { ItemType.premium_account, new ItemCost { price = 4.99f, baseRubies = 0 } },
            { ItemType.purchase_100_rubies, new ItemCost { price = 0.99f, baseRubies = 100 } },
            { ItemType.purchase_250_rubies, new ItemCost { price = 1.99f, baseRubies = 220, bonusRubies = 30 } },
            { ItemType.purchase_750_rubies, new ItemCost { price = 4.99f, baseRubies = 600, bonusRubies = 150 } },
            { ItemType.purchase_2000_rubies, new ItemCost { price = 9.99f, baseRubies = 1500, bonusRubies = 500 } },
        };
    }
}
