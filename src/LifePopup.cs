/// <summary>
/// Lives popup that offers to refill the missing lives with rubies, to buy VIP or to invite
/// friends. SetMissingLives computes the missing lives and their ruby cost and fills the labels. It
/// also registers itself as the lives timer's end callback, so the numbers refresh each time a life
/// is restored. ManualStart wires the buttons and hides the invite button when friends are
/// unsupported.
/// </summary>
public class LifePopup : IngamePopup
{
    public UISprite ArtifactIcon;
    public UILabel PopupName;
    public UILabel PopupDescr;
    public UIButton LiveButton;
    public UILabel liveButtonLabel;
    public UILabel livePanelLabel;
    public UIButton VipButton;
    public UIButton InviteFriendsButton;
    public UILabel vipButtonLabel;

    public ResourcesListenerSmall LivesListener;

    private int missingLives;
    private int neededRuby;

    internal void SetMissingLives()
    {
        // Missing lives are the maximum minus the current lives, so full lives give 0 and a refill
        // costing 0 rubies.
        missingLives = RubySetup.MaxLives - Session.IntegrationService.Get(WealthType.LIVES);
        LivesListener.onTimerEnd = this.SetMissingLives;
        // The ruby cost rounds up: 3 missing lives at a ratio of 1.5 give ceil(4.5) = 5 rubies.
        neededRuby = (int)UnityEngine.Mathf.Ceil((float)(missingLives * RubySetup.LifeToRubyRatio));
        // Only the texts differ between the two branches; the lives timer is shown in both.
        if (Session.IntegrationService.Get(WealthType.LIVES) > 0)
        {
            PopupName.text = string.Format(Localization.Get("LivesLeft"), Session.IntegrationService.Get(WealthType.LIVES));
            PopupDescr.text = Localization.Get("LivesLeftAddMore");
            NGUITools.SetActive(LivesListener.gameObject, true);
        }
        else
        {
            PopupName.text = Localization.Get("NoLives");
            PopupDescr.text = Localization.Get("NoLivesAddMore");
            NGUITools.SetActive(LivesListener.gameObject, true);
        }

        liveButtonLabel.text = string.Format(Localization.Get("BuyLifeForRuby"), missingLives, neededRuby);
        livePanelLabel.text = "+" + missingLives + " [life]";
        vipButtonLabel.text = string.Format(Localization.Get("BuyVipForRuby"), Session.IntegrationService.GetItemPrice(ItemType.premium_account));
    }

    protected override void ManualStart()
    {
        UIEventListener.Get(InviteFriendsButton.gameObject).onClick = delegate (UnityEngine.GameObject a) { Session.IntegrationService.InviteFriends(); this.Close(); };
        if (!Session.IntegrationService.IsFriendsSupported())
        {
            NGUITools.SetActive(InviteFriendsButton.gameObject, false);
        }
        UIEventListener.Get(LiveButton.gameObject).onClick = delegate (UnityEngine.GameObject a)
        {
            // When the conversion fails or there is no integration service, the popup stays open
            // and the payment window opens without a callback.
            if (Session.IntegrationServiceExists() && Session.IntegrationService.ConvertRubiesToLives(neededRuby))
            {
                Close();
            }
            else
            {
                GuiBase.OpenPaymentWindow(null);
            }
        };
        UIEventListener.Get(VipButton.gameObject).onClick = delegate (UnityEngine.GameObject a) { Session.IntegrationService.PaymentService.Purchase(ItemType.premium_account); Close(); };
    }
}
