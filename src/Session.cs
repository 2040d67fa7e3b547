/*
 * Holds the game's shared state in static fields: game type, current level, active profile and
 * cached save, pending scene names, language and an error log. It also routes every scene change.
 * StartSingleplayerWithCampaign loads the save and makes it the active profile. The level-choosing
 * methods set CurrentLevel, and LoadScene records the target (and an optional second scene) before
 * switching to a loading scene. LoadScene2 starts loading the second scene in the background and
 * holds back its activation; the next LoadScene call releases it. FinishLevel ends a match and
 * branches on GameType and FinishState to save, report and show popups whose callbacks load the
 * next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

// The tests reach the scripts' internal classes (Session, The ...) as the scripts do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

internal static class Session
{
	public static GameType GameType = GameType.None;

	public static IntegrationService IntegrationService;

	/// <summary>
	/// Target of the current scene change. LoadScene sets it when going through the loading scene
	/// or skipping it, and clears it when the main menu loads directly; GetCurrentScene and
	/// IsSceneLoaded read it.
	/// </summary>
	public static string SceneToLoad;

	/// <summary>
	/// Scene that LoadScene2 starts loading in the background, after the first scene of a two-scene
	/// load such as intro then level; it is cleared once LoadScene activates that load.
	/// </summary>
	public static string SceneToLoad2;

	public static bool AllowLoadScene2;

	/// <summary>
	/// Background load whose activation is held back; while it is non-null, the next LoadScene call
	/// activates it and ignores its own scene argument.
	/// </summary>
	public static AsyncOperation Level2LoadProgress;

	public static LevelConfig CurrentLevel;

	/// <summary>
	/// Active profile for the running game; StartSingleplayerWithCampaign points it at the same
	/// object as Save.
	/// </summary>
	public static SessionPlayer sessionPlayer;

	/// <summary>
	/// Profile cached by LoadSave; SoftSave and SaveToServer write this object, not sessionPlayer.
	/// </summary>
	public static SessionPlayer Save;

	public static bool UseLobby;

	public static DifficultyLevel SelectedDifficultyLevel;

	public static bool ShowHints;

	public static LobbyStatus QuickPlayLobbyStatus;

	/// <summary>
	/// One-shot override: the next LoadCurrentGameLevel runs it instead of loading a level, then
	/// clears it. FinishLevel sets it when a won level has an outro scene.
	/// </summary>
	public static Action ScheduledLoadCurrentGameLevelAction;

	public static MultiplayerKind MultiplayerKind = MultiplayerKind.None;

	/// <summary>
	/// Kept to about ten entries by AddError and drawn by PrintErrors.
	/// </summary>
	public static List<ErrorWithKind> errors = new List<ErrorWithKind>();

	public static List<string> MessageBoxes = new List<string>();

	public static Language CurrentLanguage = Language.English;

	public static Language CurrentAudioLanguage = Language.English;

	public static DefeatMode RessurectMode = DefeatMode.None;

	public static Dictionary<Campaign, int> LatestStarRewardCount = new Dictionary<Campaign, int>();

	public static Dictionary<Campaign, int> MyPrevMaxUnlockedLevel = new Dictionary<Campaign, int>();

	/// <summary>
	/// Campaign.None sends LoadStartScene to the main menu instead of restarting a campaign.
	/// </summary>
	internal static Campaign lastPlayedCampaign;

	/// <summary>
	/// One-shot flag: LoadScene clears it on use and loads the target without the loading scene.
	/// </summary>
	public static bool SkipLoadingScene;

	public static CampaignConfig CurrentCampaignConfig
	{
		// Null when no profile is active, so callers such as GetEnemyMonster test it before use.
		get { return sessionPlayer == null ? null : CampaignSetup.Campaigns[sessionPlayer.CurrentCampaign]; }
	}

	/// <summary>
	/// Without an integration service lives are not checked at all; with one, running out of lives
	/// shows the life popup instead of loading.
	/// </summary>
	public static void CheckLivesAndLoadCurrentGameLevel()
	{
		if (!IntegrationServiceExists() || IntegrationService.IsLivesOk()) {
			if (The.gameLogic != null) {
				The.gameLogic.OnQuit();
			}
			GuiBase.ShowDifficultySelectorOrLoadLevel(CurrentLevel, false);
		} else {
			GuiBase.ShowLifeAndVipPopup(null);
		}
	}

	public static bool IntegrationServiceExists()
	{
		if (IntegrationService != null) {
			return true;
		}
		return false;
	}

	public static bool PaymentServiceExists()
	{
		if (IntegrationServiceExists() && IntegrationService.paymentService != null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A pending scheduled action wins over everything else; with no level chosen, an unshown final
	/// screen for a completed campaign is preferred over falling back to the main menu.
	/// </summary>
	public static void LoadCurrentGameLevel()
	{
		if (ScheduledLoadCurrentGameLevelAction != null) {
			ScheduledLoadCurrentGameLevelAction();
			ScheduledLoadCurrentGameLevelAction = null;
			return;
		}
		if (CurrentLevel == null) {
			if (sessionPlayer != null && !sessionPlayer.WasFinalScreenShowed() && sessionPlayer.AllLevelsCompleted()) {
				ShowFinalScreen();
			} else {
				Debug.LogError("Current level = null");
				LoadScene("MainMenu");
			}
		} else {
			// Game levels pass showHints true, so the loading scene may show hints.
			LoadScene(CurrentLevel.Scene, true);
		}
	}

	/// <summary>
	/// Unlike LoadCurrentGameLevel this ignores the scheduled action, and it plays the intro first
	/// when the level has one and LoadScene2 is set, passing the level scene as the second scene to
	/// preload.
	/// </summary>
	public static void LoadCurrentGameLevelOrComix()
	{
		if (CurrentLevel == null) {
			if (sessionPlayer != null && !sessionPlayer.WasFinalScreenShowed() && sessionPlayer.AllLevelsCompleted()) {
				ShowFinalScreen();
			} else {
				Debug.LogError("Current level = null");
				LoadScene("MainMenu");
			}
		} else if (string.IsNullOrEmpty(CurrentLevel.IntroScene) || !CurrentLevel.LoadScene2) {
			LoadScene(CurrentLevel.Scene, true);
		} else {
			var scene = CurrentLevel.IntroScene;
			var scene2 = CurrentLevel.Scene;
			LoadScene(scene, false, scene2);
		}
	}

	/// <summary>
	/// The no-intro branch goes through LoadCurrentGameLevel, so a pending scheduled action would
	/// run there in place of this level.
	/// </summary>
	public static void LoadLevel(LevelConfig level)
	{
		CurrentLevel = level;
		if (string.IsNullOrEmpty(CurrentLevel.IntroScene) || !level.LoadScene2) {
			LoadCurrentGameLevel();
		} else {
			var scene = CurrentLevel.IntroScene;
			var scene2 = CurrentLevel.Scene;
			LoadScene(scene, false, scene2);
		}
	}

	/// <summary>
	/// Endless configs are reused in a cycle. For example, next = 5 with 3 endless configs picks
	/// entry (5 - 1) % 3 = 1, and with 20 regular levels its Index becomes 25. The chosen config
	/// object is changed in place, so each call overwrites the fields of a shared entry.
	/// </summary>
	public static LevelConfig GetNextEndlessLevel()
	{
		var next = sessionPlayer.GetNextEndlessLevel();
		if (next >= 0) {
			var config = CurrentCampaignConfig.EndlessLevel[(next - 1) % CurrentCampaignConfig.EndlessLevel.Count];
			config.Campaign = CurrentCampaignConfig.Campaign;
			config.EndlessIndex = next;
			config.Index = config.EndlessIndex + CurrentCampaignConfig.Levels.Count;
			return config;
		} else {
			Debug.LogWarning("GetNextEndlessLevel - level config not found!");
			return null;
		}
	}

	public static void ChooseEndlessLevel()
	{
		CurrentLevel = GetNextEndlessLevel();
	}

	/// <summary>
	/// A pending online save is flushed first. If no unlocked level remains, the fallbacks are
	/// endless mode, then completing the campaign and showing its outro. If nothing was ever
	/// completed, the method throws.
	/// </summary>
	public static void LoadNextUnlockedLevel()
	{
		SaveProgressToServerIfNeeded();
		CurrentLevel = sessionPlayer.DetectNextUnlockedLevel();
		if (CurrentLevel == null) {
			if (CurrentCampaignConfig.IsEndlessEnabled()) {
				ChooseEndlessLevel();
			} else {
				if (sessionPlayer.GetCompletedLevelsCount(sessionPlayer.CurrentCampaign) > 0) {
					sessionPlayer.CompleteCurrentCampaign();
					ShowFinalComix();
					return;
				} else {
					throw new Exception("Cannot choose next level");
				}
			}
		}
		GuiBase.ShowDifficultySelectorOrLoadLevel(CurrentLevel, false);
	}

	/// <summary>
	/// The hack flag and GameLogic.GameEnded guard against finishing twice. The game is then ended,
	/// recorded and paused, and camera effects and cinematic lines are removed before the result
	/// screens appear.
	/// </summary>
	public static void FinishLevel(FinishState finishState, bool quit = false, Action onQuit = null)
	{
		Debug.Log("FinishLevel");
		if (GameLogic.WasHacked) {
			Debug.LogError("Cannot finish level when hacking detected");
			return;
		}
		if (The.gameLogic.GameEnded) {
			Debug.LogError("Duplicate FinishLevel " + finishState + " call");
			return;
		}
		The.gameLogic.gui.CancelAllAnimateObject();
		The.gameLogic.EndGame(finishState);
		sessionPlayer.CheckBrokenArtifacts();
		StatisticCollector.FinishLevel(finishState, The.gameLogic.GetGameDuration());
		The.gameLogic.PushPause(true, true);
		The.ui.cameraFX.enabled = false;
		GameUIPanel.RemoveCinematicLines();
		switch (GameType) {
			case GameType.Campaign:
				switch (finishState) {
					case FinishState.Win:
						// The win is recorded before saving, so the saved progress includes it;
						// backups are allowed on a win but not on a loss.
						SessionWin();
						SaveToServer(saveLocal: true, allowBackups: true);
						if (IntegrationService != null) {
							IntegrationService.ReturnLife();
						} else {
							Debug.LogWarning("Integration service is null");
						}

						var winScreenNewPrefab = The.gameLogic.gui.WinScreenNewPrefab;
						Action loadCampaign = () => {
							GameUIPanel.ShowCampaignVictory(() => {
									SdUtils.ResetTimeScale();
									if (!sessionPlayer.WasFinalScreenShowed() && sessionPlayer.AllLevelsCompleted()) {
										ShowFinalComix();
									} else if (sessionPlayer.CanShowUpgradeScreen()) {
										LoadScene("UpgradeScreen");
									} else {
										LoadNextUnlockedLevel();
									}
								},
								winScreenNewPrefab
							);
						};
						// With an outro, the victory flow is parked in
						// ScheduledLoadCurrentGameLevelAction, so the LoadCurrentGameLevel that
						// follows the outro shows the victory screen instead of reloading the
						// level. Time scale is reset first because the game was paused above.
						if (CurrentLevel.OutroScene != null) {
							SdUtils.ResetTimeScale();
							ScheduledLoadCurrentGameLevelAction = loadCampaign;
							LoadScene(CurrentLevel.OutroScene);
						} else {
							loadCampaign();
						}
						break;
					case FinishState.Lose:
						SaveToServer(saveLocal: true, allowBackups: false);
						// A quit skips the lose screen and hands control to the caller's onQuit.
						if (quit) {
							SdUtils.ResetTimeScale();
							onQuit();
						} else {
							Music.Play(MusicTrackKind.Loser);
							if (IntegrationService != null) {
								IntegrationService.UpdateLastLevel(CurrentLevel.Index, CurrentCampaignConfig.Campaign);
							}
							Action loadUpgradeScreen = null;
							if (sessionPlayer.CanShowUpgradeScreen()) {
								loadUpgradeScreen = () => {
									SdUtils.ResetTimeScale();
									LoadScene("UpgradeScreen");
								};
							}
							// Popup buttons: main menu, upgrade screen (no button callback when
							// the upgrade screen cannot be shown), and retry through the lives
							// check.
							GuiBase.ShowStatisticsPopup(StatisticsFinishState.LoseCampaign,
								() => {
									SdUtils.ResetTimeScale();
									LoadScene("MainMenu");
								},
								loadUpgradeScreen,
								() => {
									SdUtils.ResetTimeScale();
									CheckLivesAndLoadCurrentGameLevel();
								}, "Lose screen: " + GameType + ":" + finishState);
							GuiBase.ShowSpecialOffer(OfferEvent.LevelLose);
						}
						break;
				}
				break;
			case GameType.Network:
			case GameType.AfterNetwork:
				if (IntegrationService != null) {
					IntegrationService.ReturnLife();
					// A disconnect is reported as a win, the same as a real win.
					IntegrationService.FinishMultiplayerGame(finishState == FinishState.Win || finishState == FinishState.Disconnected);
				} else {
					Debug.LogWarning("Integration service is null");
				}
				GuiBase.ShowStatisticsPopup(StatisticsFinishState.WinOrLoseSkirmish, LoadStartScene, null, null, "Lose screen: " + GameType + ":" + finishState);
				break;
			case GameType.Dev:
			case GameType.Skirmish:
				if (quit) {
					onQuit();
				} else {
					GuiBase.ShowStatisticsPopup(StatisticsFinishState.WinOrLoseSkirmish, LoadStartScene, null, null, "Lose screen: " + GameType + ":" + finishState);
				}
				break;
			default:
				// An unknown game type throws, so StatisticCollector.Flush below is not reached.
				throw new Exception("Unknown GameType " + GameType);
		}
		StatisticCollector.Flush();
	}

	public static void SessionWin()
	{
		Music.Play(MusicTrackKind.Winner);
		sessionPlayer.WinLevel();
	}

	/// <summary>
	/// Clearing CurrentLevel sends a later LoadCurrentGameLevel down its no-level branch, which
	/// shows the final screen if it has not been shown yet.
	/// </summary>
	public static void ShowFinalComix()
	{
		CurrentLevel = null;
		if (CurrentCampaignConfig.OutroScene != null) {
			LoadScene(CurrentCampaignConfig.OutroScene);
		} else {
			ShowFinalScreen();
		}
	}

	public static void ShowFinalScreen()
	{
		// Marked before saving, so WasFinalScreenShowed blocks a second showing even after a
		// restart.
		sessionPlayer.FinalScreenShowed[CurrentCampaignConfig.Campaign] = 1;
		SaveToServer();
		LoadScene("FinalScreen");
	}

	/// <summary>
	/// During a scene change this returns the target rather than the loading scene that is
	/// currently open.
	/// </summary>
	public static string GetCurrentScene()
	{
		if (SceneToLoad != null) {
			return SceneToLoad;
		} else {
			return Application.loadedLevelName;
		}
	}

	/// <summary>
	/// The main menu resets GameType and loads directly, except from the platform loader scene,
	/// where it goes through the loading scene. A held second-scene load takes priority over the
	/// arguments. Otherwise the targets are stored for the loading scene to pick up.
	/// </summary>
	public static void LoadScene(string scene, bool showHints = false, string secondScene = null)
	{
		Debug.Log("LoadScene " + scene);
		if (The.gameLogic != null) {
			OnChangeLevel();
		}
		QualityDetection.OnChangeScene();
		if (scene == "MainMenu") {
			GameType = GameType.None;
		}
		if (scene == "MainMenu" && Application.loadedLevelName != "DefaultPlatformLoader") {
			SceneToLoad = null;
			Application.LoadLevel(scene);
		} else if (Level2LoadProgress != null) {
			Level2LoadProgress.allowSceneActivation = true;
			Level2LoadProgress = null;
			SceneToLoad2 = null;
		} else {
			SceneToLoad = scene;
			SceneToLoad2 = secondScene;
			if (SkipLoadingScene) {
				SkipLoadingScene = false;
				// Starts the second scene's background load before switching straight to the first
				// scene.
				LoadScene2();
				Application.LoadLevel(SceneToLoad);
			} else {
				ShowHints = showHints;
				switch (GameType) {
					// Versus modes use LoadingVersus when it is in the build, and otherwise the
					// common Loading scene.
					case GameType.Skirmish:
					case GameType.Network:
						if (Application.CanStreamedLevelBeLoaded("LoadingVersus")) {
							Application.LoadLevel("LoadingVersus");
						} else {
							Application.LoadLevel("Loading");
						}
						break;
					default:
						Application.LoadLevel("Loading");
						break;
				}
			}
		}
	}

	/// <summary>
	/// Loads at low background priority with activation held back, so the first scene stays shown
	/// until LoadScene sets allowSceneActivation.
	/// </summary>
	public static void LoadScene2()
	{
		if (SceneToLoad2 != null) {
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			Level2LoadProgress = Application.LoadLevelAsync(SceneToLoad2);
			Level2LoadProgress.allowSceneActivation = false;
		}
	}

	private static void OnChangeLevel()
	{
		if (The.Players != null) {
			The.Players.Clear();
		}
		ObjectPool.HideAll();
	}

	/// <summary>
	/// Trimming happens before adding, so the list can reach 11 entries: at 11 it trims to 10, then
	/// adds one. A message equal to the last entry is dropped, whatever its kind.
	/// </summary>
	private static void AddError(string s, ErrorKind kind)
	{
		while (errors.Count > 10) {
			errors.RemoveAt(0);
		}
		if (errors.Count == 0 || errors[errors.Count - 1].Message != s) {
			errors.Add(new ErrorWithKind {
				Message = s,
				ErrorKind = kind
			});
		}
	}

	public static void LogError(string s)
	{
		AddError(s, ErrorKind.Error);
		Debug.LogError(s);
	}

	public static void Log(string s)
	{
		AddError(s, ErrorKind.Debug);
		Debug.Log(s);
	}

	public static void LogWarning(string s)
	{
		AddError(s, ErrorKind.Warning);
		Debug.LogWarning(s);
	}

	public static void ShowMessageBox(string s)
	{
		LogWarning(s);
		MessageBoxes.Add(s);
	}

	public static void LogFatal(string s)
	{
		AddError(s, ErrorKind.Fatal);
		Debug.LogError(s);
		if (The.ui != null) {
			The.ui.messages.Add(s, MessageKind.SubCentred, s);
		}
	}

	/// <summary>
	/// GUILayout calls are only valid inside OnGUI. Fatal entries are always shown; the others
	/// appear only when GlobalSetup.ShowLog is set.
	/// </summary>
	public static void PrintErrors()
	{
		foreach (ErrorWithKind error in errors) {
			if (GlobalSetup.ShowLog || error.ErrorKind == ErrorKind.Fatal) {
				GUILayout.Label(error.Message);
			}
		}
	}

	/// <summary>
	/// Language.All matches every audio language.
	/// </summary>
	public static bool FitLanguage(Language language)
	{
		return language == Language.All || CurrentAudioLanguage == language;
	}

	public static void SetResurrectMode(DefeatMode resurrect)
	{
		RessurectMode = resurrect;
	}

	public static void CollectRubyCallback(Artifact obj)
	{
		if (IntegrationService != null) {
			IntegrationService.InventoryGive(obj);
		}
	}

	/// <summary>
	/// Reads from storage only until a profile is found; a null result is not cached, so the next
	/// call tries again. With exceptions false, a failure is logged and returns null, leaving Save
	/// unchanged.
	/// </summary>
	public static SessionPlayer LoadSave(bool exceptions = false)
	{
		try {
			if (Save == null) {
				Save = SessionPlayer.LoadProgressRaw(string.Empty);
				if (Save != null) {
					Debug.LogWarning("<<<<<<< LoadProgress " + Save.GetDescription());
				}
			}
			return Save;
		} catch (Exception e) {
			if (exceptions) {
				throw;
			} else {
				Debug.LogError(e);
				return null;
			}
		}
	}

	/// <summary>
	/// Both SoftSave and SaveToServer set EnqueOnlineSave, which SaveProgressToServerIfNeeded later
	/// acts on.
	/// </summary>
	public static void SoftSave()
	{
		if (Save != null) {
			Save.SaveProgress(false, false, true, false, true);
			Debug.Log(">>>>>>>>>>>>>>>>>>>> SoftSave " + Save.GetDescription());
			if (IntegrationService != null) {
				IntegrationService.EnqueOnlineSave = true;
			}
		}
	}

	public static void SaveToServer(bool overwrite = false, bool saveLocal = true, bool allowBackups = true)
	{
		if (Save != null) {
			Save.SaveProgress(true, overwrite, saveLocal, false, allowBackups);
			Debug.Log(">>>>>>>>>>>>>>>>>>>> Server Save " + Save.GetDescription());
			if (IntegrationService != null) {
				IntegrationService.EnqueOnlineSave = true;
			}
		}
	}

	public static void SaveProgressToServerIfNeeded()
	{
		if (IntegrationService != null && IntegrationService.EnqueOnlineSave) {
			// A queued online save is sent without a local write or backups.
			SaveToServer(overwrite: false, saveLocal: false, allowBackups: false);
		}
	}

	/// <summary>
	/// The difficulty's underlying enum value is used as the star count.
	/// </summary>
	public static int ToStars(DifficultyLevel difficultyLevel)
	{
		return (int)difficultyLevel;
	}

	/// <summary>
	/// The campaign switch and any gold bonus are written to the save before it becomes the active
	/// profile and picks the next screen.
	/// </summary>
	public static bool StartSingleplayerWithCampaign(Campaign campaign)
	{
		var save = LoadSave(false);
		if (save != null) {
			GameType = GameType.Campaign;
			save.ChangeCampaign(campaign);
			if (save.ApplyGoldBonus()) {
				SoftSave();
			}
			sessionPlayer = save;
			sessionPlayer.LoadUpgradeScreenOrNextLevel();
			return true;
		} else {
			return false;
		}
	}

	public static LevelConfig DetectNextUnlockedOrEndlessLevel()
	{
		var nextLevel = sessionPlayer.DetectNextUnlockedLevel();
		if (nextLevel == null && CurrentCampaignConfig.IsEndlessEnabled()) {
			nextLevel = GetNextEndlessLevel();
		}
		return nextLevel;
	}

	public static MonsterKind GetEnemyMonsterConverted()
	{
		var my = GetMyMonsterKind();
		var enemy = GetEnemyMonster();
		if (my == enemy) {
			// When both sides would use the same monster, the enemy gets an alternative so they
			// differ.
			VersusImages.GetAlternative(ref enemy);
		}
		return enemy;
	}

	/// <summary>
	/// Lookup order: the win alternative (only when requested), the level's EnemyMonster, the
	/// level's computer player, the in-game enemy player, then the campaign's default computer
	/// player; MonsterKind.None if none gives one.
	/// </summary>
	public static MonsterKind GetEnemyMonster(LevelConfig monsterForLevel = null, bool useWinMonsterKind = false)
	{
		var result = MonsterKind.None;
		if (monsterForLevel == null) {
			monsterForLevel = CurrentLevel;
		}
		if (monsterForLevel != null) {
			if (useWinMonsterKind && monsterForLevel.EnemyMonsterAlternative != MonsterKind.None) {
				return monsterForLevel.EnemyMonsterAlternative;
			}
			if (monsterForLevel.EnemyMonster != MonsterKind.None) {
				return monsterForLevel.EnemyMonster;
			} else {
				if (monsterForLevel.Players != null) {
					InitialProgress initialProgress;
					if (monsterForLevel.Players.TryGetValue(Player.Computer, out initialProgress)) {
						return initialProgress.HeroMonster;
					}
				} else {
					Debug.LogWarning("monsterForLevel.Players = null");
				}
			}
		}
		var enemyPlayer = GetEnemyPlayer();
		if (enemyPlayer != null) {
			if (enemyPlayer.HeroMonster != MonsterKind.None) {
				return enemyPlayer.HeroMonster;
			}
		}
		SessionPlayer defaultInitialProgress;
		if (CurrentCampaignConfig != null && CurrentCampaignConfig.DefaultPlayers != null && CurrentCampaignConfig.DefaultPlayers.TryGetValue(Player.Computer, out defaultInitialProgress)) {
			result = defaultInitialProgress.HeroMonster;
		}
		return result;
	}

	public static MonsterKind GetMyMonsterKind()
	{
		// The in-game local player is preferred over the session profile.
		if (The.Players != null && The.Players.Local.sessionPlayer.HeroMonster != MonsterKind.None) {
			return The.Players.Local.sessionPlayer.HeroMonster;
		}
		if (sessionPlayer != null && sessionPlayer.HeroMonster != MonsterKind.None) {
			return sessionPlayer.HeroMonster;
		}
		return MonsterKind.None;
	}

	public static SessionPlayer GetPlayer()
	{
		if (sessionPlayer == null) {
			Debug.LogWarning("Session player not found");
		}
		return sessionPlayer;
	}

	public static SessionPlayer GetEnemyPlayer()
	{
		if (The.Players != null && The.Players.Local != null && The.Players.Local.Enemy != null) {
			return The.Players.Local.Enemy.sessionPlayer;
		} else {
			Debug.Log("Enemy sesison player not found!");
			return null;
		}
	}

	/// <summary>
	/// Locale codes with or without a region map to a supported language; anything else falls back
	/// to defaultLanguage.
	/// </summary>
	public static void TrySetLanguage(string lang, Language defaultLanguage)
	{
		switch (lang) {
			case "en_US":
			case "en_GB":
			case "en":
				SetLanguage(Language.English);
				break;
			case "lv_LV":
			case "lv":
				SetLanguage(Language.Latvian);
				break;
			case "ru_RU":
			case "ru":
				SetLanguage(Language.Russian);
				break;
			default:
				SetLanguage(defaultLanguage);
				break;
		}
	}

	public static int GetCurrentLevelIndex()
	{
		if (CurrentLevel == null) {
			Debug.LogWarning("Getting index failed - current level = null!");
			return 0;
		}
		return CurrentLevel.Index;
	}

	public static string GetCurrentLevelName()
	{
		if (CurrentLevel == null) {
			Debug.LogWarning("Getting current level name failed - current level = null!");
			return string.Empty;
		}
		return CurrentLevel.GetLevelName();
	}

	public static void SetLanguage(Language lang)
	{
		CurrentLanguage = lang;
		CurrentAudioLanguage = lang;
		if (GlobalSetup.ProjectConfig != null) {
			if (GlobalSetup.ProjectConfig.AudioLanguages != null) {
				// Audio follows AudioFallback step by step until it reaches a language the project
				// has audio for, or Language.All.
				while (CurrentAudioLanguage != Language.All && !GlobalSetup.ProjectConfig.AudioLanguages.Contains(CurrentAudioLanguage)) {
					CurrentAudioLanguage = GlobalSetup.AudioFallback[CurrentAudioLanguage];
				}
			}
		}
	}

	internal static void LoadStartScene()
	{
		SdUtils.ResetTimeScale();
		if (lastPlayedCampaign == Campaign.None) {
			LoadScene("MainMenu");
		} else {
			StartSingleplayerWithCampaign(lastPlayedCampaign);
		}
	}

	public static void LoadNextSceneAfterPlatformLoader()
	{
		// The flag is set before it is checked, so the first-launch profile creation below runs at
		// most once per install.
		var comixShown = PlayerPrefs.GetInt("ComixShown", 0);
		PlayerPrefs.SetInt("ComixShown", 1);
		PlayerPrefs.Save();
		if (comixShown == 0) {
			var save = LoadSave(false);
			sessionPlayer = save;
			if (sessionPlayer == null) {
				var unlockedByDefault = CampaignSetup.GetUnlockedByDefaultCampaigns();
				if (unlockedByDefault.Count > 0) {
					// A successful profile creation returns without loading the main menu.
					if (CampaignSelectionScreen.CreateProfileWithCampaign(unlockedByDefault[0].Campaign)) {
						return;
					}
				}
			}
		}
		Debug.Log("Application.LoadLevel(MainMenu);");
		Application.LoadLevel("MainMenu");
	}

	public static bool IsSceneLoaded()
	{
		// True only when no target is pending (or the target is already loaded) and no second
		// scene is queued or held.
		return (string.IsNullOrEmpty(SceneToLoad) || SceneToLoad == Application.loadedLevelName) && Level2LoadProgress == null && string.IsNullOrEmpty(SceneToLoad2
		);
	}
}
