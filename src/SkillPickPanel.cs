/*
 * Shows the level-up skill picker. StartCustomAnimation plays an intro or skips it, then
 * EnableSkillButtons rebuilds one upgrade button per skill the session player can upgrade and
 * enables them. SetSessionPlayer must come before any drawing, since every label and button reads
 * that player. When no skill can be shown, the panel closes itself and opens the skill info popup
 * instead. Closing fades the panel, retires the buttons, restores the previous music and invokes
 * onTerminate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillPickPanel : IngamePopup
{
	public UIButton skillsButton;
	public GameObject skillUpgradeButtonPrefab;
	/// <summary>
	/// Holds the buttons currently drawn; TerminateChildren empties it and DrawSkills refills it.
	/// </summary>
	internal List<SkillUpgradeButton> skillUpgradeButtons = new List<SkillUpgradeButton>();
	SessionPlayer sessionPlayer;
	public Action onTerminate;

	public Transform innerPanel;
	public GameObject header;
	public UILabel panelName;
	public UILabel levelLabel;
	public UILabel skillLabel;
	public GameObject terminateButton;

	public GameObject levelPanel;
	public UISprite levelPanelBackground;
	public GameObject skillPanel;
	public UISprite skillPanelBackground;
	public UIButton shareButton;

	void AnimateShareButton()
	{
		// This runs only when sharing is possible but not automatic. The button fades in and
		// slides up from y -326 to -275. Meanwhile the level and skill panels spread to x -130 and
		// 130, and their backgrounds widen to 372.
		if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare() && !Session.IntegrationService.AutoShare())
		{
			TweenAlpha alphaTweener = TweenAlpha.Begin(shareButton.gameObject, 0.5f, 1f);
			alphaTweener.from = 0f;
			alphaTweener.method = UITweener.Method.EaseOut;

			TweenPosition tweenerPosition = TweenPosition.Begin(shareButton.gameObject, 0.5f, new Vector3(0, -275));
			tweenerPosition.from = new Vector3(0, -326);
			tweenerPosition.method = UITweener.Method.EaseOut;
			NGUITools.SetActive(shareButton.gameObject, true);

			TweenPosition.Begin(levelPanel, 0.5f, new Vector3(-130, 0)).method = UITweener.Method.EaseOut;
			TweenPosition.Begin(skillPanel, 0.5f, new Vector3(130, 0)).method = UITweener.Method.EaseOut;
			TweenWidth.Begin(levelPanelBackground, 0.5f, 372).method = UITweener.Method.EaseOut;
			TweenWidth.Begin(skillPanelBackground, 0.5f, 372).method = UITweener.Method.EaseOut;
		}
	}

	protected override void ManualStart()
	{
		// Escape is routed to the close button, so it closes the popup the same way a click does.
		UIEventListener.Get(terminateButton).onClick = a => TerminatePopup();
		onEscButton = terminateButton;
		UIEventListener.Get(skillsButton.gameObject).onClick = a => GuiBase.OpenSkillInfoPopup(sessionPlayer, null);
		if (shareButton != null)
		{
			if (Session.IntegrationServiceExists())
			{
				// Auto-share posts the level as soon as the panel starts. The click handler is
				// still attached if manual sharing is also allowed.
				if (Session.IntegrationService.AutoShare())
				{
					ShareAction(true);
				}

				if (Session.IntegrationService.CanShare())
				{
					UIEventListener.Get(shareButton.gameObject).onClick = a => ShareAction(false);
				}
			}
			else
			{
				// Without an integration service, the share button is disabled rather than hidden.
				UIUtils.SetEnabled(shareButton.transform, false);
			}
		}
	}

	void ShareAction(bool automatic)
	{
		// Shares the current hero's level, read from the per-hero level table at HeroMonster.
		Session.IntegrationService.ShareLevelUp(sessionPlayer.HeroLevel[sessionPlayer.HeroMonster].GetValue(), automatic);
	}

	internal void StartCustomAnimation(bool withParticles)
	{
		PrepareDepth(true);
		transform.localPosition = new Vector3(0, 0, -60);
		if (withParticles)
		{
			NGUITools.SetActive(header, true);
			The.gameLogic.gui.ShowLevelUpParticles();
			float t = 1f;
			Vector3 size = new Vector3(12f, 12f, 12f);
			Vector3 targetSize = new Vector3(1f, 1f, 1f);
			// Tweening alpha from 0 to 0 over one second keeps the inner panel invisible and acts
			// only as a delay. When it finishes, the panel scales from 12 down to 1 while fading
			// in over 0.5 s. The end of that scale tween enables the buttons.
			TweenAlpha a = TweenAlpha.Begin(innerPanel.gameObject, t, 0f);
			a.from = 0f;
			EventDelegate.Set(a.onFinished, delegate
			{
				innerPanel.localScale = size;
				TweenAlpha a1 = TweenAlpha.Begin(innerPanel.gameObject, 0.5f, 1f);
				a1.from = 0;
				TweenScale tScale = TweenScale.Begin(innerPanel.gameObject, 0.5f, targetSize);
				tScale.method = UITweener.Method.EaseIn;
				EventDelegate.Set(tScale.onFinished, EnableSkillButtons, true);
			}, true);
			// In parallel, the title block fades in over one second and bounces from the centre up
			// to y 270.
			TweenAlpha a2 = TweenAlpha.Begin(panelName.transform.parent.gameObject, 1f, 1f);
			a2.from = 0f;
			panelName.transform.parent.localPosition = new Vector3(0, 0, 0);
			TweenPosition tP = TweenPosition.Begin(panelName.transform.parent.gameObject, 1f, new Vector3(0, 270, 0));
			tP.from = new Vector3(0, 0, 0);
			tP.method = UITweener.Method.BounceIn;
		}
		else
		{
			NGUITools.SetActive(header, false);
			// Without the intro, the header stays hidden and the buttons are enabled at once.
			EnableSkillButtons();
		}
	}

	public void SetSessionPlayer(SessionPlayer sessionPlayer1)
	{
		sessionPlayer = sessionPlayer1;
	}

	internal void DrawSkills()
	{
		// Earlier buttons are retired with no delay before new ones are created, so repeated calls
		// do not stack buttons.
		TerminateChildren(null, 0f);
		levelLabel.text = sessionPlayer.HeroLevel[sessionPlayer.HeroMonster].GetValue().ToString();
		skillLabel.text = sessionPlayer.SkillPoints[sessionPlayer.HeroMonster].GetValue().ToString();

		int n = 0;
		foreach (SkillKind skillKind in sessionPlayer.GetSkillsForUpgrade())
		{
			if (!SkillsSetup.ShowInUI(sessionPlayer, skillKind))
			{
				continue;
			}
			GameObject upgradeButtonGO = NGUITools.AddChild(innerPanel.gameObject, skillUpgradeButtonPrefab);
			SkillUpgradeButton skillUpgradeButton = upgradeButtonGO.GetComponent<SkillUpgradeButton>();
			skillUpgradeButton.SetSessionPlayer(sessionPlayer);
			skillUpgradeButton.SetPanel(this);
			// n counts only the skills that are shown, so hidden skills leave no gap in the layout
			// index.
			skillUpgradeButton.SetPositionIndex(n);
			skillUpgradeButton.SetSkillKind(skillKind);
			skillUpgradeButtons.Add(skillUpgradeButton);
			// New buttons start disabled; EnableSkillButtons enables them after this method
			// returns.
			skillUpgradeButton.Disable();
			n++;
		}

		// With nothing to pick, the panel closes and the skill info popup opens. The loop below
		// builds one line per shown campaign skill, such as "2/5 [00FFFF]name[-] - stat". When the
		// config localizes by race, the player's race is appended to both localization keys.
		if (n == 0)
		{
			TerminatePopup();
			var sb = new System.Text.StringBuilder();
			foreach (var pair in SkillsSetup.GetSkillsForCampaign(sessionPlayer.CurrentCampaign))
			{
				if (!SkillsSetup.ShowInUI(sessionPlayer, pair.Key))
				{
					continue;
				}
				SkillKind skillKind = pair.Key;
				int nextLevel = (int) sessionPlayer.CurrentHeroSkillLevel[skillKind];
				var skillConfig = SkillsSetup.GetSkillConfig(sessionPlayer.CurrentCampaign, skillKind);
				string race = string.Empty;
				if (skillConfig.LocalizeByRace)
				{
					race = Session.GetPlayer().Race.ToString();
				}
				int max = skillConfig.MaxLevel;
				sb.AppendLine(nextLevel + "/" + max + " [00FFFF]" + Localization.Get(skillKind + race) + "[-] - " + Localization.Get("HeroStat" + skillKind + race));
			}

			GuiBase.OpenSkillInfoPopup(sessionPlayer, null);
		}
	}

	internal void ReDrawSkills()
	{
		levelLabel.text = sessionPlayer.HeroLevel[sessionPlayer.HeroMonster].GetValue().ToString();
		skillLabel.text = sessionPlayer.SkillPoints[sessionPlayer.HeroMonster].GetValue().ToString();
		// The existing buttons get fresh info first. EnableSkillButtons then calls DrawSkills,
		// which replaces them with new buttons.
		foreach (SkillUpgradeButton skillUpgradeButton in skillUpgradeButtons)
		{
			skillUpgradeButton.SetSkillInfo();
		}
		EnableSkillButtons();
	}

	void EnableSkillButtons()
	{
		// The share animation is triggered on every call. DrawSkills leaves its new buttons
		// disabled, and the loop below enables them.
		AnimateShareButton();
		DrawSkills();
		foreach (SkillUpgradeButton skillUpgradeButton in skillUpgradeButtons)
		{
			skillUpgradeButton.Enable();
		}
	}

	public void Disable(SkillUpgradeButton pickedUpgradeButton)
	{
		// Used when one button is picked: every other button is disabled, and the picked one keeps
		// its state.
		foreach (SkillUpgradeButton skillUpgradeButton in skillUpgradeButtons)
		{
			if (skillUpgradeButton != pickedUpgradeButton)
			{
				skillUpgradeButton.Disable();
			}
		}
	}

	void TerminateChildren(SkillUpgradeButton pickedUpgradeButton, float hideTime)
	{
		foreach (SkillUpgradeButton skillUpgradeButton in skillUpgradeButtons)
		{
			if (skillUpgradeButton != pickedUpgradeButton)
			{
				skillUpgradeButton.TerminateDown(hideTime);
			}
		}
		// The picked button is dropped from the list without TerminateDown being called on it.
		skillUpgradeButtons.Clear();
	}

	public void TerminatePopup()
	{
		if (GameGUI.levelUpParticles != null)
		{
			// The level-up particles are a static object shown by the intro, destroyed here if
			// still present.
			Destroy(GameGUI.levelUpParticles);
		}
		TerminateWithSkillAnimation(null, 0f);
	}

	public void TerminateWithSkillAnimation(SkillUpgradeButton pickedUpgradeButton, float terminateTime)
	{
		// Fades the popup and its inner panel over 0.3 s and gives the remaining buttons the same
		// 0.3 s to hide. It then closes immediately, restores the previous music and calls
		// onTerminate last.
		TweenAlpha.Begin(gameObject, 0.3f, 0f);
		TweenAlpha.Begin(innerPanel.gameObject, 0.3f, 0f);
		TerminateChildren(pickedUpgradeButton, 0.3f);
		Close();
		Music.RestorePrevious();
		if (onTerminate != null)
		{
			onTerminate();
		}
	}
}
