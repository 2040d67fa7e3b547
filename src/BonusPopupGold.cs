/// <summary>
/// Fills the localized gold gift message with the amount from the bonus response.
/// </summary>
public class BonusPopupGold : IngamePopup
{
    public UILabel PopupName;

    public void SetBonus(BonusResponse bonusResponse)
    {
        PopupName.text = string.Format(Localization.Get("GiftGotGold"), bonusResponse.amount);
    }
}
