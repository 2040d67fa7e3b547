/// <summary>
/// Clicking the invite button asks the integration service to invite friends and then closes the
/// popup.
/// </summary>
public class GiftNotSentInvitePopup : IngamePopup
{
    public UIButton inviteButton;

    protected override void ManualStart()
    {
        UIEventListener.Get(inviteButton.gameObject).onClick = delegate (UnityEngine.GameObject a)
        {
            Session.IntegrationService.InviteFriends();
            this.Close();
        };
    }
}
