/*
 * Campaign picker popup that shows the campaign tiles, marks progress and sends a click on an
 * unlocked campaign to a caller-chosen action. ManualAwake maps three tile objects to campaigns,
 * with the third slot being the demo or the aliens campaign depending on what GlobalSetup allows.
 * The public entry points (new profile, singleplayer, reset) all go through
 * ShowCampaignsAndSetCallback, which loads the save, writes star counts, shows or hides tiles, and
 * wires clicks. Closing the popup returns to the main menu and clears the session player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CampaignSelectionScreen : IngamePopup
{
    public GameObject campaign1;
    public GameObject campaign2;
    public GameObject campaign3;
    /// <summary>
    /// Built in ManualAwake, so every method that reads it depends on ManualAwake having run.
    /// </summary>
    Dictionary<Campaign, GameObject> Campaigns;

    /// <summary>
    /// Normalized UV rectangles into one shared texture: each campaign takes a third of the width
    /// in the upper half; EnableCampaign applies them.
    /// </summary>
    Dictionary<Campaign, Rect> CampaignsRect = new Dictionary<Campaign, Rect>()
    {
        {Campaign.HumanCampaign, new Rect(0.0f, 0.5f, 0.333f, 0.5f)},
        {Campaign.NatureCampaign, new Rect(0.333f, 0.5f, 0.333f, 0.5f)},
        {Campaign.AliensCampaign, new Rect(0.667f, 0.5f, 0.333f, 0.5f)},
        {Campaign.DemoCampaign, new Rect(0.667f, 0.5f, 0.333f, 0.5f)},
    };

    protected override void ManualStart()
    {
        onClose = GoToMain;
    }

    protected override void ManualAwake()
    {
        // The third tile is the demo campaign when it is allowed, else the aliens campaign; only
        // one of the two ever gets a tile.
        if (GlobalSetup.AllowedCampaigns.Contains(Campaign.DemoCampaign))
        {
            Campaigns = new Dictionary<Campaign, GameObject>()
            {
                {Campaign.HumanCampaign, campaign1},
                {Campaign.NatureCampaign, campaign2},
                {Campaign.DemoCampaign, campaign3},
            };
        }
        else
        {
            Campaigns = new Dictionary<Campaign, GameObject>()
            {
                {Campaign.HumanCampaign, campaign1},
                {Campaign.NatureCampaign, campaign2},
                {Campaign.AliensCampaign, campaign3},
            };
        }

        // Each tile's label takes the campaign name as its localization key.
        foreach (KeyValuePair<Campaign, GameObject> kv in Campaigns)
        {
            kv.Value.transform.FindChild("Texture").FindChild("Label").GetComponent<UILocalize>().key = kv.Key.ToString();
        }
    }

    /// <summary>
    /// Does nothing when no MainMenu instance exists; otherwise it clears the session player before
    /// going back to the main menu state.
    /// </summary>
    void GoToMain()
    {
        if (MainMenu.GetInstance() != null)
        {
            Session.sessionPlayer = null;
            MainMenu.GetInstance().SetState(MainMenu.MainMenuState.Main);
        }
    }

    /// <summary>
    /// Order matters: the new save is assigned to both Session.Save and Session.sessionPlayer, the
    /// gold bonus is applied, and then SoftSave stores the save with that bonus before the next
    /// screen loads. Returns what LoadUpgradeScreenOrNextLevel returns.
    /// </summary>
    public static bool CreateProfileWithCampaign(Campaign campaign)
    {
        PintHelper.ClearHacking();

        Session.GameType = GameType.Campaign;

        SessionPlayer player = SessionPlayer.CreateDefaultSave(campaign);
        Session.Save = Session.sessionPlayer = player; 
        player.ApplyGoldBonus();
        Session.SoftSave();

        return player.LoadUpgradeScreenOrNextLevel();
    }

    /// <summary>
    /// The handler captures the campaign, so every tile passes its own campaign to the shared
    /// action; campaigns without a tile are skipped.
    /// </summary>
    void SetCampaignButtonCallback(Campaign campaign, Func<Campaign, bool> action)
    {
        if (Campaigns.ContainsKey(campaign))
        {
            UIEventListener.Get(Campaigns[campaign]).onClick = (go) => { action(campaign); };
        }
    }

    void SetCompletedCampaign(Campaign campaign)
    {
        if (Campaigns.ContainsKey(campaign))
        {
            NGUITools.SetActive(Campaigns[campaign].transform.FindChild("Texture").FindChild("Completed").gameObject, true);
        }
    }

    void SetComingSoon(Campaign campaign)
    {
        if (Campaigns.ContainsKey(campaign))
        {
            var t = Campaigns[campaign].transform.FindChild("Texture").FindChild("ComingSoon");
            if (t != null)
                NGUITools.SetActive(t.gameObject, true);
        }
    }

   
    public void CreateProfileAndSelectCampaign()
    {
        ShowCampaignsAndSetCallback(CreateProfileWithCampaign);
    }

    public void StartSingleplayer()
    {
        ShowCampaignsAndSetCallback(Session.StartSingleplayerWithCampaign);
    }
    /// <summary>
    /// Turns on the collider and button child and sets the tile's UV rect; toggling UIImageButton
    /// off and on runs its disable and enable handlers again.
    /// </summary>
    void EnableCampaign(Campaign c1)
    {
        if (Campaigns.ContainsKey(c1))
        {
            Campaigns[c1].GetComponent<Collider>().enabled = true;
            NGUITools.SetActive(Campaigns[c1].transform.FindChild("Texture").FindChild("Button").gameObject, true);
            Campaigns[c1].transform.GetComponent<UIImageButton>().enabled = false;
            Campaigns[c1].transform.GetComponent<UIImageButton>().enabled = true;
            Campaigns[c1].transform.FindChild("Texture").GetComponent<UITexture>().uvRect = CampaignsRect[c1];
        }
    }

    /// <summary>
    /// The action reloads the save and returns false when there is none; otherwise it resets and
    /// switches to the chosen campaign, soft-saves, and loads the next screen.
    /// </summary>
    public void ResetCampaign()
    {
        ShowCampaignsAndSetCallback(
            (newCampaign) =>
            {
                var sessionPlayer = Session.LoadSave(false);
            
                if (sessionPlayer != null)
                {
                    Session.GameType = GameType.Campaign;
                    sessionPlayer.ResetCampaign(newCampaign);
                    sessionPlayer.ChangeCampaign(newCampaign);
                    Session.SoftSave();
                    Session.sessionPlayer = sessionPlayer;
                    Session.sessionPlayer.LoadUpgradeScreenOrNextLevel();
                            return true;
                }
                return false;
            });
    }

    /// <summary>
    /// Shows campaigns which allowed and displays player progress and assign click actions
    /// </summary>
    void ShowCampaignsAndSetCallback(Func<Campaign, bool> callback)
    {
        // The save may be null; stars are then skipped, and tiles are enabled only through
        // IsUnlockedByDefault.
        SessionPlayer sessionPlayer = Session.LoadSave(false);

        if (sessionPlayer != null)
        {
            foreach (KeyValuePair<Campaign, GameObject> kv in Campaigns)
            {
                // Stars read "earned / total [star]" and are shown for completed or unlocked
                // campaigns only.
                if (sessionPlayer.IsCampaignCompleted(kv.Key) || sessionPlayer.IsCampaignUnlocked(kv.Key))
                {
                    Transform starsTransform = kv.Value.transform.FindChild("Texture").FindChild("Stars");
                    NGUITools.SetActive(starsTransform.gameObject, true);
                    starsTransform.GetComponent<UILabel>().text = sessionPlayer.GetTotalStarsEarnedAndBought(kv.Key) + " / " + sessionPlayer.GetTotalStars(kv.Key) + " [star]";
                }
            }
        }

        foreach (CampaignConfig config in CampaignSetup.Campaigns.Values)
        {
            var c1 = config.Campaign;
            if (Campaigns.ContainsKey(c1))
            {
                // A tile is visible only when GlobalSetup allows its campaign; coming-soon
                // campaigns also show their optional ComingSoon child.
                NGUITools.SetActive(Campaigns[c1], GlobalSetup.AllowedCampaigns.Contains(c1));
                if (config.ComingSoon)
                {
                    SetComingSoon(c1);
                }
            }

            // && binds tighter than ||, so a campaign unlocked by default is enabled even when
            // there is no save.
            if (sessionPlayer != null && sessionPlayer.IsCampaignUnlocked(config.Campaign) || config.IsUnlockedByDefault())
            {
                EnableCampaign(c1);
                SetCampaignButtonCallback(c1, callback);
            }

            if (sessionPlayer != null && sessionPlayer.IsCampaignCompleted(config.Campaign))
                SetCompletedCampaign(c1);

        }

    }


}
