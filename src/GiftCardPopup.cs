/// <summary>
/// Clears the gift card code field and focuses it on awake; ActivateGiftCard submits the typed code
/// and closes.
/// </summary>
public class GiftCardPopup : IngamePopup
{
    public UIInput message;

    protected override void ManualAwake()
    {
        message.value = string.Empty;
        UICamera.selectedObject = message.gameObject;
    }

    public void ActivateGiftCard()
    {
        Session.IntegrationService.ActivateGiftCard(message.value);
        Close();
    }
}
