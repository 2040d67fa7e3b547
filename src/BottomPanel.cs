/*
 * Builds and runs the in-game bottom HUD. ManualStart creates the cinematic overlay, then one
 * ability button per spell and monster from the local player's race tier tables: spells go on the
 * left panel, monsters on the right, plus extra special spells on each side. It then wires the
 * header buttons and, in campaign games, creates the equipment screen. The abilityButtons list
 * holds every button in creation order, and the refresh, input, spell-lookup and activation
 * methods all loop over it. ResizeScreen scales the anchors to fit both height and width, then
 * shrinks the main camera viewport so the world is drawn above the panel. Goal text, temporary
 * goals and cinematic slides are handled with NGUI tweens and a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BottomPanel : BottomPanelVirtual
{
	public MinimapPanel MinimapPanelPrefab;
	/// <summary>
	/// Created only by AddMiniMap and null before that; ResizeScreen checks for null, but
	/// DrawMinimapSwitches does not.
	/// </summary>
	internal MinimapPanel minimapPanel;

	public UIAnchor topLeftAnchor;
	public UIAnchor topRightAnchor;
	public UIAnchor bottomAnchor;
	public UIAnchor bottomLeftAnchor;
	public UIAnchor bottomRightAnchor;
	public Transform headerPanelLeft;
	public Transform headerPanelResourcesLeft;
	public Transform headerPanelRight;
	public Transform headerPanelResourcesRight;

	public AbilityButtonUnity AbilityButtonPrefab;
	public SmallUpgradeButtonVirtual tierButton;

	public EquipmentScreenSmall equipmentScreenPrefab;
	/// <summary>
	/// Created only in campaign games; elsewhere it stays null, and ToggleEquipment and
	/// ShowEquipmentScreen then do nothing.
	/// </summary>
	internal EquipmentScreenSmall equipmentScreen;

	public ExpProgressListener ExpBar;

	public Baker Baker;

	//Transforms and buttons
	public Transform bottomButtonPanel;
	public Transform bottomButtonPanelLeft;
	public Transform bottomButtonPanelRight;

	public Transform goalPanel;
	public XmlLabel goalPanelLabelXml;
	public UILabel goalPanelLabel;

	public Transform GuiBottomBackground;
	public Transform GuiBottomSprite;

	/// <summary>
	/// Filled in the order ManualStart creates buttons: left spells, left specials, right monsters,
	/// right specials. ActivateSpellButton(int) indexes this list directly, so its index is this
	/// position, not a button's ability index.
	/// </summary>
	internal List<AbilityButtonUnity> abilityButtons = new List<AbilityButtonUnity>();
	/// <summary>
	/// Set by OnEnable and OnDisable; it drives BottomPanelHeight and whether ManualUpdate forwards
	/// input to the buttons.
	/// </summary>
	internal bool panelShown = true;
	/// <summary>
	/// Returns 0 while hidden. ResizeScreen then gets an infinite height ratio, so Mathf.Min picks
	/// the width ratio and the camera height becomes 0, letting the world fill the screen.
	/// </summary>
	private float BottomPanelHeight
	{
		get { return panelShown ? BottomPanelHeightOrig : 0f; }
	}
	private const int BottomPanelHeightOrig = 223;
	/// <summary>
	/// Caps the scale so the panel never exceeds the screen width in UI units divided by 1024.
	/// </summary>
	private const int MinimumWidth = 1024;
	internal string backupGoalText = string.Empty;

	internal float bottomPanelScale = 1f; 
	internal float topPanelScale = 1f; 

	/// <summary>
	/// Target share of the UI root height for the panel, used as the height-based scale factor in
	/// ResizeScreen.
	/// </summary>
	private const float DesiredHeightPercent = 0.33f;
	private const bool ScalePanel = true;

	/// <summary>
	/// Distance AddCinematicLines slides the button panels down while a cinematic shows.
	/// </summary>
	internal int SpellButtonCameraOverflow
	{
		get { return 26; }
	}

    public ResourcesListenerXml ResourceListenerGold;

	public UIButton repairButton;
	public UIButton equipButton;
	public UIButton buttonBuild;
    public ShortCutObject BuildShortCutPanel;

	public UIButton ConfigButton;
	public UIButton MaximizeMinimizeButton;
	public UIButton SoundOnOffButton;

	/// <summary>
	/// Starts true so the HideRepairButton call at the end of ManualStart passes its guard and
	/// really deactivates the button.
	/// </summary>
	private bool repairButtonShown = true;    
	
	/// <summary>
	/// Column and row spacing used by GetButtonPosition.
	/// </summary>
	internal const int SpellButtonWidth = 88;
    internal const int SpellButtonHeight = 91;
	internal const int SpellButtonOffsetX = 30;
	internal const int SpellButtonOffsetY = 25;
	internal const int SpellButtonCameraClipOffset = 20;

    public Cinematic cinematicPrefab;
	/// <summary>
	/// Created once in ManualStart. GetDialogPanel, AddCinematicCinematicLines and
	/// SkipCinematicsWithTimeout use it without a null check, so they need ManualStart to have run
	/// first.
	/// </summary>
	internal Cinematic cinematic;

	/// <summary>
	/// Needs The.Players.Local and The.gameLogic.gui ready, because it reads the race tier tables
	/// and writes button references into gui.
	/// </summary>
	public override void ManualStart()
	{
		// Reuses an existing cinematic instead of creating a second one.
		if (cinematic == null)
		{
			cinematic = NGUITools.AddChild(GuiBase.PanelCenter, cinematicPrefab.gameObject).GetComponent<Cinematic>();
			cinematic.transform.localPosition = new Vector3(0, 0, -30);
			NGUITools.SetActive(cinematic.gameObject, false);
		}

		transform.localPosition = new Vector3(0, 0, 30);

		ClearGoal();

		// All four tables are picked by the local player's race; left and right buttons come from
		// them.
		Dictionary<int, List<SpellKind>> localDict = TiersSetup.Spells[The.Players.Local.Race];
		Dictionary<int, List<SpellKind>> localAdditionalSpellsLeft = TiersSetup.AdditionalSpellsLeft[The.Players.Local.Race];
		Dictionary<int, List<SpellKind>> localAdditionalSpellsRight = TiersSetup.AdditionalSpellsRight[The.Players.Local.Race];
		Dictionary<int, List<MonsterKind>> localMonsterDict = TiersSetup.Monsters[The.Players.Local.Race];

		// Left
		int tierNumber = 0;
		int spellNumber = 0;

		foreach (KeyValuePair<int, List<SpellKind>> pair in localDict)
		{
			foreach (SpellKind spell in pair.Value)
			{
				AddButtonBySpellKind(tierNumber, spellNumber % 2, spell, AbilityButtonPrefab);
				spellNumber++;
			}
			tierNumber++;
		}

		// Not reset before the right-side specials, so those get indices after the left ones.
		int additionalSpellNumber = 0;

		foreach (KeyValuePair<int, List<SpellKind>> pair in localAdditionalSpellsLeft)
		{
			foreach (SpellKind spell in pair.Value)
			{
				// Here the column comes from pair.Key - 1, treating the key as a 1-based tier, and
				// the row continues from the parity of spellNumber left by the main loop.
				AbilityButtonUnity abilityButtonXml = AddButtonToLeftPanel(pair.Key - 1, spellNumber%2, AbilityButtonPrefab);
				abilityButtonXml.spellKind = spell;
				abilityButtonXml.buttonType = AbilityButtonUnity.ButtonType.Special;
				abilityButtonXml.SetAbilityIndex(additionalSpellNumber);
				spellNumber++;
				additionalSpellNumber++;
			}
		}

		// Right
		tierNumber = 0;
		spellNumber = 0;
		foreach (KeyValuePair<int, List<MonsterKind>> pair in localMonsterDict)
		{
			foreach (MonsterKind monster in pair.Value)
			{
				AddButtonByMonsterKind(tierNumber, spellNumber % 2, monster, AbilityButtonPrefab);
				spellNumber++;
			}
			tierNumber++;
		}

		foreach (KeyValuePair<int, List<SpellKind>> pair in localAdditionalSpellsRight)
		{
			foreach (SpellKind spell in pair.Value)
			{
				AbilityButtonUnity abilityButtonXml = AddButtonToRightPanel(pair.Key - 1, spellNumber%2, AbilityButtonPrefab);
				abilityButtonXml.spellKind = spell;
				abilityButtonXml.buttonType = AbilityButtonUnity.ButtonType.Special;
				abilityButtonXml.SetAbilityIndex(additionalSpellNumber);
				spellNumber++;
				additionalSpellNumber++;
			}
			tierNumber ++;
		}

		// Refreshes every button just created so it shows the current research state.
		NotifyResearchedTier();

		// Registers the bar as the experience listener, then pushes the current value to it at
		// once.
		The.Players.Local.sessionPlayer.expListener = ExpBar;
        The.Players.Local.sessionPlayer.UpdateExpirience();

        if (The.gameLogic.gui.ShowBuildingsUpgradesButtons)
        {
            // When building-upgrade buttons are shown, the resources header moves down 167 units,
            // and gold is hidden outside campaign games.
            headerPanelResourcesRight.localPosition = new Vector3(0f, -167f, 0f);

            if (Session.GameType != GameType.Campaign)
            {
                NGUITools.SetActive(ResourceListenerGold.gameObject, false);
            }
        }

		// SyncFullScreen reads gui.fullscreenButton, so this assignment must come before the
		// SyncFullScreen call below.
		The.gameLogic.gui.fullscreenButton = MaximizeMinimizeButton.transform;
		The.gameLogic.gui.buttonBuild = buttonBuild.gameObject;
		UIEventListener.Get(MaximizeMinimizeButton.gameObject).onClick = delegate(GameObject go)
        {
			Utils.ToggleFullscreen();
        };

        UIEventListener.Get(SoundOnOffButton.gameObject).onClick = delegate(GameObject go)
		{
            UIUtils.ToggleSound();
			// Updates the icon to the new mute state after toggling.
			SyncSound();
		};

		SyncSound();

		// The fullscreen button is visible only when GlobalSetup allows fullscreen.
		NGUITools.SetActive(The.gameLogic.gui.fullscreenButton.gameObject, GlobalSetup.allowFullScreen);
		SyncFullScreen();

		UIEventListener.Get(ConfigButton.gameObject).onClick = delegate(GameObject go)
		{
			The.gameLogic.gui.ToggleIngameMenu();
		};

		UIEventListener.Get(buttonBuild.gameObject).onClick = delegate(GameObject go)
		{
			The.ui.ToggleBuildingStatus();
		};

		// The equip and repair buttons both toggle the same equipment screen.
		UIEventListener.Get(equipButton.gameObject).onClick = delegate(GameObject go)
		{
			ToggleEquipment();
		};
		UIEventListener.Get(repairButton.gameObject).onClick = delegate(GameObject go)
		{
			ToggleEquipment();
		};

		if (Session.GameType == GameType.Campaign)
		{
			// Kept persistent and hidden in two ways: the object is deactivated and the screen's
			// HideEquipment is called.
			equipmentScreen = NGUITools.AddChild(GuiBase.PanelCenter, equipmentScreenPrefab.gameObject).GetComponent<EquipmentScreenSmall>();
			equipmentScreen.persistent = true;
			NGUITools.SetActive(equipmentScreen.gameObject, false);
			equipmentScreen.HideEquipment();
		}

		HideRepairButton();
        SetShortcutLabel();
		Debug.Log("Added bottomPanel");
	}

    

    /// <summary>
    /// Binds the build shortcut panel to the "BuildingMode" key and syncs its label; skipped when
    /// no panel is assigned.
    /// </summary>
    private void SetShortcutLabel()
    {
    	string key = "BuildingMode";
		if (BuildShortCutPanel != null)
		{
			BuildShortCutPanel.SetKey(key);
        	BuildShortCutPanel.Sync(true);
		}
    }


	/// <summary>
	/// Returns false when no cinematic exists.
	/// </summary>
	public override bool CinematicEnabled()
	{
		return cinematic!=null && cinematic.cinematicEnabled;
	}

	public override void CancelFastForward(bool b)
	{
		if (cinematic!=null)
			cinematic.CancelFastForward(b);
	}

	/// <summary>
	/// Takes the dialog cloud from the cinematic and applies the config to it; the cinematic must
	/// exist.
	/// </summary>
	public override SimpleDialog GetDialogPanel(DialogConfig config)
    {
        DialogCloudCinematic dialog = cinematic.GetDialogPanel();
        return dialog.Configure(config);
    }

	public override void ToggleEquipment()
	{
		if (equipmentScreen != null)
		{
			equipmentScreen.ToggleEquipment();
		}
	}

	public override void ShowEquipmentScreen(Artifact artifact)
	{
		if (equipmentScreen != null)
			equipmentScreen.ShowEquipment(artifact);
	}


	public override GameObject GetTierButtonGameObject()
	{
		return tierButton.gameObject;
	}

	public override GameObject GetFacePanel()
	{
		return ExpBar.facePanel.gameObject;
	}
	
	/// <summary>
	/// Shows the icon that matches the mute state on the button's tween target; does nothing if the
	/// button is missing.
	/// </summary>
	void SyncSound()
	{
		if (SoundOnOffButton != null)
		{
			if (!UIUtils.IsSoundMuted())
				SdUtils.SetSpriteName(SoundOnOffButton.tweenTarget, "sound-on");
			else
				SdUtils.SetSpriteName(SoundOnOffButton.tweenTarget, "sound-off");
		}
	}

	public override void Bake()
	{
		if (Baker != null)
			Baker.Bake();
	}
	

	/// <summary>
	/// Does nothing until gameLogic and its fullscreen button exist. Otherwise it sets the
	/// "BackgroundMinMax" child to "minimize" in fullscreen and "maximize" in a window.
	/// </summary>
	internal void SyncFullScreen()
	{
		if (The.gameLogic != null && The.gameLogic.gui.fullscreenButton != null)
		{
			Transform bg = The.gameLogic.gui.fullscreenButton.FindChild("BackgroundMinMax");
			if (Utils.IsFullscreen())
			{
				SdUtils.SetSpriteName(bg, "minimize");
			}
			else
			{
				SdUtils.SetSpriteName(bg, "maximize");
			}
		}
	}

	internal void NotifyResearchedTier()
	{
		UpdateSpellButtons();
	}


	public override void UpdateSpellButtons()
	{
		foreach (var abilityButtonXml in abilityButtons)
		{
			abilityButtonXml.UpdateButton();
		}
	}

	/// <summary>
	/// Called from ManualUpdate only while the panel is hidden.
	/// </summary>
	public void ProcessSpellButtonsInput()
	{
		foreach (var abilityButtonXml in abilityButtons)
		{
			abilityButtonXml.ProcessInput();
		}
	}

	/// <summary>
	/// Ability index is tier*2 + row; for example, tier 2, row 1 gives 5.
	/// </summary>
	private void AddButtonByMonsterKind(int tierNumber, int monsterInTier, MonsterKind monsterKind, AbilityButtonUnity spellButtonStaticPrefab)
	{
		AbilityButtonUnity abilityButtonXml = AddButtonToRightPanel(tierNumber, monsterInTier, spellButtonStaticPrefab);
		abilityButtonXml.monsterKind = monsterKind;
		abilityButtonXml.buttonType = AbilityButtonUnity.ButtonType.Monster;
		abilityButtonXml.SetAbilityIndex(tierNumber * 2 + monsterInTier);
	}

	private AbilityButtonUnity AddButtonToRightPanel(int tierNumber, int monsterInTier, AbilityButtonUnity spellButtonStaticPrefab)
	{
		// Parents the clone under the right panel and runs ManualStart before positioning it with
		// the right-side flag.
		AbilityButtonUnity abilityButtonXml = NGUITools.AddChild(bottomButtonPanelRight.gameObject, spellButtonStaticPrefab.gameObject).GetComponent<AbilityButtonUnity>();
		abilityButtonXml.ManualStart();
		AddAbilityButton(abilityButtonXml);
		abilityButtonXml.SetAbilityButtonPosition(tierNumber, monsterInTier, true);
		return abilityButtonXml;
	}

	private void AddButtonBySpellKind(int tierNumber, int spellNumber, SpellKind spellKind, AbilityButtonUnity spellButtonStaticPrefab)
	{
		AbilityButtonUnity abilityButtonXml = AddButtonToLeftPanel(tierNumber, spellNumber, spellButtonStaticPrefab);
		abilityButtonXml.spellKind = spellKind;
		abilityButtonXml.buttonType = AbilityButtonUnity.ButtonType.Spell;
		abilityButtonXml.SetAbilityIndex(tierNumber * 2 + spellNumber);
	}

	private AbilityButtonUnity AddButtonToLeftPanel(int tierNumber, int spellNumber, AbilityButtonUnity spellButtonStaticPrefab)
	{
		AbilityButtonUnity abilityButtonXml = NGUITools.AddChild(bottomButtonPanelLeft.gameObject, spellButtonStaticPrefab.gameObject).GetComponent<AbilityButtonUnity>();
		// Unlike the right side, the index is set before ManualStart. Callers set it again
		// afterwards; special buttons replace it with their additionalSpellNumber.
		abilityButtonXml.SetAbilityIndex(tierNumber * 2 + spellNumber);
		abilityButtonXml.ManualStart();
		AddAbilityButton(abilityButtonXml);
		abilityButtonXml.SetAbilityButtonPosition(tierNumber, spellNumber,false);
		return abilityButtonXml;
	}

	/// <summary>
	/// When the label has a TypewriterEffect, its GetText result is used instead of the label text.
	/// Returns an empty string when there is no label.
	/// </summary>
	private string GetCurrentGoalText()
	{
		if (goalPanelLabel != null)
		{
			if (goalPanelLabel.gameObject.GetComponent<TypewriterEffect>() != null)
				return goalPanelLabel.gameObject.GetComponent<TypewriterEffect>().GetText();
			else
				return goalPanelLabel.text;
		}
		else
			return string.Empty;
	}

	/// <summary>
	/// A non-empty message is shown for five seconds. The old goal is backed up only if no backup
	/// exists yet, so chained messages still restore the real goal. Example: goal G, temp A (backup
	/// G), then temp B before the timeout (backup stays G); five seconds after B, G returns. An
	/// empty message restores the backup and clears it.
	/// </summary>
	public override void SetGoalTemp(string tmpMessage, bool bounce = true)
    {
		string currentGoal = GetCurrentGoalText();
		if (tmpMessage != string.Empty)
		{
			// Re-sending the text already shown skips the bounce and only restarts the timer
			// below.
			if (tmpMessage != currentGoal)
			{
				if (backupGoalText == string.Empty)
				{
					backupGoalText = currentGoal;
				}

				The.ui.SetGoalUntranslated(tmpMessage, true);
				
				// Scale animation
				if (goalPanelLabel != null)
				{
					if (bounce)
					{
						// Bounces the label from 110% back to full size over one second.
						TweenScale ts = TweenScale.Begin(goalPanelLabel.gameObject, 1.0f, Vector3.one);
						ts.from = new Vector3(1.1f, 1.1f, 1f);
						ts.method = UITweener.Method.BounceIn;
					}
					else
					{
						goalPanelLabel.transform.localScale = Vector3.one;
					}
				}
			}

			// Unity's string form of StopCoroutine only stops coroutines started with the same
			// string form. Both calls use it, so this stop-then-start restarts the five-second
			// timer.
			StopCoroutine("RemoveGoalTemp");
			StartCoroutine("RemoveGoalTemp");
		}
		else
		{
			The.ui.SetGoalUntranslated(backupGoalText, false);
			backupGoalText = string.Empty;	
		}
	}

	/// <summary>
	/// Waits five seconds, then restores the backed-up goal through SetGoalTemp's empty-message
	/// branch.
	/// </summary>
	IEnumerator RemoveGoalTemp()
	{
		yield return new WaitForSeconds(5f);
		SetGoalTemp(string.Empty);
	}

	/// <summary>
	/// dropTmpGoal cancels any pending restore and forgets the backup, so a later timeout cannot
	/// overwrite this goal. If the text changes and instant is false, any old typewriter is removed
	/// and a new one added. The background is sized from the label: a 400x30 label gives a 650x88
	/// background, with "Top" at y 88.
	/// </summary>
	public override void SetGoal(string message, bool instant = false, bool dropTmpGoal = false)
    {
    	if (goalPanelLabel == null)
			return;
		
		// Cancelling the restore timer and clearing the backup must happen together so the
		// temp-goal state stays consistent.
		if (dropTmpGoal)
		{
			StopCoroutine("RemoveGoalTemp");
			backupGoalText = string.Empty;
		}

		if (!string.IsNullOrEmpty(message))
		{
			// The label stays disabled while its text and typewriter are swapped, then is
			// re-enabled below.
			if (!instant)
				goalPanelLabel.enabled = false;
			
			NGUITools.SetActive(goalPanel.gameObject, true);

			if (goalPanelLabel.text != message && goalPanelLabel.gameObject.GetComponent<TypewriterEffect>() != null)
				Destroy(goalPanelLabel.gameObject.GetComponent<TypewriterEffect>());

            if (!instant && goalPanelLabel.text != message)
                goalPanelLabel.gameObject.AddComponent<TypewriterEffect>();

            goalPanelLabel.text = message;
            goalPanelLabel.enabled = true;
            Transform background = goalPanel.FindChild("BackgroundGoalNgui");
            
            UISprite backgroundSprite = background.GetComponent<UISprite>();
            XmlSprite backgroundXml = background.GetComponent<XmlSprite>();
            Transform top = goalPanel.FindChild("Top");

            float time = 0.3f;
            float height = goalPanelLabel.localSize.y + 58;
            int width = (int)goalPanelLabel.localSize.x;

			if (backgroundSprite != null)
			{
				if (!instant)
				{
					// Stops any scale tween still running on the label before the resize tweens
					// start.
					if (goalPanelLabel.gameObject.GetComponent<TweenScale>() != null)
						goalPanelLabel.gameObject.GetComponent<TweenScale>().enabled = false;
					TweenWidth.Begin(backgroundSprite, time, width + 250).method = UITweener.Method.EaseInOut;
					TweenHeight.Begin(backgroundSprite, time, (int)height).method = UITweener.Method.EaseInOut;
					TweenPosition.Begin(top.gameObject, time, new Vector3(0, height, 0)).method = UITweener.Method.EaseInOut;
				}
				else
				{
					backgroundSprite.width = width + 250;
					backgroundSprite.height = (int)height;
					top.localPosition = new Vector3(0, height, 0);
				}
			}
			else if (backgroundXml != null)
			{
                backgroundXml.width = width + 250;
				backgroundXml.height = (int)height;
			}
		}
		else
		{
			// An empty message clears the label and hides the panel; ShowGameGUI relies on the
			// empty text to keep the panel hidden.
			goalPanelLabel.text = message;
        	goalPanel.gameObject.SetActive(false);
		}
    }

	/// <summary>
	/// Worked example: manualHeight 768 and height 223 give a ratio of 3.444, times 0.33 = 1.1365.
	/// Screen width 1280 with resizeKoef 1 gives 1.25. The scale is the smaller value, 1.1365.
	/// mainCameraHeight = 223*1.1365/768 ≈ 0.33 of the screen.
	/// </summary>
	public override void ResizeScreen()
	{
		if (cinematic != null)
		{
			cinematic.ResizeLines();
		}

		if (minimapPanel != null)
		{
			minimapPanel.Resize();
		}

		bottomPanelScale = 1f;

		// Max width
		float scaleRatio = (GuiBase.UIRoot2D.manualHeight / BottomPanelHeight);

		// Min width
		float scaleRatioMinWidth = ((float)Screen.width / GuiBase.resizeKoef) / (float)MinimumWidth;

		float scaleHeightRatio = scaleRatio * DesiredHeightPercent;
		bottomPanelScale = Mathf.Min(scaleRatioMinWidth, scaleHeightRatio);

		bottomAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		bottomLeftAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		bottomRightAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		topLeftAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);
		topRightAnchor.transform.localScale = new Vector3(bottomPanelScale, bottomPanelScale, 1f);

        // Runs after every anchor scale has been set.
        UIOptimizedAnchor.OnResize();


		// The camera viewport starts above the scaled panel's share of the screen and fills the
		// rest.
		GuiBase.mainCameraHeight = BottomPanelHeight * bottomPanelScale * GuiBase.resizeKoef / GuiBase.screenHeight;

		if (The.camera != null)
		{
			The.camera.rect = new Rect(0, GuiBase.mainCameraHeight, 1.0f, 1.0f - GuiBase.mainCameraHeight);
		}

		// The background is stretched to the screen width in UI units, and the goal panel sits 10
		// units below the panel top; both happen only while the panel is shown.
		if (panelShown)
		{
			if (GuiBottomBackground != null)
			{
				UISprite sprite = GuiBottomBackground.GetComponent<UISprite>();
				XmlSprite spriteXml = GuiBottomBackground.GetComponent<XmlSprite>();
				if (sprite != null)
				{
					sprite.width = (int)((float)GuiBase.screenWidth / GuiBase.resizeKoef);
				}
				if (spriteXml != null)
				{
					spriteXml.width = (int)((float)GuiBase.screenWidth / GuiBase.resizeKoef);
				}

				goalPanel.localPosition = new Vector3(0, BottomPanelHeight - 10, 30);
			}

			if (Baker != null)
				Baker.ManualStart();
		}

		SyncFullScreen();
	}

	/// <summary>
	/// Button input is polled here only while the panel is hidden.
	/// </summary>
	public override void ManualUpdate()
	{
		if (!panelShown)
		{
			ProcessSpellButtonsInput();
		}
	}

	/// <summary>
	/// Runs when the object is activated, for example by ToggleVisibility, so the camera viewport
	/// is recomputed for the shown panel.
	/// </summary>
	private void OnEnable()
	{
		panelShown = true;
		ResizeScreen();
	}

	/// <summary>
	/// Only clears the flag. ToggleVisibility calls ResizeScreen after deactivating, which gives
	/// the camera the full screen.
	/// </summary>
	private void OnDisable()
	{
		panelShown = false;
	}

	/// <summary>
	/// Slides the bottom sprite and both button panels off-screen over 0.2 s. Bake runs once the
	/// right panel's tween finishes, through a one-shot handler that replaces earlier ones.
	/// </summary>
	public override void HideGameGUI()
	{
		if (ExpBar != null)
			NGUITools.SetActiveSelf(ExpBar.gameObject, false);

		if (tierButton != null)
			NGUITools.SetActiveSelf(tierButton.gameObject, false);

		if (goalPanel != null)
			NGUITools.SetActiveSelf(goalPanel.gameObject, false);

		float time = 0.2f;
		TweenPosition.Begin(GuiBottomSprite.gameObject, time, new Vector3(0, -200, -2));
		TweenPosition.Begin(bottomButtonPanelLeft.gameObject, time, new Vector3(-485, -30, 0));
		TweenPosition tp = TweenPosition.Begin(bottomButtonPanelRight.gameObject, time, new Vector3(485, -30, 0));
		EventDelegate.Set(tp.onFinished, Bake, true);

	}

	/// <summary>
	/// The goal panel reappears only if its label still has text.
	/// </summary>
	public override void ShowGameGUI()
	{


		if (ExpBar != null)
			NGUITools.SetActiveSelf(ExpBar.gameObject, true);

		if (tierButton != null)
			NGUITools.SetActiveSelf(tierButton.gameObject, true);

		if (goalPanel != null && goalPanelLabel != null && goalPanelLabel.text != string.Empty)
        {
			NGUITools.SetActiveSelf(goalPanel.gameObject, true);
		}


		TweenPosition.Begin(GuiBottomSprite.gameObject, 0.1f, new Vector3(0, 0, -2));
		TweenPosition.Begin(bottomButtonPanelLeft.gameObject, 0.1f, new Vector3(0, 0, 0));
		TweenPosition tp = TweenPosition.Begin(bottomButtonPanelRight.gameObject, 0.1f, new Vector3(0, 0, 0));
		EventDelegate.Set(tp.onFinished, Bake, true);
	}

	public override void NotifyResourcesGathered()
	{
		foreach (var abilityButtonXml in abilityButtons)
		{
			abilityButtonXml.NotifyResourcesGathered();
		}
	}

	public override void TierButtonUpdateButtonLevel()
	{
		tierButton.UpdateButtonLevel();
	}

	public override float GetBottomPanelScale()
	{
		return bottomPanelScale;
	}

	/// <summary>
	/// Assigns the spell to the first matching button only; does nothing before the game starts.
	/// </summary>
	public override void SpellAdded(Spell spell)
	{
		if (The.gameLogic.GameStarted == false)
			return; // skip spellbook if first game or state change

		foreach (var abilityButtonXml in abilityButtons)
		{
			if (abilityButtonXml.MatchSpell(spell))
			{
				abilityButtonXml.AssignSpell(spell);
				break;
			}
		}
	}

	/// <summary>
	/// Unlike SpellAdded, it notifies every matching button.
	/// </summary>
	public override void SpellRemoved(Spell spell)
	{
		if (The.gameLogic.GameStarted == false)
			return; // skip spellbook if first game or state change

		foreach (var abilityButtonXml in abilityButtons)
		{
			if (abilityButtonXml.MatchSpell(spell))
			{
				abilityButtonXml.RemovedSpell(spell);
			}
		}
	}

	public void ActivateSpellButton(Spell spell)
	{
		if (The.gameLogic.GameStarted == false)
			return; // skip spellbook if first game or state change
		foreach (var abilityButtonXml in abilityButtons)
		{
			if (abilityButtonXml.MatchSpell(spell))
			{
				abilityButtonXml.Activate();
			}
		}
	}

	/// <summary>
	/// The index is a position in abilityButtons; indices past the end are ignored.
	/// </summary>
	public override void ActivateSpellButton(int index)
	{
		if (The.gameLogic.GameStarted == false || abilityButtons.Count <= index)
			return; // skip spellbook if first game or state change
		abilityButtons[index].Activate();
	}


	/// <summary>
	/// Reports the queue state of the first button matching the monster, or false when none
	/// matches.
	/// </summary>
	public override bool IsUnitInQueue(MonsterKind monster)
	{
		foreach (var abilityButtonXml in abilityButtons)
		{
			if (abilityButtonXml.MatchMonsterKind(monster))
				return abilityButtonXml.IsInQueue();
		}
		return false;
	}

	public override SmallUpgradeButtonVirtual GetTierButton()
	{
		return tierButton;
	}

	/// <summary>
	/// Uses a fixed 227 units times the current scales, whether or not the panel is shown.
	/// </summary>
	public override float GetBottomPanelHeight()
	{
		return 227 * GuiBase.resizeKoef * bottomPanelScale;
	}

	/// <summary>
	/// Row 0 is the upper row, row 1 sits at y 70. Example: right side, tier 2, row 0 gives (-250,
	/// 161).
	/// </summary>
	public override Vector3 GetButtonPosition(int tierNumber, int buttonNumber, bool right)
	{
		if (right)
		{
			return new Vector3(-74 - tierNumber * SpellButtonWidth, 70 + (1 - buttonNumber) * SpellButtonHeight, 0);
		}
		return new Vector3(74 + tierNumber * SpellButtonWidth, 70 + (1 - buttonNumber) * SpellButtonHeight, 0);
	}

	public override GameObject GetMatchSpellKindButton(SpellKind spell)
	{
		foreach (AbilityButtonUnity spellButton in abilityButtons)
		{
			if (spellButton.MatchSpellKind(spell))
			{
				return spellButton.gameObject;
			}
		}
		return null;
	}

	public override GameObject GetMatchMonsterKindButton(MonsterKind monster)
	{
		foreach (AbilityButtonUnity spellButton in abilityButtons)
			if (spellButton.MatchMonsterKind(monster))
			{
				return spellButton.gameObject;
			}
		return null;
	}

	public void AddAbilityButton(AbilityButtonUnity abilityButton)
	{
		abilityButtons.Add(abilityButton);
	}

	public override void TierButtonBounce()
	{
		tierButton.Bounce();
	}

	/// <summary>
	/// Snaps the panels back unless the game has ended, then disables their position tweens so a
	/// slide still running cannot move them again.
	/// </summary>
	public override void RemoveCinematicLines()
	{
		if (cinematic != null)
		{
			cinematic.RemoveCinematicLines();
		}

		if (!The.gameLogic.GameEnded)
		{
			bottomButtonPanelLeft.localPosition = new Vector3(0, 0, -40);
			bottomButtonPanelRight.localPosition = new Vector3(0, 0, -40);
			bottomButtonPanel.localPosition = new Vector3(0, 0, 40);

			if (tierButton != null)
				NGUITools.SetActiveSelf(tierButton.gameObject, true);
		}
		else
		{
			Debug.Log("Game ended! Not putting back panels!");
			bottomButtonPanel.localPosition = new Vector3(0, 0, 40);			
		}

		//Disable the tween position components
		TweenPosition tp = bottomButtonPanelLeft.GetComponent<TweenPosition>();
		if (tp != null)
			tp.enabled = false;
		tp = bottomButtonPanelRight.GetComponent<TweenPosition>();
		if (tp != null)
			tp.enabled = false;
		tp = bottomButtonPanel.GetComponent<TweenPosition>();
		if (tp != null)
			tp.enabled = false;
	}
	
	/// <summary>
	/// Instant mode still slides, but over 0.001 s instead of 0.05 s.
	/// </summary>
	public override void AddCinematicCinematicLines(bool instant)
	{
		float cinematicDelay = 0.05f;
		if (instant)
		{
			cinematicDelay = 0.001f;
		}

		//Add the lines
		cinematic.AddCinematicLines(instant,cinematicDelay);
		AddCinematicLines(cinematicDelay);
	}

	public override void SkipCinematicsWithTimeout(int unskipAfter, float delay = 0)
	{
		cinematic.SkipCinematicsWithTimeout(unskipAfter,delay);
	}

	/// <summary>
	/// Slides both button panels down by the overflow; the centre panel also moves to depth 33. The
	/// tier button is hidden until RemoveCinematicLines shows it again.
	/// </summary>
	public override void AddCinematicLines(float slideTime)
	{
		Debug.Log("Adding cinematic lines");

		TweenPosition.Begin(bottomButtonPanelLeft.gameObject, slideTime, new Vector3(0, -SpellButtonCameraOverflow, 0)).method = UITweener.Method.EaseInOut;
		TweenPosition.Begin(bottomButtonPanelRight.gameObject, slideTime, new Vector3(0, -SpellButtonCameraOverflow, 0)).method = UITweener.Method.EaseInOut;
		TweenPosition.Begin(bottomButtonPanel.gameObject, slideTime, new Vector3(0, -SpellButtonCameraOverflow, 33)).method = UITweener.Method.EaseInOut;
		
		if (tierButton != null)
			NGUITools.SetActiveSelf(tierButton.gameObject, false);
	}

	/// <summary>
	/// Flips the active state; OnEnable or OnDisable update panelShown before ResizeScreen runs.
	/// </summary>
	public override void ToggleVisibility()
	{
		NGUITools.SetActive(gameObject, !gameObject.activeSelf);
		ResizeScreen();
	}

	public override void ClearGoal()
	{
		SetGoal(string.Empty, false, false);
	}

	/// <summary>
	/// Activates the button and pops it from 150% to full size over 0.5 s. The flag prevents a
	/// repeat call from restarting the pop.
	/// </summary>
	public override void ShowRepairButton()
	{
		if (!repairButtonShown)
		{
			NGUITools.SetActive(repairButton.gameObject, true);
			TweenScale ts = TweenScale.Begin(repairButton.gameObject, 0.5f, Vector3.one);
			ts.from = Vector3.one * 1.5f;
			repairButtonShown = true;
		}
	}

	public override void HideRepairButton()
	{
		if (repairButtonShown)
		{
			NGUITools.SetActive(repairButton.gameObject, false);
			repairButtonShown = false;
		}
	}

	/// <summary>
	/// Makes sure the UI root exists before creating the minimap under the centre panel;
	/// DrawMinimapSwitches needs this call first.
	/// </summary>
	public override void AddMiniMap()
	{
		GuiBase.CheckOrAddUIRoot();
		minimapPanel = NGUITools.AddChild(GuiBase.PanelCenter, MinimapPanelPrefab.gameObject).GetComponent<MinimapPanel>();
	}

	public override void DrawMinimapSwitches()
	{
		minimapPanel.DrawMinimapSwitches();
	}

	public override MinimapPanel GetMinimapPanel()
	{
		return minimapPanel;
	}

}
