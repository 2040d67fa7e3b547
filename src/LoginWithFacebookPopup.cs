/*
 * A single button switches the integration service's payment system to the Facebook partner and
 * closes the popup.
 */
using UnityEngine;

public class LoginWithFacebookPopup : IngamePopup
{
    public UIButton LoginButton;
    

    protected override void ManualStart()
    {
        UIEventListener.Get(LoginButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Facebook);
            Close();
        };
    }
}
