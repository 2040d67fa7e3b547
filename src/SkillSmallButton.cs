/*
 * A read-only tile showing one skill's icon, name, description, level out of maximum and current
 * value, with any extra value from artifacts shown in red. SetSessionPlayer must come before
 * SetSkillKind, since SetSkillKind draws from the player's data at once. SetSkillInfo can be
 * called again later to refresh. The button's NGUI state serves as a visual marker: Press for
 * level zero, Normal for partly upgraded, Hover for maxed and Disabled for SkillKind.None.
 */
using UnityEngine;

public class SkillSmallButton : MonoBehaviour
{
	public void SetSkillKind(SkillKind kind)
	{
		this.skillKind = kind;
		this.SetSkillInfo();
	}

	internal void SetSkillInfo()
	{
		// SkillKind.None draws a locked tile and hides the level box without reading the player.
		if (this.skillKind == SkillKind.None)
		{
			this.Texture.mainTexture = PrefabLibrary.GetFace("LockedSkill");
			UIUtils.SetState(base.transform, UIUtils.NguiButtonState.Disabled);
			this.Descr.text = "Locked";
			this.Name.text = string.Empty;
			this.Lvl.text = string.Empty;
			NGUITools.SetActive(this.Lvl.transform.parent.gameObject, false);
			this.Changes.text = string.Empty;
		}
		else
		{
			string str = string.Empty;
			// Race-localized skills append the starting player's race to the lookup key, so the
			// name, icon and description keys all gain that suffix.
			if (SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, this.skillKind).LocalizeByRace)
			{
				str = this.sessionPlayer.CurrentCampaignConfig.InitialHumanPlayer.Race.ToString();
			}
			this.Name.text = Localization.Get(this.skillKind.ToString() + str);
			this.Texture.mainTexture = PrefabLibrary.GetFace(this.skillKind.ToString() + str);
			SkillConfig skillConfig = SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, this.skillKind);
			// A missing config logs an error and returns after the name and icon are set, leaving
			// the level, description and value text as they were.
			if (skillConfig == null)
			{
				Debug.LogError("No such skill " + this.skillKind + " for campaign: " + this.sessionPlayer.CurrentCampaign);
				return;
			}
			this.maxLevel = skillConfig.MaxLevel;
			this.Descr.text = Localization.Get("HeroStat" + this.skillKind + str);
			this.currentLevel = (int)this.sessionPlayer.CurrentHeroSkillLevel[this.skillKind];
			this.Lvl.text = this.currentLevel + "/" + this.maxLevel;
			// Level 0 of 5 gives Press, 3 of 5 gives Normal and 5 of 5 gives Hover. All three show
			// the same value text.
			if (this.currentLevel < this.maxLevel)
			{
				if (this.currentLevel > 0)
				{
					this.SetDefaultDesign();
				}
				else
				{
					this.SetNotUpgradedDesign();
				}
			}
			else
			{
				this.SetMaxDesign();
			}
		}
	}

	private void SetMaxDesign()
	{
		this.Changes.text = this.GetSkillValueText();
		UIUtils.SetState(base.transform, UIUtils.NguiButtonState.Hover);
	}

	private void SetDefaultDesign()
	{
		this.Changes.text = this.GetSkillValueText();
		UIUtils.SetState(base.transform, UIUtils.NguiButtonState.Normal);
	}

	private void SetNotUpgradedDesign()
	{
		this.Changes.text = this.GetSkillValueText();
		UIUtils.SetState(base.transform, UIUtils.NguiButtonState.Press);
	}

	private string GetSkillValueText()
	{
		float skillModifierFromArtifacts = this.sessionPlayer.GetSkillModifierFromArtifacts(this.skillKind);
		string text = this.sessionPlayer.GetSkillValueFromHeroVisual(this.skillKind);
		string str;
		// Artifact bonuses below 0.0001 count as none. Luck and Wisdom bonuses are fractions shown
		// as whole percents, so 0.15 shows a red "+15%", and a hero value of "+0%" is dropped to
		// leave only the bonus. Other skills show up to two decimals, for example 2.5.
		if (skillModifierFromArtifacts > 0.0001f)
		{
			if (this.skillKind == SkillKind.Luck || this.skillKind == SkillKind.Wisdom)
			{
				str = string.Format("{0:0}%", skillModifierFromArtifacts * 100f);
				if (text == "+0%")
				{
					text = string.Empty;
				}
			}
			else
			{
				str = string.Format("{0:0.##}", skillModifierFromArtifacts);
			}
		}
		else
		{
			str = string.Empty;
		}
		if (skillModifierFromArtifacts > 0.0001f)
		{
			return string.Format("{0} [ff7777]+{1}[-]", text, str);
		}
		return string.Format("{0}", text);
	}

	public void SetPositionIndex(int positionIndex)
	{
		// A fixed grid of five per row. Index 7 lands in column 2, row 1, at x = 2*193-385 = 1 and
		// y = -320+135 = -185.
		this.SetPositionRaw(positionIndex, 193, 320, 5, 385, 135);
	}

	internal void SetPositionRaw(int positionIndex, int buttonWidth, int buttonHeight, int buttonCountPerRow, int panelWidthDiv2 = 0, int panelHeightDiv2 = 0)
	{
		// The column comes from the remainder and the row from integer division. The half-panel
		// offsets shift the grid so that index 0 sits at (-panelWidthDiv2, panelHeightDiv2).
		base.transform.localPosition = new Vector3((float)(positionIndex % buttonCountPerRow * buttonWidth - panelWidthDiv2), (float)(-(float)(positionIndex / buttonCountPerRow) * buttonHeight + panelHeightDiv2), 0f);
	}

	public void SetSessionPlayer(SessionPlayer player)
	{
		this.sessionPlayer = player;
	}

	private SkillKind skillKind;

	public UILabel Changes;

	public UILabel Descr;

	public UILabel Lvl;

	public UILabel Name;

	public UITexture Texture;

	private SessionPlayer sessionPlayer;

	private int currentLevel;

	private int maxLevel;
}
