/*
 * Fills a profile popup with the player's unlocked campaign bars, ruby balance, account sync
 * state, lives or VIP status and multiplayer rating. ManualStart finds the main menu and wires the
 * ruby and rating buttons. UpdateData builds the campaign list, sizes the background to it and
 * runs the four Update helpers. The helpers read the session's integration service, and the sync
 * and life helpers reassign their buttons' click handlers on every call. Ruby and lives refresh
 * themselves through callbacks when their purchase popups close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProfilePanel : IngamePopup
{
	public FriendSmallButton myFriendButton;

	public UILabel ruby;
	public UIButton rubyButton;

	public UILabel sync;
	public UIButton syncButton;

	public UILabel rating;
	public UIButton ratingButton;

	public UILabel life;
	public CountDown lifeTimer;
	public UIButton lifeButton;

	public Transform buttonPanel;
	public UISprite backgroundSprite;
    public GameObject campaignBarPanel;
    public CampaignBarSmall campaignBarSmallPrefab;
    private PlayerInfoResponse playerInfo;
    private MainMenu mainMenu;
    /// <summary>
    /// Login read from PlayerPrefs by UpdateSync and shown on the sync label.
    /// </summary>
    private string playerEmail = string.Empty;
    private List<CampaignBarSmall> campaignBarList = new List<CampaignBarSmall>();
    
    protected override void ManualStart()
    {
        // Stays null when the scene has no MainMenu; the sync handlers check for that before
        // changing menu state.
        mainMenu = FindObjectOfType(typeof(MainMenu)) as MainMenu;

        UIEventListener.Get(rubyButton.gameObject).onClick = (go) =>
        {
            // Passing UpdateRuby as the callback refreshes the balance label after the payment
            // window.
            GuiBase.OpenPaymentWindow(() => { UpdateRuby();});
        };

        UIEventListener.Get(ratingButton.gameObject).onClick = (go) =>
        {
            GuiBase.ShowMultiplayerMenuPopup();
        };
    }

    internal void SetFriendInfo(FriendInfo newFriendInfo)
    {
    }

    public void UpdateData()
	{
        var player = Session.LoadSave();

        int i = 0;
        if (player != null)
        {
            // Makes a bar for each Campaign value that is not None, is allowed, is not marked
            // coming soon and is unlocked by the saved player; i is each bar's slot and ends as
            // the bar count.
            foreach (var c in Enum.GetValues(typeof(Campaign)))
            {
                var camp = (Campaign)c;
                if (camp != Campaign.None && 
                    GlobalSetup.AllowedCampaigns.Contains(camp) && 
                    !CampaignSetup.Campaigns[camp].ComingSoon &&
                    player.IsCampaignUnlocked(camp))
                {
                    var cbs = NGUITools.AddChild(campaignBarPanel, campaignBarSmallPrefab.gameObject).GetComponent<CampaignBarSmall>();
                    cbs.SetCampaign(camp, player);
                    cbs.SetPosition(i);
                    campaignBarList.Add(cbs);
                    i++;
                }
            }
        }

        // Adds 120 units per bar to a 300 base: three bars give 120*3+300 = 660, none gives 300.
        backgroundSprite.height = 120 * (i) + 300;

        UpdateRuby();
		UpdateSync();
		UpdateLives();
		UpdateRating();
	}

	private void UpdateRating()
	{
		if (PartnerSetup.CurrentPartnerConfig.MultiplayerDisabled)
		{
			NGUITools.SetActive(ratingButton.gameObject, false);
			return;
		}

		// Shows rank 0 until the asynchronous player-info response replaces it with the real
		// rating.
		rating.text = "[rank] " + 0;

        Session.IntegrationService.RequestPlayerInfo((response) =>
        {
            this.playerInfo = response;
            rating.text = "[rank] " + playerInfo.rating;
            myFriendButton.SetFriendInfo(Session.IntegrationService.GetMyInfo());
        });
	}

	void UpdateRuby()
	{
        ruby.text = "[ruby] " + Session.IntegrationService.Get(WealthType.RUBIES);
	}

	void UpdateSync()
	{
		if (!PartnerSetup.CurrentPartnerConfig.ProfilesEnabled)
		{
			NGUITools.SetActive(syncButton.gameObject, false);
			return;
		}

		// Authorized but not logged in shows Unsynced, and the button closes the popup and opens
		// the login screen. Otherwise the stored login is shown, and the button logs out first.
		if (!Session.IntegrationService.IsLoggedIn() && Session.IntegrationService.IsAuthorized())
		{
			sync.text = Localization.Get("Unsynced");
            UIEventListener.Get(syncButton.gameObject).onClick = (go) =>
            {
                Close();
                if (mainMenu != null)
                {
                    mainMenu.SetState(MainMenu.MainMenuState.Login);
                }
            };
		}
		else
		{
            playerEmail = PlayerPrefs.GetString("login");
			sync.text = "[sync] " + playerEmail;

            UIEventListener.Get(syncButton.gameObject).onClick = (go) =>
            {
                Close();
                if (mainMenu != null)
                {
                    mainMenu.Logout();
                    mainMenu.SetState(MainMenu.MainMenuState.Login);
                }
            };
		}
	}

	private void UpdateLives()
	{
		// Reassigned on each refresh; the lives/VIP popup calls UpdateLives back when it closes.
		UIEventListener.Get(lifeButton.gameObject).onClick = (go) =>
		{
			GuiBase.ShowLifeAndVipPopup(() => { UpdateLives(); });
		};

		// VIP accounts show a centred VIP label in place of the count and hide the refill timer.
		if (Session.IntegrationService.IsPremiumAccount() == true)
		{
			life.text = "[vip] VIP";
			life.transform.localPosition = Vector3.zero;

			NGUITools.SetActive(lifeTimer.gameObject, false);
		    lifeButton.transform.SetEnabled(false);
		}
		else
		{
			life.text = "[life] " + Session.IntegrationService.Get(WealthType.LIVES);

            var lives = Session.IntegrationService.Get(WealthType.LIVES);
			// Below the cap, the timer counts down to the next life using the service's delay and
			// the refill period. When it fires, UpdateLives redraws the count and the timer
			// restarts for the next life. At MaxLives or above, the timer is hidden.
			if (lives < RubySetup.MaxLives)
			{
                NGUITools.SetActive(lifeTimer.gameObject, true);
                lifeTimer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
				lifeTimer.action = () =>
				{
					UpdateLives();
                    lifeTimer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout);
				};
			}
			else
			{
				NGUITools.SetActive(lifeTimer.gameObject, false);
			}

		    lifeButton.transform.SetEnabled(true);
		}
	}
}
