using UnityEngine;

/// <summary>
/// The overlay of the world map: its scroll bar, the stars earned in the campaign and the
/// description of the level under the pointer (the campaign's when none). Only one exists.
/// </summary>
public class WorldMapOver : MonoBehaviour {
    static WorldMapOver instance;

    public UIScrollBar uiScrollBar;
    public UILabel starsLabel;
    public UILabel levelName;
    public UILabel levelDescription;
    public GameObject overlay;

    public static WorldMapOver GetInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
        if (uiScrollBar == null) {
            GameObject bar = NGUITools.AddChild(gameObject);
            bar.name = "ScrollBar";
            uiScrollBar = bar.AddComponent<UIScrollBar>();
        }
    }

    void OnDestroy() {
        if (instance == this) instance = null;
    }

    public void ManualStart() {
        UpdateStarsCount();
        SetWorldMapDescription(0);
    }

    /// <summary>
    /// Hides the overlay's texts while another panel covers the map.
    /// </summary>
    public void FadeOut() {
        if (overlay != null) NGUITools.SetActive(overlay, false);
    }

    public void UpdateStarsCount() {
        SessionPlayer player = Session.sessionPlayer;
        if (starsLabel == null || player == null) return;
        starsLabel.text = player.GetEarnedStars(player.CurrentCampaign) + " [star]";
    }

    /// <summary>
    /// Shows the level of that index by name and description; 0 shows the campaign.
    /// </summary>
    public void SetWorldMapDescription(int levelIndex) {
        CampaignConfig campaign = Session.CurrentCampaignConfig;
        if (campaign == null) return;
        string key = levelIndex > 0 ? campaign.GetLevelName(levelIndex) : campaign.Campaign.ToString();
        if (levelName != null) levelName.text = Localization.Get(key);
        if (levelDescription != null) levelDescription.text = Localization.Get(key + "Descr");
    }
}
