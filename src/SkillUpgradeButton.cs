/*
 * One choice in the skill-pick panel: it shows a skill's icon, name, description, level and the
 * gain from the next upgrade, and upgrades the skill when activated. SetSessionPlayer and SetPanel
 * must come before SetSkillKind, which draws at once. SetSkillInfo picks a maxed, upgradable or
 * no-points look, turning the collider off in the non-upgradable cases. Activate spends the point,
 * saves, shows the new level, then either asks SkillPickPanel to redraw the options or, with no
 * points left, plays the exit animation and calls the panel's Disable with this button. Disable
 * and Enable dim and restore buttons.
 */
using System;
using UnityEngine;

public class SkillUpgradeButton : MonoBehaviour
{
	public void SetSkillKind(SkillKind kind)
	{
		this.skillKind = kind;
		this.SetSkillInfo();
	}

	internal void SetSkillInfo()
	{
		string str = string.Empty;
		// Race-localized skills use the starting player's race as a key suffix for the icon, name
		// and description.
		if (SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, this.skillKind).LocalizeByRace)
		{
			str = this.sessionPlayer.CurrentCampaignConfig.InitialHumanPlayer.Race.ToString();
		}
		this.Texture.mainTexture = PrefabLibrary.GetFace(this.skillKind + str);
		this.Name.text = Localization.Get(this.skillKind + str);
		this.currentLevel = (int)this.sessionPlayer.CurrentHeroSkillLevel[this.skillKind];
		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, this.skillKind);
		// A missing config logs an error and returns before the description, design and collider
		// are set.
		if (skillConfig == null)
		{
			Debug.LogError("No such skill " + this.skillKind + " for campaign: " + this.sessionPlayer.CurrentCampaign);
			return;
		}
		this.maxLevel = skillConfig.MaxLevel;
		this.Descr.text = Localization.Get("HeroStat" + this.skillKind + str);
		// Below max with points left, the upgrade is offered. Below max with no points, it is
		// shown in red and made unclickable. At max, it is shown in yellow and made unclickable.
		if (this.currentLevel < this.maxLevel)
		{
			if (this.sessionPlayer.CurrentSkillPoints > 0)
			{
				this.SetDefaultDesign();
			}
			else
			{
				this.SetNoPointsDesign();
			}
		}
		else
		{
			this.SetMaxDesign();
		}
	}

	private void SetMaxDesign()
	{
		this.Changes.text = "[FFFF00]" + this.sessionPlayer.GetSkillValueFromHeroVisual(this.skillKind) + "[-]";
		this.Lvl.text = string.Concat(new object[]
		{
			"[star] [FFFF00]",
			this.currentLevel,
			"/",
			this.maxLevel,
			"[-] [star]"
		});
		// Turning off the collider stops input to a maxed skill, and the name turns yellow to
		// match.
		base.transform.GetComponent<Collider>().enabled = false;
		this.Name.color = new Color(1f, 1f, 0f);
	}

	private void SetDefaultDesign()
	{
		int skillVisualUpgradePercent = this.sessionPlayer.GetSkillVisualUpgradePercent(this.skillKind);
		// Positive gains get an explicit plus, such as "+5%". Zero or negative values print with
		// their own sign, such as "0%" or "-3%".
		if (skillVisualUpgradePercent > 0)
		{
			this.Changes.text = "+" + skillVisualUpgradePercent + "%";
		}
		else
		{
			this.Changes.text = string.Empty + skillVisualUpgradePercent + "%";
		}
		this.Lvl.text = this.currentLevel + "/" + this.maxLevel;
		base.transform.GetComponent<Collider>().enabled = true;
	}

	private void SetNoPointsDesign()
	{
		int skillVisualUpgradePercent = this.sessionPlayer.GetSkillVisualUpgradePercent(this.skillKind);
		if (skillVisualUpgradePercent > 0)
		{
			this.Changes.text = "[FF0000]+" + skillVisualUpgradePercent + "%[-]";
		}
		else
		{
			this.Changes.text = "[FF0000]" + skillVisualUpgradePercent + "%[-]";
		}
		this.Lvl.text = this.currentLevel + "/" + this.maxLevel;
		this.Lvl.color = new Color(1f, 0f, 0f);
		base.transform.GetComponent<Collider>().enabled = false;
	}

	public void Activate(GameObject go)
	{
		// The upgrade is saved right away. The level is then re-read from the player so that the
		// label shows the value after the upgrade.
		this.sessionPlayer.UpgradeSkill(this.skillKind);
		Session.SoftSave();
		this.currentLevel = (int)this.sessionPlayer.CurrentHeroSkillLevel[this.skillKind];
		SkillConfig skillConfig = SkillsSetup.GetSkillConfig(this.sessionPlayer.CurrentCampaign, this.skillKind);
		if (skillConfig == null)
		{
			Debug.LogError("No such skill " + this.skillKind + " for campaign: " + this.sessionPlayer.CurrentCampaign);
			return;
		}
		this.maxLevel = skillConfig.MaxLevel;
		this.Changes.text = "[FFFF00]" + this.sessionPlayer.GetSkillValueFromHeroVisual(this.skillKind) + "[-]";
		this.Lvl.text = string.Concat(new object[]
		{
			"[FFFF00]",
			this.currentLevel,
			"[-]/",
			this.maxLevel
		});
		// The collider goes off after the upgrade, so this button takes no further clicks until
		// Enable turns it back on.
		base.transform.GetComponent<Collider>().enabled = false;
		// With points left, the panel redraws the options. With none, this button flies off and
		// the panel is told to disable, receiving this button.
		if (this.sessionPlayer.CurrentSkillPoints > 0)
		{
			this.skillPickPanel.ReDrawSkills();
		}
		else
		{
			this.TerminateUp();
			this.skillPickPanel.Disable(this);
		}
	}

	public void SetPositionIndex(int i)
	{
		// Three per row: indices 0, 1 and 2 sit at x = -300, 0 and 300, and index 3 wraps back to
		// -300. z is always -10.
		base.transform.localPosition = new Vector3((float)(300 * (i % 3) - 300), 0f, -10f);
	}

	public void SetSessionPlayer(SessionPlayer player)
	{
		this.sessionPlayer = player;
	}

	public void SetPanel(SkillPickPanel panel)
	{
		this.skillPickPanel = panel;
	}

	public void TerminateUp()
	{
		// All tweens and the deferred Destroy share 0.7 s, so the object is removed as the
		// animation ends, and the panel is given the same duration.
		TweenScale.Begin(this.Lvl.gameObject, 0.7f, new Vector3(40f, 40f, 0f));
		TweenPosition.Begin(base.gameObject, 0.7f, new Vector3(base.transform.localPosition.x, base.transform.localPosition.y + 100f, base.transform.localPosition.z - 100f));
		TweenAlpha.Begin(base.gameObject, 0.7f, 0f);
		UnityEngine.Object.Destroy(base.gameObject, 0.7f);
		this.skillPickPanel.TerminateWithSkillAnimation(this, 0.7f);
	}

	public void TerminateDown(float terminateTime)
	{
		// Fades out and destroys the object after terminateTime seconds.
		TweenAlpha.Begin(base.gameObject, terminateTime, 0f);
		UnityEngine.Object.Destroy(base.gameObject, terminateTime);
	}

	public void Disable()
	{
		// A zero duration with target 0.7 dims the button to 70 percent alpha at once, and the
		// collider is turned off.
		TweenAlpha.Begin(base.gameObject, 0f, 0.7f);
		base.transform.GetComponent<Collider>().enabled = false;
	}

	public void Enable()
	{
		// Only a skill below max while points remain is restored to full alpha and made clickable
		// again. Others stay dimmed.
		if (this.currentLevel < this.maxLevel && this.sessionPlayer.CurrentSkillPoints > 0)
		{
			TweenAlpha.Begin(base.gameObject, 0.3f, 1f);
			base.transform.GetComponent<Collider>().enabled = true;
		}
	}

	private SkillKind skillKind;

	public UILabel Changes;

	public UILabel Descr;

	public UILabel Lvl;

	public UILabel Name;

	public UITexture Texture;

	private SessionPlayer sessionPlayer;

	private SkillPickPanel skillPickPanel;

	private int currentLevel;

	private int maxLevel;
}
