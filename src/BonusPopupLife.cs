/// <summary>
/// Puts the life amount into the localized gift message; a null response is logged and shown as
/// zero lives instead of failing.
/// </summary>
public class BonusPopupLife : IngamePopup
{
    public UILabel PopupName;

    public void SetBonus(BonusResponse bonusResponse)
    {
        if (bonusResponse != null)
        {
            PopupName.text = string.Format(Localization.Get("GiftGotLife"), bonusResponse.amount);
        }
        else
        {
            PopupName.text = string.Format(Localization.Get("GiftGotLife"), 0);
            UnityEngine.Debug.Log("Null bonus response!");
        }
    }
}
