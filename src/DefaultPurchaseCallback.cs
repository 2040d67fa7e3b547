/*
 * Credits a finished purchase by item type. A premium account purchase grants the premium enchant,
 * adds premium bonuses and shows the gifts popup. Any other type adds the bought rubies to wealth.
 * Each branch logs a screen to analytics if that instance exists.
 */
using UnityEngine;

public static class DefaultPurchaseCallback
{
    public static void PurchaseMade(ItemType type, int balance, int amountAdded)
    {
        switch (type)
        {
            case ItemType.premium_account:
                Session.IntegrationService.GiveEnchant(WealthType.PREMIUM_ACCOUNT);
                // The bonuses are appended to the login data before the popup opens, so it can
                // show them.
                Session.IntegrationService.LoginData.bonuses.AddRange(BonusSetup.ProcessAndGetPremiumBonuses());
                Session.IntegrationService.ShowGiftsAndBonusesPopup();
                if (GoogleAnalytics.instance != null)
                {
                    GoogleAnalytics.instance.LogScreen("PurchasePremiumAccount");
                }
                break;

            default:
                {
                    var player = Session.LoadSave();
                    // With no saved player, no doubling happens; for example, 50 bought rubies
                    // with UltimateRuby credit 100.
                    if (player != null && player.HasArtifact(ArtifactKind.UltimateRuby))
                    {
                        Debug.Log("Has UltimateRuby, doubling bought rubies");
                        amountAdded *= 2;
                    }
                    Session.IntegrationService.Add(WealthType.RUBIES, amountAdded, TransactionType.PurchaseRubies);
                    if (GoogleAnalytics.instance != null)
                    {
                        GoogleAnalytics.instance.LogScreen("PurchaseRubies");
                    }
                }
                break;
        }
    }
}
