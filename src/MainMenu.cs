/*
 * Runs the game's main menu as a state machine with two kinds of screen. SetState animates away
 * the current NGUI buttons and builds a new set for the chosen MainMenuState. OnGUI draws the
 * IMGUI screens (quality, login, register, progress, admin, backup list) from the same state field
 * every frame. Start wires up resizing, the button panel, language selector and logo, then starts
 * the integration service with this object as its callback and picks Main or Initialization from
 * its readiness. Login and registration are asynchronous: service callbacks only set flags, which
 * Process polls each GUI frame to decide the next state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Implements IntegrationCallback so the integration service can report login, connection, payment,
/// backup and friend events back to the menu.
/// </summary>
public class MainMenu : Script, IntegrationCallback
{
    public AudioClip clickSound;
    public ProjectConfig ProjectConfig;
    public MainMenuButtonPanel ButtonPanelPrefab;
    public GameObject StartLogo;
    public GUISkin DefaultSkin;
    public LanguageSelectorSmall LanguageSelectorPrefab;
    public GameObject campaignSelectionScreenPrefab;
    public AdditiveLoader AdditiveLoader;
    /// <summary>
    /// Registered with PrefabLibrary during Start.
    /// </summary>
    public List<PrefabConfig> prefabConfig;
    public FriendList friendListPrefab;

    /// <summary>
    /// Overwritten by TranslateStrings: index 0 is always Race.None, followed by
    /// GlobalSetup.AllowedRaces.
    /// </summary>
    [SerializeField]
    public List<Race> AllowedRaces;
    /// <summary>
    /// Parallel to AllowedRaces by index and used as the labels of the computer race grid, so both
    /// lists must be rebuilt together.
    /// </summary>
    [SerializeField]
    public String[] AllowedRacesString;

    /// <summary>
    /// Some states get NGUI buttons in SetState, others are drawn only by OnGuiMenu, and
    /// Initialization, Loading and LeaveFeedback draw nothing in this class.
    /// </summary>
    public enum MainMenuState
    {
        Main,
        Tests,
        Initialization,
        Loading,
        Options,
        Admin,
        Quality,
        CreateProfileAndSelectCampaign,
        Profile,
        Skirmish,
        Register,
        Login,
        LoginIncorrect,
        RegisterProcess,
        LoginProcess,
        Singleplayer,
        LeaveFeedback,
        SaveBackupList,
        ResetCampaign,
    }

    [NonSerialized]
    internal GameObject startLogoObject;
    [NonSerialized]
    internal MainMenuButtonPanel buttonPanel;
    [NonSerialized]
    internal PrefsInt selectedDifficulty;
    [NonSerialized]
    internal PrefsInt selectedComputerRace;

    [NonSerialized]
    internal Dictionary<MultiplayerKind, string[]> LocalizedScenes;

    private CampaignSelectionScreen campaignSelectionScreen;
    private LanguageSelectorSmall LanguageSelector;

    /// <summary>
    /// Buttons of the current state in the order they were added; AddButton lays them out from this
    /// order and DeleteButtons empties it.
    /// </summary>
    private List<Transform> buttons = new List<Transform>();

    /// <summary>
    /// Read by OnGuiMenu to choose the IMGUI screen and by Update to decide whether escape returns
    /// to Main or asks to quit.
    /// </summary>
    private MainMenuState state;
    string password = string.Empty;
    private string repeatPassword = string.Empty;
    private string playerName = string.Empty;
    /// <summary>
    /// Latched by Update when the back button is pressed and cleared either by Update itself or by
    /// Escape().
    /// </summary>
    bool escape = false;

    private bool autodetectQuality = false;
    private int selectedQualityButton;

    private Race computerRace;

    /// <summary>
    /// Set by the Login/Register callbacks or by RegisterError and polled by Process; both are
    /// reset before each request starts.
    /// </summary>
    private bool registrationFailed;
    private bool registrationSucceeded;
    private string registrationError;

    private string[] DifficultyStrings;
    private List<DifficultyLevel> difficultyLevels;
    private string loginMessage;

    private string[] LocalizedQualityNames;

    private bool AdditiveLoaded;

    /// <summary>
    /// Static so a request to show this button that arrives before any menu or button panel exists
    /// is replayed in Start.
    /// </summary>
    static bool gameCircleButtonEnabled;
    static Action clickActionSaved;
    private bool mainMenuShowed;
    private List<Quality> qualityLevels;
    /// <summary>
    /// Maps (int)Quality to its button index in qualityLevels, so LoadQuality can turn a stored
    /// level back into a selection.
    /// </summary>
    private Dictionary<int, int> qualityLevelsInversed;
    private static MainMenu instance;
    private Vector2 scroll;

    public static void SetInstance(MainMenu newInstance)
    {
        instance = newInstance;
    }

    public static MainMenu GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Order matters: the state is stored before buttons are built, so callbacks and OnGUI see the
    /// new state. Old buttons are animated out before new ones are added, and ShowButtons animates
    /// only the new ones. Calling it with the current state rebuilds that screen, which Logout and
    /// the F2 shortcut rely on.
    /// </summary>
    public void SetState(MainMenuState newState)
    {
        StatisticCollector.GenericEvent("main_menu_" + newState, true);
        state = newState;
        DeleteButtons();
        switch (newState)
        {
            case MainMenuState.Main:
                ShowFriendsPanel();

                if (Session.IntegrationServiceExists())
                {
                    Session.IntegrationService.paymentService.OnEnteredMenu();
                }

                // Refreshes the panel's login buttons so they match the integration service's
                // current login.
                if (buttonPanel != null) buttonPanel.SyncLoginButtons();

                // Clears the loaded player so that Singleplayer loads the save again rather than
                // reusing an old one.
                Session.sessionPlayer = null;

                mainMenuShowed = true;

                // The only call here that passes bigButton as true.
                AddButton("Singleplayer", Singleplayer, 1f, true);

                AddButton("Skirmish", GuiBase.ShowSkirmishPopup);

                if (!PartnerSetup.CurrentPartnerConfig.MultiplayerDisabled)
                    AddButton("Multiplayer", GuiBase.ShowMultiplayerMenuPopup);

                if (PartnerSetup.CurrentPartnerConfig.ProfilesEnabled)
                    AddButton("Profile", () => SetState(MainMenuState.Profile));

                if (GlobalSetup.Cheats)
                    AddButton("AdminPage", () => SetState(MainMenuState.Admin));

                if (GlobalSetup.ProjectConfig.HasFlag(BuildFlags.ChinaServer))
                    AddButton("QuickChargeButton", () => GuiBase.OpenPaymentWindow(null));

                if (PartnerSetup.CurrentPartnerConfig.GiftCardEnabled)
                    AddButton("GiftCardButton", () => GuiBase.GiftCardPopup(null));

                AddButton("Quit", Quit);

                break;
            case MainMenuState.Skirmish:
                // Skirmish has no buttons of its own; it starts a fresh LevelConfig and raises
                // network asset priority for the match to come.
                Session.CurrentLevel = new LevelConfig();
                AssetBundleLoader.SetHighPriority(Pack.Network);
                break;
            case MainMenuState.Tests:
                AssetBundleLoader.SetHighPriority(Pack.Network);
                AddButton("Benchmark", () => LoadScene("Benchmark2"));
                AddButton("AllUnits", () => LoadScene("AllUnits"));
                AddButton("BotWars", () => LoadScene("BotWars2"));
                AddButton("Stability", () => LoadScene("StabilityTest"));
                AddButton("RAM", () => LoadScene("RamTest"));
                AddButton("Demo", () => LoadScene("Demo"));
                AddButton("Logs", () => {
                    Debug.Log("GlobalSetup.DeviceID: " + GlobalSetup.DeviceID);
                    Session.IntegrationService.saveTransactions.LogTransactions();
                });
                AddButton("Back", () => SetState(MainMenuState.Options));
                break;
            case MainMenuState.Options:
                // Counts entries into Options over this object's lifetime. It is never reset here,
                // so from the tenth entry on every entry calls EnableDeveloper again.
                optionsEnterCount++;
                if (optionsEnterCount >= 10)
                    GlobalSetup.EnableDeveloper();
                AddButton("Quality", () => SetState(MainMenuState.Quality));

                if (PartnerSetup.CurrentPartnerConfig.KeyOptionsEnabled)
                    AddButton("Key bindings", GuiBase.ShowKeyboardSettingsPopup);

                // Appears only once developer mode is on, for example after ten Options visits or
                // the F2 shortcut in Update.
                if (GlobalSetup.Developer)
                    AddButton("Tests", () => SetState(MainMenuState.Tests));
                if (GlobalSetup.Cheats)
                    AddButton("Get Rubies", CheatsRubies);
                AddButton("Reset profile", ResetProfile);

                bool hasIntro = !GlobalSetup.ProjectConfig.HasFlag(BuildFlags.HideComix);
                bool hasDevelopers = !GlobalSetup.ProjectConfig.HasFlag(BuildFlags.HideStarring);

                if (hasIntro) AddButton("Intro", () => LoadScene("Loader"));

                if (hasDevelopers) AddButton("Starring", () => LoadScene("StarringComixScene"));

                AddButton("Back", () => SetState(MainMenuState.Main));
                break;
            case MainMenuState.Quality:
                LoadQuality();
                break;
            case MainMenuState.Singleplayer:
                // The campaign screen is created at most once; each of these three states then
                // selects one mode on it.
                ShowCampaignSelectionScreen();
                campaignSelectionScreen.StartSingleplayer();
                break;
            case MainMenuState.CreateProfileAndSelectCampaign:
                ShowCampaignSelectionScreen();
                campaignSelectionScreen.CreateProfileAndSelectCampaign();
                break;
            case MainMenuState.ResetCampaign:
                ShowCampaignSelectionScreen();
                campaignSelectionScreen.ResetCampaign();
                break;
            case MainMenuState.Profile:
                // Register and Login are offered only when the service is authorized but not
                // logged in; otherwise SwitchAccount leads to the same login screen. Each clears
                // loginMessage so no stale failure text shows.
                if (!Session.IntegrationService.IsLoggedIn() && Session.IntegrationService.IsAuthorized())
                {
                    AddButton("Register", () => SetState(MainMenuState.Register));
                    AddButton("Login", () =>
                    {
                        loginMessage = string.Empty;
                        SetState(MainMenuState.Login);
                    });
                }
                else
                {
                    AddButton("SwitchAccount", () =>
                    {
                        loginMessage = string.Empty;
                        SetState(MainMenuState.Login);
                    });
                }

                if (GlobalSetup.Developer)
                {
                    AddButton("Reset profile", ResetProfile);
                    AddButton("Restore old save", () => SetState(MainMenuState.SaveBackupList));
                }

                if (Session.IntegrationService.HasCredintials())
                {
                    AddButton("Logout", Logout);
                }

                AddButton("Back", () => SetState(MainMenuState.Main));
                break;
            case MainMenuState.LeaveFeedback:
                break;
            case MainMenuState.SaveBackupList:
                break;
        }
        // In states without buttons (the IMGUI ones) the list is empty and this does nothing.
        ShowButtons();
    }

    /// <summary>
    /// Ignored while a popup is shown. After confirmation, if an integration service exists, it
    /// turns off the lives notification and quits only when OnAppQuit returns true; without a
    /// service it quits at once.
    /// </summary>
    void Quit()
    {
        if (IngamePopup.PopupsShown())
        {
            return;
        }
        GuiBase.ConfirmPopup(Localization.Get("AreYouSureExitMainMenuDescr"), Localization.Get("AreYouSureExitButton"), () =>
        {
            if (Session.IntegrationServiceExists())
            {
                Session.IntegrationService.NotifyWhenLivesFull(false);
                if (Session.IntegrationService.OnAppQuit())
                {
                    Application.Quit();
                }
            }
            else
            {
                Application.Quit();
            }
        });
    }

    void CheatsRubies()
    {
        
    }

    /// <summary>
    /// Draws a localized IMGUI button and plays the click sound when pressed, so an AudioSource
    /// must sit on this GameObject.
    /// </summary>
    bool Button(string text)
    {
        if (GUILayout.Button(Localization.Get(text)))
        {
            GetComponent<AudioSource>().PlayOneShot(clickSound);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pushes out any statistics events still buffered when the menu is disabled.
    /// </summary>
    void OnDisable()
    {
        StatisticCollector.Flush();
    }

    /// <summary>
    /// Assigned to ScreenManager.onScreenSizeChanged in Start; both arguments are ignored, and it
    /// only recomputes the GUI scale and syncs the language selector.
    /// </summary>
    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        GuiBase.UpdateResizeKoef(false);
        SyncFullScreen();
    }

    /// <summary>
    /// Registers the static instance before Start runs, so other objects can find the menu early.
    /// </summary>
    void Awake()
    {
        SetInstance(this);
    }

    void OnDestroy()
    {
        // Clears the instance only if it still points here, so destroying an old menu leaves a
        // newer one registered.
        if(GetInstance() == this)
            SetInstance(null);
    }

    /// <summary>
    /// Order matters. The project config is set before anything reads GlobalSetup.ProjectConfig.
    /// The UI root is ensured before children are added to PanelCenter. The button panel exists
    /// before SetState, because AddButton uses it. TranslateStrings runs last to fill the lists the
    /// menus index into.
    /// </summary>
    void Start()
    {
        if (GoogleAnalytics.instance != null) GoogleAnalytics.instance.LogScreen("MainMenu");

        QualityDetection.AutoChooseQualityLevel();

        GlobalSetup.SetProjectConfig(ProjectConfig);

        PrefabLibrary.Add(prefabConfig);

        Music.Play(MusicTrackKind.HumanSmallest, false);
        StatisticCollector.Init();
        StatisticCollector.GenericEvent("main_menu_start", true);

        QualitySettings.antiAliasing = 4;

        SdUtils.ResetTimeScale();

        Session.GameType = GameType.None;
        Session.CurrentLevel = null;
        Session.sessionPlayer = null;

        ScreenManager sm = GetComponent<ScreenManager>();
        sm.onScreenSizeChanged = ResizeScreen;
        GuiBase.CheckOrAddUIRoot();
        sm.ResizeScreen();
        // Must be created before the SetState call below; AddButton reads buttonPanel without a
        // null check.
        GameObject panel = NGUITools.AddChild(GuiBase.PanelCenter, ButtonPanelPrefab.gameObject);
        buttonPanel = panel.GetComponent<MainMenuButtonPanel>();
        buttonPanel.mainMenu = this;
        if (gameCircleButtonEnabled)
            buttonPanel.EnableGameCircleButtonRaw(clickActionSaved);
        Session.IntegrationService.StartSystem(this);
        SetState(Session.IntegrationService.Ready ? MainMenuState.Main : MainMenuState.Initialization);
        // Preferences load at once only when the service is ready or a client uid is already
        // known; otherwise OnConnectionFailed or OnAuthorizationSuccessSaveReady loads them later.
        if (Session.IntegrationService.Ready || !string.IsNullOrEmpty(Session.IntegrationService.GetClientUid()))
            LoadPrefs();
        Session.lastPlayedCampaign = Campaign.None;

        LanguageSelector = NGUITools.AddChild(GuiBase.PanelCenter, LanguageSelectorPrefab.gameObject).GetComponent<LanguageSelectorSmall>();
        LanguageSelector.SetLanguageAction(TranslateStrings);
        LanguageSelector.SetMainMenu();

        startLogoObject = NGUITools.AddChild(GuiBase.PanelCenter, StartLogo).gameObject;


        // The additive scene is loaded at most once per menu object.
        if (!AdditiveLoaded)
        {
            AdditiveLoaded = true;
            AdditiveLoader.LoadScene("MainMenuAdditive");
        }
        // Also registered above as the language-change action, so every localized array is rebuilt
        // when the language switches.
        TranslateStrings();
    }

    /// <summary>
    /// Stores the action in static fields so a later Start can apply it, and applies it immediately
    /// when a live menu with a panel exists.
    /// </summary>
    internal static void EnableGameCircleButton(Action clickAction)
    {
        gameCircleButtonEnabled = true;
        clickActionSaved = clickAction;
        if (GetInstance() != null && GetInstance().buttonPanel != null)
            GetInstance().buttonPanel.EnableGameCircleButtonRaw(clickAction);
    }

    private void SyncFullScreen()
    {
        if (LanguageSelector != null) LanguageSelector.SyncFullScreen();
    }

    /// <summary>
    /// Creates the campaign screen under the popup panel once, playing its entrance animation only
    /// then; later calls reuse it.
    /// </summary>
    private void ShowCampaignSelectionScreen()
    {
        if (campaignSelectionScreen == null)
        {
            campaignSelectionScreen = NGUITools.AddChild(GuiBase.PopupPanel, campaignSelectionScreenPrefab).GetComponent<CampaignSelectionScreen>();
            campaignSelectionScreen.StartAnimation();
        }
    }

    /// <summary>
    /// Called every OnGUI; only the states listed here draw IMGUI content.
    /// </summary>
    void OnGuiMenu()
    {
        switch (state)
        {
            case MainMenuState.Quality:
                QualityMenu();
                break;
            case MainMenuState.Register:
                RegisterMenu();
                break;
            case MainMenuState.Login:
            case MainMenuState.LoginIncorrect:
                LoginMenu();
                break;
            case MainMenuState.Options:
                if (GlobalSetup.Developer)
                {
                    GUILayout.Label(string.Format(Localization.Get("GameVersion"), GlobalSetup.GameVersion, 23, GlobalSetup.NetworkProtocolVersion, PartnerSetup.Partner, GlobalSetup.Cheats ? Localization.Get("CheatsOn") : string.Empty, GlobalSetup.ProjectConfig.BuildDate, GlobalSetup.ProjectConfig.LastBuildMachine, GlobalSetup.ProjectConfig.LastBuildUser, GlobalSetup.ProjectConfig.BuildConfig));

                    GUILayout.Label(GlobalSetup.LobbyServerAddress);

                    // Cheat shortcut: loads the save, generates all artifacts, adds gold, sets
                    // Insane difficulty, completes every level of the current campaign, then saves
                    // to the server and locally.
                    if (GlobalSetup.Cheats && GUILayout.Button("CHEATS"))
                    {
                        Session.sessionPlayer = Session.LoadSave(false);
                        EquipRandomItem.GenerateAllArtifacts();
                        Session.sessionPlayer.AddGold(10000000);
                        Session.sessionPlayer.NotifyGoldAndRubies();
                        Session.sessionPlayer.DifficultyLevel = DifficultyLevel.Insane;
                        foreach (var level in Session.CurrentCampaignConfig.Levels)
                        {
                            Session.sessionPlayer.CompleteLevel(level);
                        }
                        Session.SaveToServer(false, true, true);
                        Session.ShowFinalComix();
                        Session.SoftSave();
                    }
 
                }
                else GUILayout.Label(string.Format(Localization.Get("GameVersionShort"), GlobalSetup.GameVersion, GlobalSetup.ProjectConfig.BuildDate), GlobalSetup.ProjectConfig.BuildConfig);
                break;
            case MainMenuState.Profile:
                if (PlayerPrefs.GetInt(ItemType.premium_account.ToString(), 0) != 0)
                    GUILayout.Label("Premium Account");
                break;
            case MainMenuState.RegisterProcess:
                Process("registering", MainMenuState.Profile, MainMenuState.Register);
                break;
            case MainMenuState.LoginProcess:
                Process("LoggingIn", MainMenuState.Profile, MainMenuState.Main);
                break;
            case MainMenuState.Admin:
                AdminMenu();
                break;
            case MainMenuState.SaveBackupList:
                scroll=GUILayout.BeginScrollView(scroll);
                GUILayout.BeginVertical();
                // Each backup button is labelled with the date string stored in PlayerPrefs under
                // that backup's save-file key; restoring one returns to Main.
                foreach (var saveBackup in SessionPlayer.GetSaveBackups())
                {
                    var key = SessionPlayer.SaveFileName(saveBackup, SessionPlayer.RWMode.Read);
                    var date = PlayerPrefs.GetString(key);
                    var local_backupFileName = saveBackup;
                    if (GUILayout.Button(date))
                    {
                        SessionPlayer.RestoreBackup(local_backupFileName);
                        SetState(MainMenuState.Main);
                    }
                }
                if (GUILayout.Button(Localization.Get("Back")))
                {
                    SetState(MainMenuState.Main);
                }
                GUILayout.EndVertical();
                GUILayout.EndScrollView();
                break;
        }
    }

    void AdminMenu()
    {
        // The action passed to Menu.Begin returns to Profile when the window is closed.
        Menu.Begin("AdminPage", 5, 400, 0, () => SetState(MainMenuState.Profile));
        GUILayout.BeginHorizontal();

        GUILayout.Label(Localization.Get("VKUser"));
        
        GUILayout.EndHorizontal();
        GUILayout.Space(30);
        GUILayout.BeginHorizontal();
        if (Button("Cancel"))
        {
            SetState(MainMenuState.Profile);
        }

        GUILayout.EndHorizontal();

        Menu.End();
    }

    int optionsEnterCount = 0;

    /// <summary>
    /// Clears local cheat flags, logs out, then rebuilds the current state so buttons that depend
    /// on login are evaluated again.
    /// </summary>
    internal void Logout()
    {
        PintHelper.ClearHacking();
        Session.IntegrationService.Logout();
         SetState(state);
    }

    /// <summary>
    /// After confirmation, writes a default save for the first campaign that is unlocked by
    /// default, drops the in-memory player and save, and opens profile creation.
    /// </summary>
    void ResetProfile()
    {
        GuiBase.ConfirmPopup(Localization.Get("AreYouSureToResetProfile"), Localization.Get("SureToResetProfile"), () =>
        {
            PintHelper.ClearHacking();
            CampaignConfig defaultCampaignConfig = null;
            foreach (var unlockedByDefaultCampaign in CampaignSetup.GetUnlockedByDefaultCampaigns())
            {
                defaultCampaignConfig = unlockedByDefaultCampaign;
                break;
            }
            SessionPlayer defaultSave = SessionPlayer.CreateDefaultSave(defaultCampaignConfig.Campaign);
            defaultSave.SaveProgress(true, true, true, false, true);

            Session.sessionPlayer = null;
            Session.Save = null;
            CreateProfile();
        });
    }

    internal void MultiplayerMenu()
    {
        ShowFriendsPanel();
    }

    void CreateProfile()
    {
        SetState(MainMenuState.CreateProfileAndSelectCampaign);
    }

    /// <summary>
    /// Each button slides up from y = 0 to its laid-out position and fades in over 0.2 s, staggered
    /// by 0.08 s per index; the fourth button (i = 3) starts at 0.24 s.
    /// </summary>
    void ShowButtons()
    {
        int i = 0;
        foreach (Transform t in buttons)
        {
            TweenPosition tweenPos = TweenPosition.Begin(t.gameObject, 0.2f, t.localPosition);
            tweenPos.delay = 0.08f * i;
            tweenPos.method = UITweener.Method.EaseOut;
            tweenPos.from = new Vector3(t.localPosition.x, 0f, t.localPosition.z);

            UISprite sprite = t.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.alpha = 0f;
            }

            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.alpha = 0f;
            }

            XmlPanel xmlPanel = t.GetComponent<XmlPanel>();
            if (xmlPanel != null) xmlPanel.alpha = 0f;

            TweenAlpha ta = TweenAlpha.Begin(t.gameObject, 0.2f, 1f);
            ta.delay = 0.08f * i;
            ta.from = 0f;
            i++;
        }
    }

    /// <summary>
    /// Hides the panel's loading indicator, registers the click callback, localizes the label, then
    /// re-lays out every button.
    /// </summary>
    void AddButton(string name, Action callback, float scale = 1f, bool bigButton = false)
    {
        buttonPanel.HideLoading();
        Transform b = null;
        if (bigButton)
            b = buttonPanel.AddButton();
        else
            b = buttonPanel.AddBigButton();
        var bg = b.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
        bg.width = bg.width * (int)scale;
        buttons.Add(b);
        // Assigns onClick instead of adding to it, so a button has exactly one handler.
        UIEventListener.Get(b.gameObject).onClick = (GameObject go) => callback();
        UIUtils.Localize(b, name);

        // Every button is repositioned on each call using the new button's collider height. The
        // first button added ends up highest: with height 60 and three buttons, y is 64*3+20 =
        // 212, then 148, then 84.
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].localPosition =
                new Vector3(0f, (b.GetComponent<BoxCollider>().size.y + 4) * (buttons.Count - i) + 20, -2f);
        }
    }

    /// <summary>
    /// Old buttons move back 100 in z, shrink to half size and fade out over 0.3 s, then each is
    /// destroyed when its fade finishes. The list is cleared at once so new buttons can be added
    /// while the old ones still animate.
    /// </summary>
    void DeleteButtons()
    {
        foreach (Transform t in buttons)
        {
            TweenPosition tp = TweenPosition.Begin(t.gameObject, 0.3f, t.localPosition + new Vector3(0f, 0f, 100f));
            tp.delay = 0;
            TweenScale.Begin(t.gameObject, 0.3f, new Vector2(0.5f, 0.5f));
            TweenAlpha ta = TweenAlpha.Begin(t.gameObject, 0.3f, 0f);
            ta.delay = 0f;
            EventDelegate.Set(ta.onFinished, () =>
            {
                Destroy(ta.gameObject);
            });
        }
        buttons.Clear();
    }

    /// <summary>
    /// Switching to Loading clears the buttons before the scene load begins.
    /// </summary>
    void LoadScene(String scene)
    {
        SetState(MainMenuState.Loading);
        Session.LoadScene(scene, false, null);
    }

    /// <summary>
    /// A save that throws while loading is shown in a message box and treated like a missing save,
    /// which leads to profile creation; a loaded save becomes the session player and opens the
    /// campaign screen.
    /// </summary>
    public void Singleplayer()
    {
        SessionPlayer save = null;
        try
        {
            save = Session.LoadSave(true);
            Session.sessionPlayer = save;
        }
        catch (Exception e)
        {
            Session.ShowMessageBox(e.ToString());
        }

        if (save == null)
        {
            CreateProfile();
        }
        else
        {
            SetState(MainMenuState.Singleplayer);
        }
    }

    /// <summary>
    /// Draws nothing while an in-game popup is shown. Otherwise it applies the skin and scaling
    /// matrix, shows the email of a pending payment auth request, prints session errors, then draws
    /// the current state's menu.
    /// </summary>
    void OnGUI()
    {
        if(IngamePopup.PopupsShown())
        {
            return;
        }
        GUI.skin = DefaultSkin;
        GuiBase.SetGuiMatrix();
        GUILayout.BeginVertical();
        if (Session.IntegrationServiceExists() && Session.PaymentServiceExists())
        {
            AuthRequest authRequest = Session.IntegrationService.PaymentService.GetAuthRequest();
            if (authRequest != null)
            {
                GUILayout.Label(authRequest.email);
            }
        }

        Session.PrintErrors();

        OnGuiMenu();
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Validation failures go through RegisterError into LoginProcess with the failed flag set, so
    /// Process shows the message and a Back button that leads to Main.
    /// </summary>
    private void LoginMenu()
    {
        Menu.Begin("LoginMenu", 5, 400, 0, CancelLoginMenu);
        GUILayout.BeginHorizontal();
        GUILayout.Label(loginMessage);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("EnterEmail"));

        playerName = GUILayout.TextField(playerName);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("Password"));
        password = GUILayout.PasswordField(password, '*');
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (Button("Login"))
        {
            if (!IsValidLogin(playerName))
            {
                RegisterError("Login is empty", MainMenuState.LoginProcess);
            }
            else if (password.Length < 1)
            {
                RegisterError("Password is empty", MainMenuState.LoginProcess);
            }
            else
            {
                // The flags are reset before Login is called, so a callback that fires during the
                // call is not overwritten.
                SetState(MainMenuState.LoginProcess);
                registrationFailed = false;
                registrationSucceeded = false;
                Session.IntegrationService.Login(playerName, password, ()=>
                {
                    registrationSucceeded = true;
                }, (s) => {
                    registrationFailed = true;
                    registrationError = s;
                });
            }
        }

        if (Button("Cancel"))
        {
            // In LoginIncorrect, Cancel starts a login with empty credentials and returns to
            // Initialization to wait for the service.
            if (state == MainMenuState.LoginIncorrect)
            {
                Session.IntegrationService.Login("", "", () =>
                {
                    registrationSucceeded = true;
                }, (s) => {
                    registrationFailed = true;
                    registrationError = s;
                });
                SetState(MainMenuState.Initialization);
            }
            else
            {
                CancelLoginMenu();
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.Space(30);

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("RegisterIfHasNoLogin"));
        if (GUILayout.Button(Localization.Get("Register")))
        {
            SetState(MainMenuState.Register);
        }
        GUILayout.EndHorizontal();
        Menu.End();
    }

    /// <summary>
    /// With no current auth, it logs out and goes back to Initialization; otherwise it returns to
    /// the Profile screen.
    /// </summary>
    private void CancelLoginMenu()
    {
        if (Session.IntegrationService.CurrentAuth == null)
        {
            Session.IntegrationService.Logout();
            SetState(MainMenuState.Initialization);
        }
        else
        {
            SetState(MainMenuState.Profile);
        }
    }

    /// <summary>
    /// Polled every OnGUI frame. Success switches to the success state; failure shows the error
    /// with Back; otherwise a waiting text with Cancel is shown. Cancel only changes state and does
    /// not stop the request, whose callbacks may still set the flags.
    /// </summary>
    private void Process(string caption, MainMenuState success, MainMenuState fail)
    {
        Menu.Begin(caption, 6, 400, 0, () => SetState(fail));
        if (registrationSucceeded)
        {
            SetState(success);
        }
        else if (registrationFailed)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(registrationError);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (Button("Back"))
            {
                SetState(fail);
            }
            GUILayout.EndHorizontal();
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(Localization.Get("WaitForRegister"));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (Button("Cancel"))
            {
                SetState(fail);
            }
            GUILayout.EndHorizontal();
        }
        Menu.End();
    }

    /// <summary>
    /// Checks run in order: matching passwords, non-empty password, then email shape. The first
    /// failure is reported through Process in RegisterProcess, and its Back returns to Register.
    /// </summary>
    private void RegisterMenu()
    {
        Menu.Begin("RegisterMenu", 5, 400, 0, () => SetState(MainMenuState.Profile));
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("EnterEmail"));
        playerName = GUILayout.TextArea(playerName);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("Password"));
        password = GUILayout.PasswordField(password, '*');
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("RetypePassword"));
        repeatPassword = GUILayout.PasswordField(repeatPassword, '*');
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (Button("Register"))
        {
            if (password != repeatPassword)
            {
                RegisterError("Password do not match", MainMenuState.RegisterProcess);
            }
            else if (password.Length < 1)
            {
                RegisterError("Password is too small (min 1)", MainMenuState.RegisterProcess);
            }
            else if (!IsValidLogin(playerName))
            {
                RegisterError("Illegal email", MainMenuState.RegisterProcess);
            }
            else
            {
                SetState(MainMenuState.RegisterProcess);
                registrationFailed = false;
                registrationSucceeded = false;
                Session.IntegrationService.Register(playerName, password, () =>
                {
                    registrationSucceeded = true;
                }, (s) => {
                    registrationFailed = true;
                    registrationError = s;
                });
            }
        }

        if (Button("Cancel"))
        {
            SetState(MainMenuState.Profile);
        }

        GUILayout.EndHorizontal();

        GUILayout.Space(30);

        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("LoginIfHasLogin"));
        if (GUILayout.Button(Localization.Get("Login")))
        {
            SetState(MainMenuState.Login);
        }
        GUILayout.EndHorizontal();
        Menu.End();
    }

    /// <summary>
    /// At least three characters and an '@' anywhere: "a@b" passes, "ab@" passes, "abc" fails.
    /// </summary>
    bool IsValidLogin(string playerName)
    {
        return playerName.Length >= 3 && playerName.Contains("@");
    }

    /// <summary>
    /// Marks failure before switching state, so the next Process frame shows this message instead
    /// of the waiting text.
    /// </summary>
    void RegisterError(string s, MainMenuState newState)
    {
        registrationFailed = true;
        registrationError = s;
        Session.LogWarning(s);
        SetState(newState);
    }

    /// <summary>
    /// A two-column grid whose result is clamped to a valid index and persisted. Index 0 is
    /// Race.None, which StartSkirmish replaces with a random race. TranslateStrings and LoadPrefs
    /// must have run first.
    /// </summary>
    public Race ComputerMenu()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(Localization.Get("ComputerRace"));
        selectedComputerRace.SetValue(Mathf.Clamp(GUILayout.SelectionGrid(selectedComputerRace, AllowedRacesString, 2), 0, AllowedRaces.Count - 1));

        computerRace = AllowedRaces[selectedComputerRace];
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        return computerRace;
    }

    /// <summary>
    /// A four-column grid over difficultyLevels, which excludes Auto. The clamped index is
    /// persisted and its level is also written to Session.SelectedDifficultyLevel.
    /// </summary>
    DifficultyLevel DifficultyMenu()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get("Difficulty"));
        selectedDifficulty.SetValue(Mathf.Clamp(GUILayout.SelectionGrid(selectedDifficulty, DifficultyStrings, 4), 0, difficultyLevels.Count - 1));
        Session.SelectedDifficultyLevel = difficultyLevels[selectedDifficulty];

        GUILayout.EndHorizontal();

        return Session.SelectedDifficultyLevel;
    }

    /// <summary>
    /// Race.None for either side is replaced by a random race. The game type is set before the
    /// custom players are created, and the new LevelConfig's scene is then loaded.
    /// </summary>
    internal static void StartSkirmish(Race playerRace, Race computerRace, DifficultyLevel difficultyLevel, 
        string scene, string localName)
    {
        if (playerRace == Race.None)
            playerRace = MultiplayerSetup.GetRandomRace();
        if (computerRace == Race.None)
            computerRace = MultiplayerSetup.GetRandomRace();

        Session.GameType = GameType.Skirmish;
        The.CreateCustomPlayers();

        The.Players.CreateSkirmishPlayers(playerRace, computerRace, localName, difficultyLevel);

        Session.CurrentLevel = new LevelConfig { Scene = scene };
        Session.LoadScene(Session.CurrentLevel.Scene, false, null);
    }

    /// <summary>
    /// Only AcceptQuality saves. Cancel and back/escape return to Options and discard the toggle
    /// and selection.
    /// </summary>
    private void QualityMenu()
    {
        Menu.Begin("Quality", 10, 300, 0, () => SetState(MainMenuState.Options));

        autodetectQuality = GUILayout.Toggle(autodetectQuality, Localization.Get("AutodetectQuality"));

        selectedQualityButton = GUILayout.SelectionGrid(selectedQualityButton, LocalizedQualityNames, 1);
        GUILayout.Label(string.Empty);

        if (Button("AcceptQuality"))
        {
            SaveQuality();
            SetState(MainMenuState.Options);
        }

        if (Button("Cancel"))
        {
            SetState(MainMenuState.Options);
        }
        else if (Escape())
        {
            SetState(MainMenuState.Options);
        }
        Menu.End();
    }

    /// <summary>
    /// selectedQualityButton indexes qualityLevels, which TranslateStrings builds in the same order
    /// as LocalizedQualityNames.
    /// </summary>
    private void SaveQuality()
    {
        QualityDetection.SetAutotuneQuality(autodetectQuality);
        QualityDetection.SetQuality(qualityLevels[selectedQualityButton], false, true);
    }

    /// <summary>
    /// The stored quality is mapped back to its button index. If the stored level isn't among the
    /// allowed ones, the detected level's button is used, else the first button.
    /// </summary>
    private void LoadQuality()
    {
        autodetectQuality = QualityDetection.IsAutotuneQuality();
        Quality level = QualityDetection.LoadQualityLevel();
        int result;
        if (qualityLevelsInversed.TryGetValue((int)level, out result))
        {
            selectedQualityButton = result;
        }
        else 
        {
            qualityLevelsInversed.TryGetValue((int)QualityDetection.DetectQuality(), out selectedQualityButton);
        }
    }

    /// <summary>
    /// Reads and clears the latch, so one back press is acted on at most once.
    /// </summary>
    private bool Escape()
    {
        bool result = escape;
        escape = false;
        return result;
    }

    /// <summary>
    /// Back presses accumulate into escape. F2 with all three modifier flags enables developer mode
    /// and rebuilds the screen. Escape from any state but Main and Initialization returns to Main;
    /// in those two it opens the quit confirmation.
    /// </summary>
    void Update()
    {
        escape = escape || Utils.BackButtonWasPressed();

        if (Utils.GetKeyDown(KeyCode.F2, true, true, true))
        {
            GlobalSetup.EnableDeveloper();
            SetState(state);
        }
         
        if (escape)
        {
            escape = false;

            if (state != MainMenuState.Main && state != MainMenuState.Initialization)
            {
                SetState(MainMenuState.Main);
            }
            else
            {
                Quit();
            }
        }
        // The GUI prefab manager is driven from here each frame.
        GuiBase.GuiPrefabs.ManualUpdate();
    }

    /// <summary>
    /// Re-enables the component, returns to Main and drops the current level.
    /// </summary>
    public void Enable()
    {
        Debug.Log("MainMenu.Enable " + this);
        enabled = true;
        SetState(MainMenuState.Main);
        Session.CurrentLevel = null;
    }

    /// <summary>
    /// Rebuilds every localized array and its parallel value list; it runs in Start and on each
    /// language change.
    /// </summary>
    private void TranslateStrings()
    {
        List<String> a = new List<string>();

        difficultyLevels = new List<DifficultyLevel>();

        foreach (DifficultyLevel d in Enum.GetValues(typeof(DifficultyLevel)))
        {
            // Auto is left out, so difficultyLevels and DifficultyStrings stay parallel and hold
            // only levels the player can pick.
            if (d == DifficultyLevel.Auto) continue;
            a.Add(Localization.Get(d.ToString()));
            difficultyLevels.Add(d); 
        }

        DifficultyStrings = a.ToArray();

        AllowedRaces = new List<Race> { Race.None };
        AllowedRaces.AddRange(GlobalSetup.AllowedRaces);

        List<string> ar = new List<string> ();
        foreach (Race r in AllowedRaces)
        {
            ar.Add(Types.RaceString(r));
        }
        AllowedRacesString = ar.ToArray();

        LocalizedScenes = new Dictionary<MultiplayerKind, string[]>();
        foreach (var scenePair in MultiplayerSetup.ScenesSets)
        {
            var sceneNames = new List<String>();
            foreach (var sceneKey in scenePair.Value)
            {
                sceneNames.Add(Localization.Get(sceneKey));
            }
            var localizedSet = sceneNames.ToArray();
            LocalizedScenes.Add(scenePair.Key, localizedSet);
        }

        var localizedQualityList = new List<string>();
        qualityLevels = new List<Quality>();
        qualityLevelsInversed = new Dictionary<int, int>();
        foreach (Quality quality in QualityDetection.GetAllowedQualityLevels())
        {
            // The index is stored before the Add, so it equals the new element's position: the
            // third allowed quality maps to 2. If a quality appears twice, its last index wins.
            qualityLevelsInversed[(int)quality] = qualityLevels.Count;
            qualityLevels.Add(quality);
            localizedQualityList.Add(QualityDetection.Localize(quality));
        }

        LocalizedQualityNames = localizedQualityList.ToArray();

    }

    /// <summary>
    /// Shows the localized message in a box and as the login screen's header, then opens Login.
    /// </summary>
    public void OnLoginFailed(string message)
    {
        Session.ShowMessageBox(Localization.Get(message));
        loginMessage = Localization.Get(message);
        SetState(MainMenuState.Login);
    }



    /// <summary>
    /// Only before the menu has ever reached Main does a failed connection fall back to offline:
    /// preferences load and Main opens.
    /// </summary>
    public void OnConnectionFailed(string errorMesssage)
    {
        Debug.LogWarning(errorMesssage);
        if (!mainMenuShowed)
        {
            LoadPrefs();
            SetState(MainMenuState.Main);
        }
    }


    /// <summary>
    /// Runs only until Main has been shown once. It loads prefs, opens Main and friends, shows
    /// gifts, loads the save, queues the game-start offer and shows any login message.
    /// </summary>
    public void OnAuthorizationSuccessSaveReady()
    {
        if (!mainMenuShowed)
        {
            LoadPrefs();
            SetState(MainMenuState.Main);
            ShowFriendsPanel();
            Session.IntegrationService.ShowGiftsAndBonusesPopup(null);
            Session.LoadSave(false);
            GuiBase.AddPopupQueue(() => GuiBase.ShowSpecialOffer(OfferEvent.GameStart));

            if (!string.IsNullOrEmpty(Session.IntegrationService.LoginData.message))
            {
                GuiBase.MessagePopup(Session.IntegrationService.LoginData.message);
            }

            if (Application.isEditor)
            {
                Session.IntegrationService.PaymentService.SyncFriends(Localization.Get("TestVKFriends"));
            }
        }
    }

    /// <summary>
    /// Creates the friend list once; while an instance exists, later calls do nothing.
    /// </summary>
    void ShowFriendsPanel()
    {
        if (FriendList.GetInstance() == null)
        {
            FriendList f = NGUITools.AddChild(GuiBase.PanelCenter, friendListPrefab.gameObject).GetComponent<FriendList>();
            f.SetPreChat();
        }
    }

    public void OnRubiesChanged()
    {
        GuiBase.UpdateResourceListeners();
    }


    public void OnLoadFromBackup()
    {
        SetState(MainMenuState.SaveBackupList);
    }

    /// <summary>
    /// ShowFriendsPanel runs first so the FriendList instance exists before it is enabled and
    /// maximized.
    /// </summary>
    public void OnFriendsReceived()
    {
        ShowFriendsPanel();
        FriendList.GetInstance().EnableFriends();
        FriendList.GetInstance().Maximize(true);
    }

    /// <summary>
    /// Only refreshes the friend list if one already exists.
    /// </summary>
    public void OnPaymentSystemInit()
    {
        if (FriendList.GetInstance() != null)
            FriendList.GetInstance().UpdateFriendSupported();
    }

    /// <summary>
    /// Binds the persisted selections to their PlayerPrefs keys, with Normal and None as the stored
    /// defaults.
    /// </summary>
    void LoadPrefs()
    {
        selectedDifficulty = new PrefsInt("SelectedDifficulty", (int)DifficultyLevel.Normal);
        selectedComputerRace = new PrefsInt("SelectedComputerRace", (int)Race.None);
    }
    
    /// <summary>
    /// Returns null when no menu is registered or its panel has not been created yet in Start.
    /// </summary>
    public static MainMenuButtonPanel GetButtonPanel()
    {
        var mainMenu = GetInstance();
        if (mainMenu != null && mainMenu.buttonPanel != null)
        {
            return mainMenu.buttonPanel;
        }
        return null;
    }
}
