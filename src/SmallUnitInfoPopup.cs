/*
 * Shows a popup describing one monster unit: its name, an icon, a level header, stats and spell
 * details, and an optional share button. Callers set the player with SetPlayer, may call SetLevel,
 * then call SetMonsterKind, which does the work. SetMonsterKind loads the configs, builds the
 * spell and stat text into popupDescr, and passes everything to SetContents. SetContents sets the
 * title, the header and the text columns, then resizes the popup to fit.
 */
using UnityEngine;

public class SmallUnitInfoPopup : IngamePopup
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

	private MonsterKind monsterKind;

	private MonsterConfig monsterConfig;

	private MonsterLevelConfig monsterCurrentLevelConfig;

	/// <summary>
	/// True while a level given through SetLevel should replace the player's own monster level;
	/// SetMonsterKind clears it once the contents are built.
	/// </summary>
	private bool levelFromSetLevel;

	/// <summary>
	/// Because the flag is cleared only after UpdatePopupContents, a level from SetLevel applies to
	/// the next SetMonsterKind call only.
	/// </summary>
	internal void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
		VersusImages.SetSingleTexture(leftCornerTexture, monsterKind, leftCornerObject, VersusImageKind.Small);
		UpdatePopupContents();
		levelFromSetLevel = false;
	}

	public void SetPlayer(SessionPlayer player)
	{
		localPlayer = player;
	}

	private void GetButtonState()
	{
		SetConfigs();
	}

	/// <summary>
	/// Reads localPlayer, so SetPlayer must run first. A monster the player has no level entry for
	/// gets level 0, and at level 0 monsterCurrentLevelConfig stays null.
	/// </summary>
	private void SetConfigs()
	{
		currentHeroLevel = localPlayer.CurrentHeroLevel;
		if (!levelFromSetLevel)
		{
			currentLevel = ((!localPlayer.MonsterLevel.ContainsKey(monsterKind)) ? 0 : localPlayer.MonsterLevel[monsterKind].GetValue());
		}
		monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind, true);
		monsterCurrentLevelConfig = null;
		if (currentLevel > 0)
		{
			monsterCurrentLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, currentLevel);
		}
	}

	private void UpdatePopupContents()
	{
		GetButtonState();
		SetPopupDescription();
		// The click handler reads currentLevel when clicked, not when it is attached, so a later
		// level change alters what gets shared. Level 1 or 0 shares an unlock, and level 2 or
		// higher shares an upgrade.
		if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
		{
			HeaderIconObject.transform.SetEnabled(true);
			UIEventListener.Get(HeaderIconObject.gameObject).onClick = delegate
			{
				if (currentLevel > 1)
				{
					Session.IntegrationService.ShareUpgrade(monsterKind, currentLevel, false);
				}
				else
				{
					Session.IntegrationService.ShareUnlock(monsterKind, false);
				}
			};
		}
		else
		{
			HeaderIconObject.transform.SetEnabled(false);
		}
		// The "UnitLevel" text is a format string filled with the localized unit name and the
		// level number.
		string newHeader = string.Format(Localization.Get("UnitLevel"), Localization.Get(monsterKind.ToString()), currentLevel);
		SetContents(newHeader, SdUtils.GetSpriteName(monsterKind, "icon90"), Localization.Get(monsterKind.ToString()), Localization.Get(monsterKind + "Descr"), new string[2] { monsterConfig.ToPopup(localPlayer), popupDescr });
	}

	/// <summary>
	/// Builds the right-hand column: current-level stat lines and a blank line, then, for each
	/// spell, a yellow NGUI colour-tagged title and its formatted lines. A spell is skipped when it
	/// has no prefab config, when the level is 0, or when its popup list is empty.
	/// </summary>
	private void SetPopupDescription()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(1024);
		if (monsterCurrentLevelConfig != null)
		{
			System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> list = monsterCurrentLevelConfig.UnitLevelConfig.ToPopupList();
			for (int i = 0; i < list.Count; i++)
			{
				// Each key is a format string and its value fills the placeholder.
				stringBuilder.AppendFormat(list[i].Key, list[i].Value);
				stringBuilder.AppendLine();
			}
			stringBuilder.AppendLine();
		}
		foreach (SpellConfig item in monsterConfig.SpellConfig)
		{
			SpellKind spellKind = item.SpellKind;
			SpellPrefabConfig spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind, true);
			if (!(spellPrefabConfig == null))
			{
				Spell component = spellPrefabConfig.GetComponent<Spell>();
				SpellLevelConfig spellLevelConfig = null;
				if (currentLevel > 0)
				{
					spellLevelConfig = item.MakeLevel(currentLevel, currentHeroLevel);
				}
				if (spellLevelConfig != null)
				{
					System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> list2 = component.ToPopup(spellLevelConfig, spellKind);
					int count = list2.Count;
					if (count != 0)
					{
						stringBuilder.Append("[ffff00]").Append(Localization.Get(spellKind.ToString())).Append("[-]\n");
						for (int j = 0; j < count; j++)
						{
							System.Collections.Generic.KeyValuePair<string, string> keyValuePair = list2[j];
							stringBuilder.Append(string.Format(keyValuePair.Key, keyValuePair.Value)).AppendLine();
						}
						stringBuilder.AppendLine();
					}
				}
			}
		}
		popupDescr = stringBuilder.ToString();
	}

	internal void SetContents(string newHeader, string headerIconName, string newDialogTitle, string textDescription, string[] descriptions)
	{
		SetTitle(newDialogTitle);
		SetHeader(newHeader, headerIconName);
		SetText(textDescription, descriptions);
	}

	private void SetHeader(string newHeader, string newHeaderIconName)
	{
		header.text = newHeader;
		// With an icon the three columns start at y 47, and without one at y 109. SetText later
		// moves them again when it has any column text.
		if (newHeaderIconName != string.Empty)
		{
			Icon.spriteName = newHeaderIconName;
			NGUITools.SetActive(HeaderIconObject, true);
			description1.transform.localPosition = new Vector2(description1.transform.localPosition.x, 47f);
			description2.transform.localPosition = new Vector2(description2.transform.localPosition.x, 47f);
			description3.transform.localPosition = new Vector2(description3.transform.localPosition.x, 47f);
		}
		else
		{
			NGUITools.SetActive(HeaderIconObject, false);
			description1.transform.localPosition = new Vector2(description1.transform.localPosition.x, 109f);
			description2.transform.localPosition = new Vector2(description2.transform.localPosition.x, 109f);
			description3.transform.localPosition = new Vector2(description3.transform.localPosition.x, 109f);
		}
	}

	private void SetTitle(string newTitle)
	{
		dialogTitle.text = newTitle;
		// The backing is at least 220 wide. A title 100 wide gives 195, which is raised to 220,
		// while one 200 wide gives 295.
		float num = Mathf.Max(220, dialogTitle.width + 30 + 65);
		dialogTitleBack.width = (int)num;
		dialogTitleBack.height = 67;
	}

	/// <summary>
	/// Empty entries are dropped, and the rest share 630 units of width. With two entries each
	/// column is 315 wide, at x -315 and 0. Labels past the entry count are moved but not given
	/// text, so they keep whatever text they already had.
	/// </summary>
	private void SetText(string newText, string[] descriptions)
	{
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		if (descriptions != null)
		{
			foreach (string text in descriptions)
			{
				if (text != string.Empty)
				{
					list.Add(text);
				}
			}
		}
		description.text = newText;
		description.width = 630;
		description.transform.localPosition = new Vector2(-315f, 47f);
		if (list.Count > 0)
		{
			description1.width = 630 / list.Count;
			description2.width = 630 / list.Count;
			description3.width = 630 / list.Count;
			float num = description.transform.localPosition.y;
			if (newText != string.Empty)
			{
				// Columns sit 10 units under the main description when it has text, otherwise
				// level with it.
				num -= (float)(description.height + 10);
			}
			description1.transform.localPosition = new Vector2(-315 + description1.width * 0, num);
			description2.transform.localPosition = new Vector2(-315 + description1.width, num);
			description3.transform.localPosition = new Vector2(-315 + description1.width * 2, num);
			if (list.Count >= 1)
			{
				description1.text = list[0].Trim();
			}
			if (list.Count >= 2)
			{
				description2.text = list[1].Trim();
			}
			if (list.Count >= 3)
			{
				description3.text = list[2].Trim();
			}
		}
		ResizePopup();
	}

	/// <summary>
	/// Height is 110 plus the description block plus the tallest column plus 30. It is capped at
	/// the smaller of screen height minus 120 and 580, then raised to at least 220, so the 220
	/// floor wins on short screens. Example: blocks of 110 and 210 give 460. y is then 135 minus
	/// 200, so -65, and the clip region is 400 high.
	/// </summary>
	private void ResizePopup()
	{
		float num = 0f;
		if (description.text != string.Empty)
		{
			num = description.height + 10;
		}
		float num2 = 0f;
		num2 = Mathf.Max(num2, description1.height + 10);
		num2 = Mathf.Max(num2, description2.height + 10);
		num2 = Mathf.Max(num2, description3.height + 10);
		float num3 = 110f + num + num2 + 30f;
		num3 = Mathf.Min(Mathf.Min((float)GuiBase.screenHeight - 120f, 580f), num3);
		num3 = Mathf.Max(220f, num3);
		float y = 135f - (num3 - 60f) / 2f;
		descriptionBack.width = 729;
		descriptionBack.height = (int)num3;
		descriptionBack.transform.localPosition = new Vector2(0f, 0f);
		panelContents.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, y, 630f, num3 - 60f);
		panelContents.localPosition = new Vector2(-10f, 0f - y);
	}

	/// <summary>
	/// Values of 0 or less are ignored, so the player's stored level stays in use.
	/// </summary>
	public void SetLevel(int newLevel)
	{
		if (newLevel > 0)
		{
			currentLevel = newLevel;
			levelFromSetLevel = true;
		}
	}
}
