/*
 * Popup with two choices, inviting friends or buying the premium account, each calling the
 * integration service and then closing. SetText fills the buy button label with localized text
 * holding the premium item's price.
 */
using UnityEngine;

public class VipPopup : IngamePopup
{
    public UIButton VipButton;
    public UIButton InviteFriendsButton;
    public UILabel vipButtonLabel;

    internal void SetText()
    {
        this.vipButtonLabel.text = string.Format(Localization.Get("BuyVipForRuby"), Session.IntegrationService.GetItemPrice(ItemType.premium_account));
    }

    protected override void ManualStart()
    {
        UIEventListener.Get(this.InviteFriendsButton.gameObject).onClick = delegate (GameObject a) {
            Session.IntegrationService.InviteFriends();
            this.Close();
        };
        UIEventListener.Get(this.VipButton.gameObject).onClick = delegate (GameObject a) {
            Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
            this.Close();
        };
    }
}
