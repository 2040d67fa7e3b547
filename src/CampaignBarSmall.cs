using UnityEngine;

/// <summary>
/// One campaign in the profile: its name and the stars the player earned in it. Bars stack
/// 120 units apart.
/// </summary>
public class CampaignBarSmall : MonoBehaviour {
    const int BarHeight = 120;

    public UILabel campaignName;
    public UILabel stars;

    public void SetCampaign(Campaign campaign, SessionPlayer player) {
        if (campaignName != null) Utils.Localize(campaignName, campaign.ToString());
        if (stars != null) stars.text = player.GetEarnedStars(campaign) + " [star]";
    }

    public void SetPosition(int index) {
        transform.localPosition = new Vector3(transform.localPosition.x, -BarHeight * index, transform.localPosition.z);
    }
}
