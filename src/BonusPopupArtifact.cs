/// <summary>
/// Shows an artifact bonus: the bonus name picks the sprite and, once localized, fills the gift
/// message template.
/// </summary>
public class BonusPopupArtifact : IngamePopup
{
    public UILabel PopupName;
    public UISprite ArtifactTexture;

    public void SetBonus(BonusResponse bonusResponse)
    {
        UnityEngine.Debug.Log(bonusResponse);
        ArtifactTexture.spriteName = bonusResponse.name;
        PopupName.text = string.Format(Localization.Get("GiftGotArtifact"), Localization.Get(bonusResponse.name));
    }
}
