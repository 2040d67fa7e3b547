/// <summary>
/// Popup that adds no behaviour to the IngamePopup base class.
/// </summary>
public class GiftSentPopup : IngamePopup
{
}
