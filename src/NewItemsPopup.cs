/*
 * Shows a popup with one icon button per unit, spell, building or artifact from the keyed lists,
 * chosen by the event type. SetType stores the type, sets the close label and header, and may
 * share at once or show a share button. After the base start animation, AfterStartAnimation adds
 * buttons from the matching lists, and SortButtons resizes the panel and tweens the buttons into
 * centred lines of up to seven. ShareAction reads the lists when SetType runs, so automatic
 * sharing only sends entries already added by then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewItemsPopup : IngamePopup {

	/// <summary>
	/// Prefab cloned under ButtonPanel for each entry; its GetComponent&lt;NewItemKind&gt; result
	/// is used directly.
	/// </summary>
	public NewItemKind newItemPrefab;

	public UILabel CloseButtonLabel;
	public GameObject ButtonPanel;
	public UILabel HeaderName1;
	public GameObject shareButton;

	/// <summary>
	/// Stored by SetType; it decides which lists AfterStartAnimation shows and which entries
	/// ShareAction sends.
	/// </summary>
	internal PopupEventType popupEventType;
	/// <summary>
	/// Every button made by the AddButton overloads, in creation order; SortButtons places each one
	/// by its index here.
	/// </summary>
	internal List<NewItemKind> allButtons = new List<NewItemKind>();
	internal List<Artifact> artifactList = new List<Artifact>();
	/// <summary>
	/// Kind-to-level maps; the int is shown as the button level and sent with upgrade shares. A
	/// list set to null is skipped by the Start methods and ShareAction.
	/// </summary>
	internal Dictionary<BuildingKind, int> buildingList = new Dictionary<BuildingKind, int>();
	internal Dictionary<MonsterKind, int> unitList = new Dictionary<MonsterKind, int>();
	internal Dictionary<SpellKind, int> spellList = new Dictionary<SpellKind, int>();
	
	/// <summary>
	/// Adds one button per entry in dictionary enumeration order; a null or empty dictionary adds
	/// nothing.
	/// </summary>
	public void StartBuildingsAnimation() {
		if (buildingList != null) {
			foreach (KeyValuePair<BuildingKind, int> entry in buildingList) {
				AddButton(entry.Key, entry.Value);
			}
		}
	}

	public void StartUnitsAnimation() {
		if (unitList != null) {
			foreach (KeyValuePair<MonsterKind, int> entry in unitList) {
				AddButton(entry.Key, entry.Value);
			}
		}
	}
	
	public void StartSpellsAnimation() {
		if (spellList != null) {
			foreach (KeyValuePair<SpellKind, int> entry in spellList) {
				AddButton(entry.Key, entry.Value);
			}
		}
	}
	
	public void StartArtifactAnimation() {
		if (artifactList != null) {
			foreach (Artifact entry in artifactList) {
				AddButton(entry, (int)entry.Level);
			}
		}
	}
	
	/// <summary>
	/// The switch reads the type stored by SetType. MissingAny and MissingAll both show all four
	/// categories in the order units, spells, buildings, artifacts, which fixes their grid order.
	/// </summary>
	protected override void AfterStartAnimation() {
		switch (popupEventType) {
		case PopupEventType.NewUnitsAvailableForUnlock:
		case PopupEventType.NewUnitsUnlocked:
		case PopupEventType.UpgradedUnits:
		case PopupEventType.UnitsKilled:
		case PopupEventType.UnitsLost:
			StartUnitsAnimation();
			break;
		case PopupEventType.NewSpellsAvailableForUnlock:
		case PopupEventType.NewSpellsUnlocked:
		case PopupEventType.UpgradedSpells:
			StartSpellsAnimation();
			break;
		case PopupEventType.NewBuildingsAvailableForUnlock:
		case PopupEventType.NewBuildingsUnlocked:
		case PopupEventType.UpgradedBuildings:
		case PopupEventType.BuildingsKilled:
		case PopupEventType.BuildingsLost:
			StartBuildingsAnimation();
			break;
		case PopupEventType.NewArtifactsFound:
		case PopupEventType.BrokenArtifacts:
			StartArtifactAnimation();
			break;
		case PopupEventType.MissingAny:
			StartUnitsAnimation();
			StartSpellsAnimation();
			StartBuildingsAnimation();
			StartArtifactAnimation();
			break;
		case PopupEventType.MissingAll:
			StartUnitsAnimation();
			StartSpellsAnimation();
			StartBuildingsAnimation();
			StartArtifactAnimation();
			break;
		}
		
		// Runs even when no button was added; with zero buttons the panel tweens to its minimum
		// 511 by 330.
		SortButtons();
	}
	
	/// <summary>
	/// Each overload clones the prefab, applies the popup depth, fills level, icon and title, and
	/// wires a click that opens the detail popup for that kind for the session player.
	/// </summary>
	internal void AddButton(BuildingKind buildingKind, int level) {
		NewItemKind button = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
		ApplyDepth(button.transform);
		button.SetLevel(level);
		button.SetSprite(SdUtils.GetSpriteName(buildingKind, "icon90"));
		button.SetTitle(buildingKind.ToString());
		button.DisableTimeoutPanel();
		button.SetAction(() => {
			GuiBase.ShowSmallBuildingPopup(buildingKind, Session.sessionPlayer);
		});
		allButtons.Add(button);
	}

	internal void AddButton(MonsterKind monsterKind, int level) {
		NewItemKind button = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
		ApplyDepth(button.transform);
		button.SetLevel(level);
		button.SetSprite(SdUtils.GetSpriteName(monsterKind, "icon90"));
		button.SetTitle(monsterKind.ToString());
		button.DisableTimeoutPanel();
		button.SetAction(() => {
			GuiBase.ShowSmallUnitPopup(monsterKind, Session.sessionPlayer);
		});
		allButtons.Add(button);
	}
	
	internal void AddButton(SpellKind spellKind, int level) {
		NewItemKind button = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
		ApplyDepth(button.transform);
		button.SetLevel(level);
		button.SetSprite(SdUtils.GetSpriteName(spellKind, "icon90"));
		button.SetTitle(spellKind.ToString());
		button.DisableTimeoutPanel();
		button.SetAction(() => {
			GuiBase.ShowSmallSpellPopup(spellKind, Session.sessionPlayer);
		});
		allButtons.Add(button);
	}
	
	/// <summary>
	/// The artifact's kind name is used directly as the sprite name, the timeout panel is enabled,
	/// and the artifact is handed to the button before RecheckArtifact runs.
	/// </summary>
	internal void AddButton(Artifact artifact, int level) {
		NewItemKind button = NGUITools.AddChild(ButtonPanel, newItemPrefab.gameObject).GetComponent<NewItemKind>();
		ApplyDepth(button.transform);
		button.SetLevel(level);
		button.SetSprite(artifact.ArtifactKind.ToString());
		button.SetTitle(artifact.ArtifactKind.ToString());
		button.EnableTimeoutPanel(artifact);
		button.SetArtifact(artifact);
		button.RecheckArtifact();
		button.SetAction(() => {
			GuiBase.ShowArtifactMenuPopup(artifact);
		});
		allButtons.Add(button);
	}
	
	/// <summary>
	/// For nine buttons: countInRow is 7, rowCount is 2, width is max(511, 7*120-10+75)=905 and
	/// height is max(330, 2*140-30+220)=470.
	/// </summary>
	protected void SortButtons() {
		const int maxInRow = 7;
		const int buttonWidth = 120;
		const int buttonHeight = 140;
		int count = allButtons.Count;
		int countInRow = Math.Min(maxInRow, count);
		// Ceiling of count/7. With zero buttons, -1/7 truncates to 0, giving one row.
		int rowCount = (count - 1) / maxInRow + 1;
		int width = Math.Max(511, countInRow * buttonWidth - 10 + 75);
		int height = Math.Max(330, rowCount * buttonHeight - 30 + 220);
		var background = ButtonPanel.GetComponent<UISprite>();
		TweenWidth.Begin(background, 0.3f, width);
		TweenHeight.Begin(background, 0.3f, height);
		int i = 0;
		foreach (NewItemKind button in allButtons) {
			// Here row is the slot within a line (i % 7) and column is the line index (i / 7).
			int row = i % maxInRow;
			int column = i / maxInRow;
			
			int countInCurrentRow = countInRow;
			// Only the last line can be short; its count is count % 7, and 0 means a full line of
			// seven.
			if ((rowCount - 1) == column) {
				countInCurrentRow = count % maxInRow;
				if (countInCurrentRow == 0)
					countInCurrentRow = maxInRow;
			}
			
			// x centres the slot within its line and shifts 5 left when the widest line is odd; y
			// centres the lines vertically and drops 24. For button 8 of nine, the last line holds
			// 2, so x=(1-0.5)*120-5=55 and y=-(1-0.5)*140-24=-94.
			SetButtonPosition(button.transform, new Vector2((row - ((countInCurrentRow - 1) / 2.0f)) * buttonWidth - 5.0f * (countInRow % 2), -((column - ((rowCount - 1) / 2.0f)) * buttonHeight) - 24.0f));
			
			i++;
		}
	}
	
	/// <summary>
	/// Adds the button's child UIPanel to the popup's panels list. Unless instant is set, the
	/// button slides from y 0 to its spot while that panel fades from 0 to 1 over 0.3 seconds;
	/// SortButtons always uses the tweened path.
	/// </summary>
	protected void SetButtonPosition(Transform button, Vector2 position, bool instant = false) {
		panels.Add(button.GetComponentInChildren<UIPanel>());
		if (instant) {
			button.localPosition = position;
		}	else {
			var buttonTween = TweenPosition.Begin(button.gameObject, 0.3f, position);
			buttonTween.from = new Vector2(position.x, 0);
			var panelTween = TweenAlpha.Begin(button.transform.GetComponentInChildren<UIPanel>().gameObject, 0.3f, 1f);
			panelTween.from = 0;
		}
	}
	
	/// <summary>
	/// Hides the base SetType. Broken and missing types get a Close label and every other type gets
	/// GetStuff; a type with no header case leaves HeaderName1 as it was.
	/// </summary>
	public new void SetType(PopupEventType newPopupEventType) {
		popupEventType = newPopupEventType;
		switch (popupEventType) {
		case PopupEventType.BrokenArtifacts:
		case PopupEventType.MissingAny:
		case PopupEventType.MissingAll:
			Utils.Localize(CloseButtonLabel, "Close");
			break;
		default:
			Utils.Localize(CloseButtonLabel, "GetStuff");
			break;
		}
		switch (popupEventType) {
		case PopupEventType.NewUnitsAvailableForUnlock:
			Utils.Localize(HeaderName1, "NewUnitsAvailableToUnlock1");
			break;
		case PopupEventType.NewSpellsAvailableForUnlock:
			Utils.Localize(HeaderName1, "NewSpellsAvailableToUnlock1");
			break;
		case PopupEventType.NewBuildingsAvailableForUnlock:
			Utils.Localize(HeaderName1, "NewBuildingsAvailableToUnlock1");
			break;

		case PopupEventType.NewUnitsUnlocked:
			Utils.Localize(HeaderName1, "NewUnitsAvailable1");
			break;
		case PopupEventType.NewSpellsUnlocked:
			Utils.Localize(HeaderName1, "NewSpellsAvailable1");
			break;
		case PopupEventType.NewBuildingsUnlocked:
			Utils.Localize(HeaderName1, "NewBuildingsAvailable1");
			break;
			
		case PopupEventType.UpgradedUnits:
			Utils.Localize(HeaderName1, "NewUnitsUpgradesAvailable1");
			break;
		case PopupEventType.UpgradedSpells:
			Utils.Localize(HeaderName1, "NewSpellsUpgradesAvailable1");
			break;
		case PopupEventType.UpgradedBuildings:
			Utils.Localize(HeaderName1, "NewBuildingsUpgradesAvailable1");
			break;
			
		case PopupEventType.NewArtifactsFound:
			Utils.Localize(HeaderName1, "NewArtifactsAvailable1");
			break;

		case PopupEventType.BrokenArtifacts:
			Utils.Localize(HeaderName1, "BrokenArtifactsAvailable1");
			break;

		case PopupEventType.MissingAny:
			Utils.Localize(HeaderName1, "RequirementsAny");
			break;
		case PopupEventType.MissingAll:
			Utils.Localize(HeaderName1, "RequirementsAll");
			break;
			
		case PopupEventType.UnitsLost:
			Utils.Localize(HeaderName1, "StatisticsUnitsTabUnits");
			break;
		case PopupEventType.UnitsKilled:
			Utils.Localize(HeaderName1, "StatisticsUnitsTabUnitsEnemy");
			break;
		case PopupEventType.BuildingsLost:
			Utils.Localize(HeaderName1, "StatisticsUnitsTabBuildings");
			break;
		case PopupEventType.BuildingsKilled:
			Utils.Localize(HeaderName1, "StatisticsUnitsTabBuildingsEnemy");
			break;
		}

		if (popupEventType == PopupEventType.UpgradedBuildings ||
		    popupEventType == PopupEventType.UpgradedUnits ||
		    popupEventType == PopupEventType.UpgradedSpells ||
		    popupEventType == PopupEventType.NewBuildingsUnlocked ||
		    popupEventType == PopupEventType.NewUnitsUnlocked ||
		    popupEventType == PopupEventType.NewSpellsUnlocked ||
		    popupEventType == PopupEventType.NewArtifactsFound) {
			if (Session.IntegrationServiceExists()) {
				// Automatic sharing happens here and sends whatever the lists hold right now.
				if (Session.IntegrationService.AutoShare()) {
					ShareAction(true);
				}
				// When manual sharing is possible, the share button replaces the close button; its
				// click shares with automatic false and then closes. Automatic and manual sharing
				// can both run for one popup.
				if (Session.IntegrationService.CanShare()) {
					NGUITools.SetActive(CloseButton.gameObject, false);
					NGUITools.SetActive(shareButton, true);
					UIUtils.SetEnabled(shareButton.transform,true);
					UIEventListener.Get(shareButton).onClick = delegate(GameObject button) { 
						ShareAction(false);
						Close();
					};
				}
			}
		}
	}

	/// <summary>
	/// Sends one share call per entry of the list that matches the type. Upgrades pass the level,
	/// unlocks pass only the kind, and new artifacts pass the artifact itself. Any other type sends
	/// nothing.
	/// </summary>
	private void ShareAction(bool automatic) {
		switch (popupEventType) {
		case PopupEventType.UpgradedBuildings:
			if (buildingList != null) {
				foreach (KeyValuePair<BuildingKind, int> entry in buildingList) {
					Session.IntegrationService.ShareUpgrade(entry.Key, entry.Value, automatic);
				}
			}
			break;
		case PopupEventType.UpgradedUnits:
			if (unitList != null) {
				foreach (KeyValuePair<MonsterKind, int> entry in unitList) {
					Session.IntegrationService.ShareUpgrade(entry.Key, entry.Value, automatic);
				}
			}
			break;
		case PopupEventType.UpgradedSpells:
			if (spellList != null) {
				foreach (KeyValuePair<SpellKind, int> entry in spellList) {
					Session.IntegrationService.ShareUpgrade(entry.Key, entry.Value, automatic);
				}
			}
			break;
		case PopupEventType.NewBuildingsUnlocked:
			if (buildingList != null) {
				foreach (KeyValuePair<BuildingKind, int> entry in buildingList) {
					Session.IntegrationService.ShareUnlock(entry.Key, automatic);
				}
			}
			break;
		case PopupEventType.NewUnitsUnlocked:
			if (unitList != null) {
				foreach (KeyValuePair<MonsterKind, int> entry in unitList) {
					Session.IntegrationService.ShareUnlock(entry.Key, automatic);
				}
			}
			break;
		case PopupEventType.NewSpellsUnlocked:
			if (spellList != null) {
				foreach (KeyValuePair<SpellKind, int> entry in spellList) {
					Session.IntegrationService.ShareUnlock(entry.Key, automatic);
				}
			}
			break;
		case PopupEventType.NewArtifactsFound:
			if (artifactList != null) {
				foreach (Artifact entry in artifactList) {
					Session.IntegrationService.ShareCollectArtifact(entry, automatic);
				}
			}
			break;
		default:
			break;
		}
	}
}
