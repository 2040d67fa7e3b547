/*
 * Builds the hero's skill overview. On Start it fetches the session player and shows the hero's
 * name. It then creates one SkillSmallButton per campaign skill that should appear in the UI,
 * wires the share button, animates the experience bar and shows the free skill points. The
 * skill-pick popup is opened with windowPanelUnlock's RefreshSkillPoints as its callback.
 * ResetButtons scrolls the list back and has each created button redraw itself from the player's
 * current data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillInfoScreen : MonoBehaviour
{
	internal void RefreshSkillPoints()
	{
		// With free points, the count is shown in green followed by the unit text from
		// Utils.GetUnits; with none, the button is hidden. Either way the skill buttons are
		// redrawn.
		if (this.currentPlayer != null && this.currentPlayer.CurrentSkillPoints > 0)
		{
			this.SkillPointsText.text = Utils.GetUnits(this.currentPlayer.CurrentSkillPoints, "FreeSkillPoints", "[00ff00]{0}[-] {1}");
		}
		else
		{
			NGUITools.SetActive(this.SkillPointsButton.gameObject, false);
		}
		this.ResetButtons();
	}

	public void OpenSkillPickWindow()
	{
		Debug.Log("Opening level up window!");
		// windowPanelUnlock must be assigned before this is called, because its RefreshSkillPoints
		// is bound when the popup opens.
		GuiBase.OpenSkillPickPopup(false, new Action(this.windowPanelUnlock.RefreshSkillPoints));
	}

	private void UpdateExp()
	{
		float currentExp = this.currentPlayer.CurrentExperience;
		float prevLevelExp = this.currentPlayer.GetExpForPrevLevel();
		float expForNextLevel = this.currentPlayer.GetExpForNextLevel();
		float heroLevel = (float)this.currentPlayer.CurrentHeroLevel;
		// Clamping the previous threshold keeps progress from going negative, and progress is
		// capped at 1. For example, 150 exp between thresholds 100 and 200 gives progress 0.5, so
		// the bar tweens from 0 to 416 of its 832 width.
		prevLevelExp = Mathf.Min(prevLevelExp, currentExp);
		float progress = Math.Min(1f, (currentExp - prevLevelExp) / (expForNextLevel - prevLevelExp));
		global::TweenWidth tweenWidth = global::TweenWidth.Begin(this.ExpSlider, 0.8f, (int)(832f * progress));
		tweenWidth.from = 0;
		tweenWidth.method = UITweener.Method.EaseOut;
		// The counter starts at the previous threshold and counts up to the current experience
		// over the same 0.8 s, with thousands separators.
		this.ExpCurrentExp.text = prevLevelExp.ToString();
		global::TweenLabelText tweenLabelText = global::TweenLabelText.Begin(this.ExpCurrentExp.gameObject, 0.8f, (int)currentExp);
		tweenLabelText.format = "{0:#,0}";
		tweenLabelText.method = UITweener.Method.EaseOut;
		this.ExpNextExp.text = "/" + string.Format("{0:#,0}", expForNextLevel) + Utils.GetUnits((int)prevLevelExp, "Xp", " [aaeeff]{1}[-]");
		this.ExpCurrentLevel.text = heroLevel.ToString();
	}

	private void Start()
	{
		this.currentPlayer = Session.GetPlayer();
		if (this.currentPlayer == null)
		{
			// Without a player nothing is built or wired.
			return;
		}
		this.CurrentCharNameText.text = Localization.Get(this.currentPlayer.HeroMonster.ToString());
		int index = 0;
		foreach (KeyValuePair<SkillKind, SkillConfig> keyValuePair in SkillsSetup.GetSkillsForCampaign(this.currentPlayer.CurrentCampaign))
		{
			if (SkillsSetup.ShowInUI(this.currentPlayer, keyValuePair.Key))
			{
				SkillKind kind = keyValuePair.Key;
				// With one button per row, each button sits 180 units below the one before, so
				// index 2 is at y = -360. The index only grows for shown skills, so hidden skills
				// leave no gaps.
				SkillSmallButton component = NGUITools.AddChild(this.buttonPanel.gameObject, this.skillSmallButtonPrefab.gameObject).GetComponent<SkillSmallButton>();
				this.skillSmallButtons.Add(component);
				component.SetSessionPlayer(this.currentPlayer);
				component.SetPositionRaw(index, 660, 180, 1, 0, 0);
				component.SetSkillKind(kind);
				index++;
			}
		}
		if (this.shareButton != null)
		{
			// Sharing is wired only when an integration service exists and supports it. Otherwise
			// the button is disabled.
			if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
			{
				UIEventListener.Get(this.shareButton.gameObject).onClick = delegate(GameObject go)
				{
					this.ShareAction(false);
				};
			}
			else
			{
				UIUtils.SetEnabled(this.shareButton.transform, false);
			}
		}
		// Runs after the buttons exist, because RefreshSkillPoints ends by redrawing them.
		this.UpdateExp();
		this.RefreshSkillPoints();
	}

	private void ShareAction(bool automatic)
	{
		// Shares the level value of the player's current hero. The automatic flag is passed
		// through and is false when the call comes from the button.
		Session.IntegrationService.ShareLevelUp(this.currentPlayer.HeroLevel[this.currentPlayer.HeroMonster].GetValue(), automatic);
	}

	internal void ResetButtons()
	{
		// Returns the scroll view to its start before each button redraws.
		this.buttonPanel.ResetPosition();
		this.ResetSkillButtons();
	}

	private void ResetSkillButtons()
	{
		foreach (SkillSmallButton skillSmallButton in this.skillSmallButtons)
		{
			skillSmallButton.SetSkillInfo();
		}
	}

	public SkillSmallButton skillSmallButtonPrefab;

	public GameObject shareButton;

	public UIScrollView buttonPanel;

	public UILabel levelLabel;

	internal WindowPanelUnlock windowPanelUnlock;

	/// <summary>
	/// Buttons created in Start, kept so that ResetSkillButtons can redraw them.
	/// </summary>
	private List<SkillSmallButton> skillSmallButtons = new List<SkillSmallButton>();

	private SessionPlayer currentPlayer;

	public UILabel SkillPointsText;

	public UIButton SkillPointsButton;

	public UISprite ExpSlider;

	public UILabel ExpCurrentExp;

	public UILabel ExpNextExp;

	public UILabel ExpCurrentLevel;

	public UILabel CurrentCharNameText;
}
