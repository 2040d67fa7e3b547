/// <summary>
/// Fills the localized ruby gift message with the amount from the bonus response.
/// </summary>
public class BonusPopupRuby : IngamePopup
{
    public UILabel PopupName;

    public void SetBonus(BonusResponse bonusResponse)
    {
        PopupName.text = string.Format(Localization.Get("GiftGotRuby"), bonusResponse.amount);
    }
}
