using UnityEngine;

/// <summary>
/// A single button switches the integration service's payment system to PartnerKind.OkAndroid and
/// closes the popup.
/// </summary>
public class LoginWithOdnoklassnikiPopup : IngamePopup
{
    public UIButton LoginButton;
    

    protected override void ManualStart()
    {
        UIEventListener.Get(LoginButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.SwitchPaymentSystem(PartnerKind.OkAndroid);
            Close();
        };
    }
}
