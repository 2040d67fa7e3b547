/// <summary>
/// Fills the localized stars gift message with the amount from the bonus response.
/// </summary>
public class BonusPopupStars : IngamePopup
{
    public UILabel PopupName;

    public void SetBonus(BonusResponse bonusResponse)
    {
        PopupName.text = string.Format(Localization.Get("GiftGotStars"), bonusResponse.amount);
    }
}
