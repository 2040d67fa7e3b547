/*
 * Drives the in-game settings popup, wiring its toggles and sliders to shortcuts, fullscreen,
 * music and sound volume, and graphics quality, and offering quit, return-to-menu and restart
 * actions. ManualStart builds lookup tables between the allowed quality levels and slider steps,
 * then SyncValues copies the current settings into the widgets; it runs again after the opening
 * animation. Most widget changes apply at once, but a quality change is only remembered and is
 * applied by ApplyQualityLevel when the popup closes.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Script for ingame menu
/// </summary>
public class IngameMenu : IngamePopup
{
	public UIToggle ShortcutsCheckbox;
	public UIToggle FullscreenCheckbox;
	public UIToggle AutoDetectCheckbox;
	public UISlider volume;
	public UISlider genericVolume;
	public UISlider Quality;
	public UILabel QualityLabel;

	/// <summary>
	/// Maps each allowed quality level, as an int, to its localized name.
	/// </summary>
	private Dictionary<int, string> qualityNames = new Dictionary<int, string>();
	/// <summary>
	/// Maps a slider step index (0, 1, 2…) to the int quality level at that position in the allowed
	/// list.
	/// </summary>
	private Dictionary<int, int> qualityNamesNumbToQualityMap = new Dictionary<int, int>();
	/// <summary>
	/// Inverse of the step map: quality level to its slider step index.
	/// </summary>
	private Dictionary<Quality, int> qualityNamesQualityToNumbMap = new Dictionary<Quality, int>();
	/// <summary>
	/// Quality chosen on the slider but not yet applied; compared with the current level when the
	/// popup closes.
	/// </summary>
	private int selectedQualityLevel;

	public void OpenControlSettings()
	{
		GuiBase.ShowKeyboardSettingsPopup();
	}

	protected override void ManualStart()
	{
		int tupleCounter = 0;
		foreach (Quality qualityLevel in QualityDetection.GetAllowedQualityLevels())
		{
			qualityNames.Add((int)qualityLevel, QualityDetection.Localize(qualityLevel));
			qualityNamesNumbToQualityMap.Add(tupleCounter, (int)qualityLevel);
			qualityNamesQualityToNumbMap.Add(qualityLevel, tupleCounter);
			tupleCounter++;
		}

		int qualityLevelCount = qualityNames.Count;
		// One slider step per allowed quality level, so each step lands on exactly one entry of
		// the step map.
		Quality.numberOfSteps = qualityLevelCount;

		selectedQualityLevel = QualityDetection.GetLevel();

		QualityLabel.text = string.Format(Localization.Get("QualityName"), qualityNames[QualityDetection.GetLevel()]);
		// Quality is applied on close rather than on every slider move.
		onClose = ApplyQualityLevel;

		persistent = true;
		transform.localPosition = new Vector3(0, 0, -40);
		NGUITools.SetActive (FullscreenCheckbox.gameObject, GlobalSetup.allowFullScreen);

		SyncValues();

		NGUITools.SetActive(ShortcutsCheckbox.gameObject, GlobalSetup.allowShortCuts);
	}

	/// <summary>
	/// Re-reads settings after the opening animation so the widgets show values current at that
	/// moment.
	/// </summary>
	protected override void AfterStartAnimation()
	{
		SyncValues();
	}

	private void SyncValues()
	{
		//SetQuality button value and autodetect results
		SetAutoddetectQualityValue();
		SetQualityValue();				

		volume.value = UIUtils.GetMusicVolume();
		genericVolume.value = UIUtils.GetSoundsVolume();
		ShortcutsCheckbox.value = GuiBase.ShowShortcuts;
		
		SyncFullScreen();
	}

	public void QuitGame()
	{
		// Only on confirmation does it close the popup, end the level as a loss and, in the finish
		// callback, load the main menu.
		GuiBase.ConfirmPopup(Localization.Get("AreYouSureExitMainMenuDescr"), Localization.Get("AreYouSureExitButton"), delegate
		{
			Close();
			
			if (The.gameLogic != null)
			{
				The.gameLogic.OnQuit();
				Session.FinishLevel(FinishState.Lose, true, delegate
				{
					Session.LoadScene("MainMenu", false);
				});
			}
			else Debug.LogWarning("Quit game, while gamelogic = null");
		});
	}	

#region Additional buttons
	public void QuitToMainMenu()
	{
		// Saves progress and loads the main menu without finishing the level.
		GuiBase.ConfirmPopup(Localization.Get("AreYouSureExitMainMenuDescr"), Localization.Get("AreYouSureExitButton"), delegate
		{
			Session.SaveProgressToServerIfNeeded();
			Session.LoadScene("MainMenu", false);
		});
	}
#endregion

	/// <summary>
	/// Runs without confirmation and dereferences the game logic directly, so it needs a non-null
	/// game logic.
	/// </summary>
	public void RestartGame()
	{
		Close();
		The.gameLogic.OnQuit();
		Session.FinishLevel(FinishState.Lose, false);
	}

#region Shortcuts
	public void ToggleShortcuts()
	{
		GuiBase.ShowShortcuts = UIToggle.current.value;
	}
#endregion

#region Volume settings
	public void OnVolumeChange()
	{
		// The current progress bar is the slider whose change event is being handled.
		float val = UIProgressBar.current.value;
		UIUtils.SetMusicVolume(val);
	}

	public void OnGenericVolumeChange()
	{
		float val = UIProgressBar.current.value;
		UIUtils.SetSoundsVolume(val);
	}
#endregion

#region Quality settings
	public void ToggleAutoDetect()
	{
		QualityDetection.SetAutotuneQuality(UIToggle.current.value);
	}

	/// <summary>
	/// Example with four allowed levels: numberOfSteps is 3, a slider value of 0.6 gives
	/// RoundToInt(1.8) = 2, and that step maps to the third allowed level.
	/// </summary>
	private int ConvertSliderValueToQualityInt(float value)
	{
		int numberOfSteps = qualityNames.Count - 1;
		int sliderStepNumber = Mathf.RoundToInt(numberOfSteps * value);
		return qualityNamesNumbToQualityMap[sliderStepNumber];
	}

	/// <summary>
	/// Example with four allowed levels: step 2 gives 2 / 3, about 0.667, on the slider.
	/// </summary>
	private float ConvertQualityIntoToSliderValue(Quality value)
	{
		int numberOfSteps = qualityNames.Count - 1;
		int stepNumber = qualityNamesQualityToNumbMap[value];
		return stepNumber * 1f / numberOfSteps;
	}

	public void OnQualityChange()
	{
		// Updates only the pending level and its label; nothing is applied until close.
		selectedQualityLevel = ConvertSliderValueToQualityInt(UIProgressBar.current.value);
		UpdateQualityLevelName();
	}

	private void ApplyQualityLevel()
	{
		if (QualityDetection.GetLevel() != selectedQualityLevel) QualityDetection.SetQuality(selectedQualityLevel, false);
	}

	private void UpdateQualityLevelName()
	{
		var qualityLevelName = qualityNames[selectedQualityLevel];
		QualityLabel.text = qualityLevelName;
	}

	private void SetQualityValue()
	{
		Quality.value = ConvertQualityIntoToSliderValue(QualityDetection.GetQualityLevel());
	}
		
	private void SetAutoddetectQualityValue()
	{
		bool isAutotuneQuality = QualityDetection.IsAutotuneQuality();
		AutoDetectCheckbox.value = isAutotuneQuality;
	}	
#endregion

	public void ToggoleFullscreen()
	{
		Utils.SetFullscreen(UIToggle.current.value);
	}

	public void SyncFullScreen()
	{
		FullscreenCheckbox.value = Utils.IsFullscreen();
	}
}
