/*
 * Fills and sizes a small NGUI text popup. SetContents writes the title, then the header with its
 * optional icon, then the main text and up to three side-by-side columns. It finishes by resizing
 * the background and the clipped content panel to fit the label heights. SetPlayer only stores a
 * player reference, and RunSuccessParticles plays an upgrade sound with two one-shot particle
 * bursts over a button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefaultSmallPopup : IngamePopup
{
	public AudioClip upgradeSound;

	public UILabel dialogTitle;
	public UILabel header;
	public UILabel description;
	public UILabel description1;
	public UILabel description2;
	public UILabel description3;
	public GameObject buttonUpgrade;
	public GameObject buttonUpgradeRuby;
	public UISprite descriptionBack;
	public UISprite Icon;

	public ParticleSystem SuccessParticles;
	public ParticleSystem SuccessParticles2;

	public GameObject HeaderIconObject;
	public Transform panelContents;

	protected UnlockButtonState unlockButtonState;

	protected int maxLevel;

	protected int currentLevel;
	protected int currentHeroLevel;
	protected int nextLevel;
	protected int upgradeCost;
	protected string popupDescr;
	protected SessionPlayer localPlayer;

	public void SetPlayer(SessionPlayer player)
	{
		localPlayer = player;
	}

	protected void RunSuccessParticles(GameObject button)
	{
		SdUtils.PlaySound(upgradeSound);
		SuccessParticles.gameObject.SetActive(true);
		SuccessParticles.Play();
		// Looping is switched off after Play, so each particle system runs a single cycle and then
		// stops.
		SuccessParticles.loop = false;
		SuccessParticles2.gameObject.SetActive(true);
		SuccessParticles2.Play();
		SuccessParticles2.loop = false;
		UIUtils.AnimateGhost(button);
	}

	internal void SetContents(string newHeader, string headerIconName,
		string newDialogTitle, string textDescription, string[] descriptions)
	{
		// Order matters here. SetHeader puts the three column labels at y 47 or 109, but SetText
		// overwrites their positions whenever at least one column text is non-empty. The header's
		// placement therefore only remains when there are no columns.
		SetTitle(newDialogTitle);
		SetHeader(newHeader, headerIconName);
		SetText(textDescription, descriptions);
	}

	void SetHeader(string newHeader, string newHeaderIconName)
	{
		header.text = newHeader;
		// A non-empty icon name shows the icon row and lifts the column labels to y 47. An empty
		// name hides the icon and places the labels at y 109.
		if (newHeaderIconName != string.Empty)
		{
			Icon.spriteName = newHeaderIconName;
			NGUITools.SetActive(HeaderIconObject, true);
			description1.transform.localPosition =  new Vector2(description1.transform.localPosition.x, 47);
			description2.transform.localPosition =  new Vector2(description2.transform.localPosition.x, 47);
			description3.transform.localPosition =  new Vector2(description3.transform.localPosition.x, 47);
		}
		else
		{
			NGUITools.SetActive(HeaderIconObject, false);
			description1.transform.localPosition =  new Vector2(description1.transform.localPosition.x, 109);
			description2.transform.localPosition =  new Vector2(description2.transform.localPosition.x, 109);
			description3.transform.localPosition =  new Vector2(description3.transform.localPosition.x, 109);
		}
	}

	void SetTitle(string newTitle)
	{
		dialogTitle.text = newTitle;
	}

	void SetText(string newText, string[] descriptions)
	{
		// Empty entries are dropped, so the remaining ones pack to the left: for { "", "A", "B" },
		// A goes to description1 and B to description2.
		List<string> nonEmptyDescriptions = new List<string>();
		if (descriptions != null)
		{
			foreach (string description in descriptions)
			{
				if (description != string.Empty)
				{
					nonEmptyDescriptions.Add(description);
				}
			}
		}

		description.text = newText;
		description.width = 630;
		description.transform.localPosition = new Vector2(-315, 47);

		if (nonEmptyDescriptions.Count > 0)
		{
			// The 630-unit content width is split evenly among the filled columns with integer
			// division. With 2 columns each label is 315 wide, and they sit at x -315 and 0, with
			// description3 at 315. All three widths are set even when fewer columns are filled.
			description1.width = 630 / nonEmptyDescriptions.Count;
			description2.width = 630 / nonEmptyDescriptions.Count;
			description3.width = 630 / nonEmptyDescriptions.Count;
			float y = description.transform.localPosition.y;
			// With main text, the columns start one label height plus a 10-unit gap below it. For
			// example, a 40-high description at y 47 puts the columns at y -3.
			if (newText != string.Empty)
			{
				y -= description.height + 10;
			}

			description1.transform.localPosition =  new Vector2(-315 + description1.width * 0, y);
			description2.transform.localPosition =  new Vector2(-315 + description1.width * 1, y);
			description3.transform.localPosition =  new Vector2(-315 + description1.width * 2, y);

			if (nonEmptyDescriptions.Count >= 1)
			{
				description1.text = nonEmptyDescriptions[0].Trim();
			}
			if (nonEmptyDescriptions.Count >= 2)
			{
				description2.text = nonEmptyDescriptions[1].Trim();
			}
			if (nonEmptyDescriptions.Count >= 3)
			{
				description3.text = nonEmptyDescriptions[2].Trim();
			}
		}
		ResizePopup();
	}

	void ResizePopup()
	{
		float descriptionHeight = 0f;
		if (description.text != string.Empty)
		{
			descriptionHeight = description.height + 10;
		}

		float bottomsHeight = 0;
		// All three column labels count toward the tallest height, whether or not they were filled
		// this time.
		bottomsHeight = Mathf.Max(bottomsHeight, description1.height + 10);
		bottomsHeight = Mathf.Max(bottomsHeight, description2.height + 10);
		bottomsHeight = Mathf.Max(bottomsHeight, description3.height + 10);

		// 110 and 30 are fixed margins around the content. The sum is capped at 580 and at screen
		// height minus 120, then raised to at least 220, so the floor wins on very short screens.
		// Example: a description of 40 and a tallest column of 100 give 110+50+110+30 = 300, which
		// stays 300 on a 768-high screen.
		float calculatedHeight = 110 + descriptionHeight + bottomsHeight + 30;
		calculatedHeight = Mathf.Min(GuiBase.screenHeight - 120, 580, calculatedHeight);
		calculatedHeight = Mathf.Max(220, calculatedHeight);

		float localPlayertHeight = 270;
		float contentWidth = 729;

		// The clip centre is half of 270 minus half the clip height; for 300 that is 135 - 120 =
		// 15. The clip's top edge therefore stays at y 135 in panel space for any height. Moving
		// the panel by the negated value keeps the window centred on the background.
		float beginPanelProportion = (float) localPlayertHeight / 2f - ((float) calculatedHeight - 60f) / 2;

		descriptionBack.width = (int) contentWidth;
		descriptionBack.height = (int) calculatedHeight;
		descriptionBack.transform.localPosition = new Vector2(0, 0);
		panelContents.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, beginPanelProportion, 630, (float)calculatedHeight - 60);
		panelContents.localPosition = new Vector2(-10, -beginPanelProportion);
	}

}
