using UnityEngine;

/// <summary>
/// One gold pack of the big gold shop: its price button exchanges the pack's rubies for the pack's
/// gold (bonus included).
/// </summary>
public class BuyGoldButton : MonoBehaviour {
    GoldPackConfig pack;
    BuyGoldBigScreenNew screen;

    /// <summary>
    /// Binds the pack to the button "PriceButton" (or this object): a successful exchange shows the
    /// gold got, runs the screen's onConvert and closes the screen; too few rubies open the ruby
    /// shop.
    /// </summary>
    public void SetPack(BuyGoldBigScreenNew newScreen, GoldPackConfig newPack) {
        screen = newScreen;
        pack = newPack;
        Transform priceButton = transform.FindChild("PriceButton");
        GameObject target = priceButton != null ? priceButton.gameObject : gameObject;
        UIEventListener.Get(target).onClick = go => Buy();
    }

    void Buy() {
        if (pack == null) return;
        if (Session.IntegrationService.ConvertRubiesToGold(pack.Pack)) {
            GuiBase.UpdateResourceListeners();
            GuiBase.ShowSmallItemPopup("gold-icon", string.Format(Localization.Get("GotGold"), pack.Gold));
            if (screen != null) {
                if (screen.onConvert != null) screen.onConvert();
                screen.Close();
            }
        } else {
            GuiBase.OpenPaymentWindow(null);
        }
    }
}
