/*
 * Builds an information popup for one building kind from the session player's progress and the
 * building setup data. SetPlayer, and optionally SetLevel, are called first. SetBuildingKind then
 * loads the configs, composes the stats and spell text, wires the header icon for sharing and
 * fills the layout. The layout shows a localized title, a level header, a medium description and
 * two columns: the building's own popup text, and the per-level stats and spells. The sizing rules
 * match the other small popups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SmallBuildingInfoPopup : IngamePopup
{
	public UILabel dialogTitle;
	public UISprite dialogTitleBack;
	public UILabel header;
	public UILabel description;
	public UILabel description1;
	public UILabel description2;
	public UILabel description3;
	public UISprite descriptionBack;
	public UISprite Icon;

	public GameObject HeaderIconObject;
	public Transform panelContents;
	public ArtifactPopup ingamePopupPrefab;

	protected int currentLevel;
	protected int currentHeroLevel;
	protected string popupDescr;

	public GameObject leftCornerObject;
	public UITexture leftCornerTexture;

	protected SessionPlayer localPlayer;

	private BuildingKind buildingKind;
	private BuildingConfig buildingConfig;
	private BuildingLevelConfig buildingCurrentLevelConfig;
	/// <summary>
	/// True when SetLevel supplied the level to show; the next SetBuildingKind consumes it.
	/// </summary>
	private bool levelFromSetLevel;

	public void SetBuildingKind(BuildingKind buildingKind1)
	{
		buildingKind = buildingKind1;
		UpdatePopupContents();
		// This is cleared after the contents are built, so a level from SetLevel applies to
		// exactly one SetBuildingKind call. Later calls fall back to the unlocked level.
		levelFromSetLevel = false;
	}


	public void SetPlayer(SessionPlayer player)
	{
		localPlayer = player;
	}

	public void SetLevel(int newLevel)
	{
		// Zero or negative levels are ignored and leave the previous choice in place.
		if (newLevel > 0)
		{
			currentLevel = newLevel;
			levelFromSetLevel = true;
		}
	}

	void GetButtonState()
	{
		SetConfigs();
	}

	void SetConfigs()
	{
		// Without a level from SetLevel, the unlocked level is used. If that is 0, no level config is
		// loaded, and both the stats and spell sections are skipped.
		if (!levelFromSetLevel)
		{
			currentLevel = localPlayer.GetBuildingUnlockedLevel(buildingKind);
		}
		// buildingCurrentLevelConfig is only replaced for positive levels. At level 0 it keeps its
		// previous value, which SetPopupDescription does not read because it also checks the
		// level.
		currentHeroLevel = localPlayer.CurrentHeroLevel;

		buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
		if (currentLevel > 0)
		{
			buildingCurrentLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, currentLevel);
		}
	}

	void UpdatePopupContents()
	{
		GetButtonState();
		SetPopupDescription();
		// The header icon doubles as a share button: above level 1 it shares an upgrade, and at
		// level 1 or 0 it shares an unlock.
		if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
		{
			UIUtils.SetEnabled(HeaderIconObject.transform, true);
			UIEventListener.Get(HeaderIconObject.gameObject).onClick = a =>
			{
				if (currentLevel > 1)
				{
					Session.IntegrationService.ShareUpgrade(buildingKind, currentLevel);
				}
				else
				{
					Session.IntegrationService.ShareUnlock(buildingKind);
				}
			};
		}
		else
		{
			UIUtils.SetEnabled(HeaderIconObject.transform, false);
		}
		// The localized UnitLevel string is formatted with the building name and the level as
		// arguments 0 and 1.
		string header = string.Format(Localization.Get("UnitLevel"), Localization.Get(buildingKind.ToString()), currentLevel);
		// The two texts become side-by-side columns of 315 each. If popupDescr is empty, for
		// example at level 0, SetText drops it and the building text takes the full 630.
		SetContents(header, SdUtils.GetSpriteName(buildingKind, "icon90"), Localization.Get(buildingKind.ToString()), Localization.Get(buildingKind + "DescriptionMedium"), new[] {buildingConfig.ToPopup(localPlayer), popupDescr});
	}


	void SetPopupDescription()
	{
		var sb = new StringBuilder(1024);
		// unit config
		if (currentLevel > 0 && buildingCurrentLevelConfig != null)
		{
			// Level stats come first, followed by the unit's stats. Each pair is a format string
			// and its value, written one per line, and a blank line closes the block.
			var popupList = buildingCurrentLevelConfig.ToPopup();
			popupList.AddRange(buildingCurrentLevelConfig.UnitLevelConfig.ToPopupList());
			int n = popupList.Count;
			for (int i = 0; i < n; i++)
			{
				var pair = popupList[i];
				sb.Append(string.Format(pair.Key, pair.Value)).Append("\n");
			}
			sb.AppendLine();
		}
		foreach (var spellConfig in buildingConfig.SpellConfig)
		{
			var spellKind = spellConfig.SpellKind;
			var spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind);
			// Spell values are rendered by the Spell component on the spell's prefab, using a
			// level config made for the building's current level.
			var spell = spellPrefabConfig.GetComponent<Spell>();
			SpellLevelConfig newSpellLevelConfig = null;
			if (currentLevel > 0)
			{
				newSpellLevelConfig = spellConfig.MakeLevel(currentLevel);
			}

			if (newSpellLevelConfig != null)
			{
				var popupList = spell.ToPopup(newSpellLevelConfig, spellKind);
				int n = popupList.Count;
				// A spell that yields no lines gets no heading either.
				if (n == 0)
				{
					continue;
				}
				// Each spell block is a yellow name line, its stat lines and a closing blank line.
				sb.Append("[ffff00]").Append(Localization.Get(spellKind.ToString())).Append("[-]\n");
				for (int i = 0; i < n; i++)
				{
					var pair = popupList[i];
					sb.Append(string.Format(pair.Key, pair.Value)).Append("\n");
				}
				sb.Append("\n");
			}
		}

		popupDescr = sb.ToString();
	}

	internal void SetContents(string newHeader, string headerIconName,
		string newDialogTitle, string textDescription, string[] descriptions)
	{
		SetTitle(newDialogTitle);
		// The order works as in DefaultSmallPopup: the header's column y positions only survive
		// when SetText finds no non-empty column.
		SetHeader(newHeader, headerIconName);
		SetText(textDescription, descriptions);
	}

	void SetHeader(string newHeader, string newHeaderIconName)
	{
		header.text = newHeader;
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
		// The title background grows with the label: its width is the label width plus 95, with a
		// minimum of 220. A 150-wide title gives 245. The height is fixed at 67.
		float value = System.Math.Max(220, (dialogTitle.width + 30) + 65);
		dialogTitleBack.width = (int) value;
		dialogTitleBack.height = 67;
	}

	void SetText(string newText, string[] descriptions)
	{
		List<string> nonEmptyDescriptions = new List<string>();
		if (descriptions != null)
		{
			foreach (string description in descriptions)
			{
				// Empty strings are dropped, so the filled entries pack to the left.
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
			// Integer split of 630: one column is 630 wide at x -315; two columns are 315 wide at
			// x -315 and 0.
			description1.width = 630 / nonEmptyDescriptions.Count;
			description2.width = 630 / nonEmptyDescriptions.Count;
			description3.width = 630 / nonEmptyDescriptions.Count;
			float y = description.transform.localPosition.y;
			// Columns sit 10 units below the main text when there is one; otherwise they start
			// level with it at y 47.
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
		// Every column label counts, including ones not filled by this call.
		bottomsHeight = Mathf.Max(bottomsHeight, description1.height + 10);
		bottomsHeight = Mathf.Max(bottomsHeight, description2.height + 10);
		bottomsHeight = Mathf.Max(bottomsHeight, description3.height + 10);

		// The content height plus fixed margins of 110 and 30 is capped at 580 and at screen
		// height minus 120, and the 220 floor is applied last.
		float calculatedHeight = 110 + descriptionHeight + bottomsHeight + 30;
		calculatedHeight = Mathf.Min(GuiBase.screenHeight - 120, 580, calculatedHeight);
		calculatedHeight = Mathf.Max(220, calculatedHeight);

		// 135 is half of 270. For a calculated height of 400, the clip is 340 high and centred at
		// 135 - 170 = -35, so its top edge stays at y 135 in panel space. Moving the panel to +35
		// centres the window on the background.
		float beginPanelProportion = (float) 135 - ((float) calculatedHeight - 60f) / 2;

		descriptionBack.width = (int) 729;
		descriptionBack.height = (int) calculatedHeight;
		descriptionBack.transform.localPosition = new Vector2(0, 0);
		panelContents.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, beginPanelProportion, 630, (float)calculatedHeight - 60);
		panelContents.localPosition = new Vector2(-10, -beginPanelProportion);
	}
}
