/// <summary>
/// SetItem shows the given sprite and text; both are used exactly as passed.
/// </summary>
public class SmallItemPopup : IngamePopup
{
    public UILabel PopupName;
    public UISprite PopupItem;

    public void SetItem(string spriteName, string text)
    {
        PopupItem.spriteName = spriteName;
        PopupName.text = text;
    }
}
