/*
 * Popup explaining how to unlock a locked campaign. SetCampaign picks the campaign icon and panel
 * textures, fills the ruby and friend progress labels and the VIP price, and shows either the
 * invite button or the ruby button depending on friend support. ManualStart wires the three
 * buttons; each starts its action and closes the popup. The ruby route passes
 * UpdateRubiesAndFriends to the payment window as its callback. That callback closes the popup
 * once the campaign has become available and otherwise refreshes the progress labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignUnlockPopup : IngamePopup
{
    public UILabel PopupName;
    public UILabel PopupDescr;
    public UIButton RubyButton;
    public UIButton VipButton;
    public UIButton InviteFriendsButton;
    public UILabel vipButtonLabel;

    public Texture2D natureIcon;
    public Texture2D humanIcon;
    public Texture2D invadersIcon;

    public UITexture campaignIcon;
    public UITexture campaignPanel;

    public UILabel rubyPanelName;
    public UILabel rubyPanelDescr;
    public UILabel friendsPanelName;
    public UILabel friendsPanelDescr;

    public Texture2D naturePanel;
    public Texture2D humanPanel;
    public Texture2D invadersPanel;
    private Campaign currentCampaign;
    /// <summary>
    /// Filled in SetCampaign with Dictionary.Add, so SetCampaign can run only once per instance; a
    /// second call throws on the existing keys.
    /// </summary>
    internal Dictionary<Campaign, Texture2D> campaignIcons = new Dictionary<Campaign, Texture2D>();
    internal Dictionary<Campaign, Texture2D> campaignPanels = new Dictionary<Campaign, Texture2D>();

    /// <summary>
    /// Called after a payment: the labels use the same formats as SetCampaign, showing current
    /// rubies and friends against the required counts.
    /// </summary>
    private void UpdateRubiesAndFriends()
    {
        if (!Session.sessionPlayer.IsCampaignAvailable(this.currentCampaign))
        {
            rubyPanelName.text = string.Format(Localization.Get("rubyPanelName"), Session.IntegrationService.Get(WealthType.RUBIES), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededRuby);
            rubyPanelDescr.text = string.Format(Localization.Get("rubyPanelDescr"), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededRuby);
            friendsPanelName.text = string.Format(Localization.Get("friendsPanelName"), Session.IntegrationService.GetFriends().Count, CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededFriends);
            friendsPanelDescr.text = string.Format(Localization.Get("friendsPanelDescr"), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededFriends);
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// Must run before the popup is used, since it stores the campaign that UpdateRubiesAndFriends
    /// checks.
    /// </summary>
    internal void SetCampaign(Campaign campaign)
    {
        this.currentCampaign = campaign;

        this.campaignIcons.Add(Campaign.HumanCampaign, humanIcon);
        this.campaignIcons.Add(Campaign.NatureCampaign, natureIcon);
        this.campaignIcons.Add(Campaign.AliensCampaign, invadersIcon);

        this.campaignPanels.Add(Campaign.HumanCampaign, humanPanel);
        this.campaignPanels.Add(Campaign.NatureCampaign, naturePanel);
        this.campaignPanels.Add(Campaign.AliensCampaign, invadersPanel);

        // A campaign outside the three mapped keys makes the indexer throw KeyNotFoundException.
        this.campaignIcon.mainTexture = this.campaignIcons[campaign];
        this.campaignPanel.mainTexture = this.campaignPanels[campaign];
        // Without an integration service, the labels keep their prefab text and both buttons keep
        // their default active state.
        if (Session.IntegrationServiceExists())
        {
            rubyPanelName.text = string.Format(Localization.Get("rubyPanelName"), Session.IntegrationService.Get(WealthType.RUBIES), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededRuby);
            rubyPanelDescr.text = string.Format(Localization.Get("rubyPanelDescr"), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededRuby);
            friendsPanelName.text = string.Format(Localization.Get("friendsPanelName"), Session.IntegrationService.GetFriends().Count, CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededFriends);
            friendsPanelDescr.text = string.Format(Localization.Get("friendsPanelDescr"), CampaignSetup.Campaigns[Campaign.NatureCampaign].NeededFriends);
            vipButtonLabel.text = string.Format(Localization.Get("BuyVipForRuby"), Session.IntegrationService.GetItemPrice(ItemType.premium_account));
            // Exactly one unlock route is visible: the friend invite when friends are supported,
            // the ruby purchase otherwise.
            if (Session.IntegrationService.IsFriendsSupported())
            {
                NGUITools.SetActive(InviteFriendsButton.gameObject, true);
                NGUITools.SetActive(RubyButton.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(InviteFriendsButton.gameObject, false);
                NGUITools.SetActive(RubyButton.gameObject, true);
            }
        }
    }

    protected override void ManualStart()
    {
        UIEventListener.Get(InviteFriendsButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.InviteFriends();
            this.Close();
        };
        UIEventListener.Get(RubyButton.gameObject).onClick = delegate (GameObject a)
        {
            // UpdateRubiesAndFriends is handed over as the payment window's callback.
            GuiBase.OpenPaymentWindow(this.UpdateRubiesAndFriends);
            this.Close();
        };
        UIEventListener.Get(VipButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account);
            this.Close();
        };
    }
}
