using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static facade of the UI: the UI root and its panels, the screen size and resize factor, the
/// popups (each made under the popup panel from its prefab in Resources "ui/Popup/&lt;class&gt;"),
/// the resource listeners, short-cuts, duel notices and floating texts.
/// </summary>
public static class GuiBase {
    const string PopupPath = "ui/Popup/";
    // The UI is laid out for this height; bigger screens scale it up, smaller ones keep it at 1.
    const float ReferenceHeight = 768f;
    const float ReferenceWidth = 1024f;

    public static GuiBasePrefabs GuiPrefabs;
    public static Camera GuiCamera;
    public static Camera GuiCamera3D;
    public static ScreenManager screenManager;
    public static Action onLanguageChange;

    public static float resizeKoef = 1f;
    public static int screenWidth;
    public static int screenHeight;
    /// <summary>
    /// Fraction of the screen height under the bottom HUD panel.
    /// </summary>
    public static float mainCameraHeight;

    internal static string duelFriendUid;
    internal static string duelInvitationFriendUid;

    static LanguageSelectorSmall duelIconsPanel;
    static readonly List<IResourcesListener> resourceListeners = new List<IResourcesListener>();
    static readonly Queue<Action> popupQueue = new Queue<Action>();
    static WaitingForSharePopup shareInfoPopup;

    public static GameObject PanelCenter {
        get { return GuiPrefabs != null ? GuiPrefabs.PanelCenter : null; }
    }

    public static GameObject PanelCenterNoResize {
        get { return GuiPrefabs != null ? GuiPrefabs.PanelCenterNoResize : null; }
    }

    public static GameObject PopupPanel {
        get { return GuiPrefabs != null ? GuiPrefabs.PopupPanel : null; }
    }

    public static GameObject PopupPanelNoResize {
        get { return GuiPrefabs != null ? GuiPrefabs.PopupPanelNoResize : null; }
    }

    public static UIRoot UIRoot2D {
        get { return GuiPrefabs != null ? GuiPrefabs.uiRoot2D : null; }
    }

    public static GameObject UIRootUnity {
        get { return GuiPrefabs != null && GuiPrefabs.UIRootUnity != null ? GuiPrefabs.UIRootUnity.gameObject : null; }
    }

    public static int ScreenWidthDiv2 {
        get { return screenWidth / 2; }
    }

    public static int ScreenHeightDiv2 {
        get { return screenHeight / 2; }
    }

    public static float ScreenWidthDiv2Float {
        get { return screenWidth / 2f; }
    }

    public static float ScreenHeightDiv2Float {
        get { return screenHeight / 2f; }
    }

    /// <summary>
    /// Whether the key hints are drawn next to the buttons; kept in the player prefs.
    /// </summary>
    public static bool ShowShortcuts {
        get { return PlayerPrefs.GetInt("ShowShortcuts", 1) != 0; }
        set {
            PlayerPrefs.SetInt("ShowShortcuts", value ? 1 : 0);
            SyncShortCuts();
        }
    }

    #region UI root and screen

    /// <summary>
    /// Makes sure the scene has a UI root with its panels, from the prefab in Resources "ui/GuiBase".
    /// </summary>
    public static void CheckOrAddUIRoot() {
        if (GuiPrefabs != null) return;
        UnityEngine.Object.Instantiate(Resources.Load<GuiBasePrefabs>("ui/GuiBase").gameObject).SetActive(true);
        if (GuiPrefabs != null && GuiPrefabs.GetComponent<Ticker>() == null) {
            GuiPrefabs.gameObject.AddComponent<Ticker>();
        }
        UpdateResizeKoef();
    }

    /// <summary>
    /// Reads the screen size and sets the resize factor: the screen height over the reference
    /// height of 768, never below 1; in a battle (inGame) also at most the width over 1024, so the
    /// bottom panel fits. The UI root then spans the screen in UI units.
    /// </summary>
    public static void UpdateResizeKoef(bool inGame = false) {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        float koef = screenHeight / ReferenceHeight;
        if (inGame) koef = Mathf.Min(koef, screenWidth / ReferenceWidth);
        resizeKoef = Mathf.Max(1f, koef);
        if (UIRoot2D != null) {
            UIRoot2D.manualHeight = Mathf.RoundToInt(screenHeight / resizeKoef);
        }
    }

    /// <summary>
    /// The scale the immediate-mode GUI is drawn with (set by SetGuiMatrix).
    /// </summary>
    public static Vector3 guiScale = Vector3.one;

    /// <summary>
    /// Scales the immediate-mode GUI by the resize factor. The engine stand-in's GUI has no
    /// matrix, so the scale is kept in guiScale for the GUI to draw with.
    /// </summary>
    public static void SetGuiMatrix() {
        guiScale = new Vector3(resizeKoef, resizeKoef, 1f);
    }

    public static void TakeScreenshot() {
        if (GuiPrefabs != null) GuiPrefabs.TakeScreenshot();
    }

    #endregion

    #region Resource listeners

    public static void AddResourceListener(IResourcesListener listener) {
        if (!resourceListeners.Contains(listener)) resourceListeners.Add(listener);
    }

    public static void RemoveResourceListener(IResourcesListener listener) {
        resourceListeners.Remove(listener);
    }

    /// <summary>
    /// Every registered gold/ruby/lives display shows the current amounts again.
    /// </summary>
    public static void UpdateResourceListeners() {
        resourceListeners.RemoveAll(l => l == null);
        foreach (IResourcesListener listener in resourceListeners.ToArray()) {
            listener.UpdateResources();
        }
    }

    #endregion

    #region Short-cuts, language and duel notices

    /// <summary>
    /// The key hints of the scene, those hidden too, show the current key bindings and the
    /// ShowShortcuts choice; each keeps its own wish to show (a locked button's hint stays hidden).
    /// </summary>
    public static void SyncShortCuts() {
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
            if (root.parent != null) continue;
            foreach (ShortCutObject shortCut in root.GetComponentsInChildren<ShortCutObject>(true)) {
                shortCut.Sync();
            }
        }
    }

    public static bool ShowLanguagesPopup(Action onChange, LanguagePickerPopup prefab) {
        LanguagePickerPopup popup = CreatePopup(prefab);
        // A language button picks its language when clicked (the template it is copied from is none).
        foreach (LanguageButton button in popup.GetComponentsInChildren<LanguageButton>()) {
            if (button != popup.LangaugeButtonPrefab) UIEventListener.Get(button.gameObject).onClick = go => button.SetLanguage();
        }
        popup.onClose = onChange;
        popup.StartAnimation();
        return true;
    }

    /// <summary>
    /// The small menu that shows the duel notices; it shows those pending and hides the others.
    /// </summary>
    internal static void SetDuelIconsPanel(LanguageSelectorSmall panel) {
        duelIconsPanel = panel;
        panel.SetDuelFriendUid(duelFriendUid);
        panel.SetDuelInvitationFriendUid(duelInvitationFriendUid);
    }

    /// <summary>
    /// The friend this player waits on for a duel (null: none); the small menu shows its notice.
    /// </summary>
    public static void SetDuelFriendUid(string uid) {
        duelFriendUid = uid;
        if (duelIconsPanel != null) duelIconsPanel.SetDuelFriendUid(uid);
    }

    public static void SetDuelInvitationFriendUid(string uid) {
        duelInvitationFriendUid = uid;
        if (duelIconsPanel != null) duelIconsPanel.SetDuelInvitationFriendUid(uid);
    }

    #endregion

    #region Popups

    static T LoadPopupPrefab<T>() where T : IngamePopup {
        return Resources.Load<T>(PopupPath + typeof(T).Name);
    }

    /// <summary>
    /// A new popup of class T under the popup panel, from the given prefab or the Resources one. It
    /// is active (awake) and not yet shown.
    /// </summary>
    static T CreatePopup<T>(T prefab = null) where T : IngamePopup {
        CheckOrAddUIRoot();
        if (prefab == null) prefab = LoadPopupPrefab<T>();
        GameObject go = NGUITools.AddChild(PopupPanel, prefab.gameObject);
        NGUITools.SetActive(go, true);
        return go.GetComponent<T>();
    }

    static T ShowPopup<T>(Action onClose = null) where T : IngamePopup {
        T popup = CreatePopup<T>();
        if (onClose != null) popup.onClose = onClose;
        popup.StartAnimation();
        return popup;
    }

    /// <summary>
    /// Runs the action (which opens a popup) once no popup is open; queued actions run in order.
    /// </summary>
    public static void AddPopupQueue(Action showPopup) {
        popupQueue.Enqueue(showPopup);
        ProcessPopupQueue();
    }

    static void ProcessPopupQueue() {
        while (popupQueue.Count > 0 && !IngamePopup.PopupsShown()) {
            popupQueue.Dequeue()();
        }
    }

    public static void ConfirmPopup(string header, string buttonText, Action onConfirm = null) {
        ConfirmPopup popup = CreatePopup<ConfirmPopup>();
        popup.Init(header, buttonText, onConfirm);
        popup.StartAnimation();
    }

    public static void MessagePopup(string header) {
        MessagePopup popup = CreatePopup<MessagePopup>();
        popup.Init(header);
        popup.StartAnimation();
    }

    public static void DestroyConfirmPopup(Building building) {
        DestroyConfirmPopup popup = CreatePopup<DestroyConfirmPopup>();
        popup.SetBuilding(building);
        popup.StartAnimation();
    }

    public static void ShowSkirmishPopup() {
        ShowPopup<SkirmishPopup>();
    }

    /// <summary>
    /// The multiplayer choices: quick play, creating a game, the game list, connecting by address
    /// and the leagues.
    /// </summary>
    public static void ShowMultiplayerMenuPopup() {
        if (MainMenu.GetInstance() != null) MainMenu.GetInstance().MultiplayerMenu();
        if (The.Multiplayer != null) The.Multiplayer.Enable();
        ShowChoices(Localization.Get("Multiplayer"), string.Empty, new List<KeyValuePair<string, Action>> {
            Choice("QuickPlay", () => ShowPopup<QuickPlayPopup>()),
            Choice("CreateGame", ShowCreateMultiplayerGamePopup),
            Choice("GameList", ShowGameListPopupPopup),
            Choice("ConnectIp", () => ShowPopup<ConnectIpPopup>()),
            Choice("Leagues", () => ShowPopup<LeaguesPopup>()),
            Choice("Close", null),
        });
    }

    public static void ShowCreateMultiplayerGamePopup() {
        ShowPopup<CreateMultiplayerGamePopup>();
    }

    public static void ShowGameListPopupPopup() {
        ShowPopup<GameListPopup>();
    }

    public static void ShowQuickPlayConnectingPopup(string playerName, Race race) {
        QuickPlayConnectingPopup popup = CreatePopup<QuickPlayConnectingPopup>();
        popup.SetPlayer(playerName, race);
        popup.StartAnimation();
    }

    public static void ShowWaitingForServerPlayerPopup(string playerName, Race race, string map, string serverName) {
        WaitingForServerPlayerPopup popup = CreatePopup<WaitingForServerPlayerPopup>();
        popup.SetPlayer(playerName, race, map, serverName);
        popup.StartAnimation();
    }

    public static void ShowKeyboardSettingsPopup() {
        ShowPopup<KeyboardSettingsPopup>();
    }

    public static void OpenReportPopup() {
        ShowPopup<ReportBugPopup>();
    }

    public static void GiftCardPopup(Action onClose) {
        ShowPopup<GiftCardPopup>(onClose);
    }

    /// <summary>
    /// The ruby shop; onClose runs when it closes (after a purchase or not).
    /// </summary>
    public static void OpenPaymentWindow(Action onClose = null) {
        ShowPopup<BuyScreenNew>(onClose);
    }

    /// <summary>
    /// The gold packs for rubies: one pack button per exchange rate.
    /// </summary>
    public static void OpenGoldBigPaymentWindow() {
        ShowPopup<BuyGoldBigScreenNew>();
    }

    /// <summary>
    /// Offers rubies for the gold missing to pay goldPrice; onConvert runs after the exchange.
    /// </summary>
    public static void OpenGoldPaymentWindow(int goldPrice, string descrKey, Action onClose, Action onConvert = null) {
        BuyGoldScreenNew popup = CreatePopup<BuyGoldScreenNew>();
        popup.onConvert = onConvert;
        popup.onClose = onClose;
        popup.SetDescrKey(descrKey);
        popup.SetGold(goldPrice);
        popup.StartAnimation();
    }

    /// <summary>
    /// The player's profile: rubies, lives, rating, sync and the campaigns' bars.
    /// </summary>
    public static void ShowProfilePanel() {
        ShowPopup<ProfilePanel>().UpdateData();
    }

    public static void ShowLifeAndVipPopup(Action onClose = null) {
        LifePopup popup = CreatePopup<LifePopup>();
        popup.onClose = onClose;
        popup.SetMissingLives();
        popup.StartAnimation();
    }

    public static void OpenShareInfoPopup() {
        if (shareInfoPopup != null && shareInfoPopup.IsActive()) return;
        shareInfoPopup = ShowPopup<WaitingForSharePopup>();
    }

    public static void CloseShareInfoPopup() {
        if (shareInfoPopup != null) shareInfoPopup.Close();
        shareInfoPopup = null;
    }

    public static void OpenPopupUnblockPopup(string browserName) {
        Debug.Log("Popup blocked in browser " + browserName);
        ShowPopup<PopupBlockedPopup>();
    }

    public static void ShowDailyPopup(BonusResponse bonus, Action onClose) {
        DailyBonusPopup popup = CreatePopup<DailyBonusPopup>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowBonusRubyPopup(BonusResponse bonus, Action onClose) {
        BonusPopupRuby popup = CreatePopup<BonusPopupRuby>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowBonusStarsPopup(BonusResponse bonus, Action onClose) {
        BonusPopupStars popup = CreatePopup<BonusPopupStars>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowBonusGoldPopup(BonusResponse bonus, Action onClose) {
        BonusPopupGold popup = CreatePopup<BonusPopupGold>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowBonusLifePopup(BonusResponse bonus, Action onClose) {
        BonusPopupLife popup = CreatePopup<BonusPopupLife>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowBonusArtifactPopup(BonusResponse bonus, Action onClose) {
        BonusPopupArtifact popup = CreatePopup<BonusPopupArtifact>();
        popup.SetBonus(bonus);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    /// <summary>
    /// A gift from a friend: the received item with its sender.
    /// </summary>
    public static void ShowReceivedGiftPopup(GiftResponse gift, Action onClose) {
        ShowSmallItemPopup(gift.type.ToString().ToLower() + "-icon", string.Format(Localization.Get("GiftReceived"), gift.sender), onClose);
    }

    /// <summary>
    /// A life for one friend; when gifts can't be sent yet, the timer popup says when they can.
    /// </summary>
    public static void SendGiftPopup(Action onSent, FriendInfo friend) {
        if (!Session.IntegrationServiceExists()) return;
        if (!Session.IntegrationService.LoginData.CanGiftsBeSentNow) {
            ShowPopup<GiftNotSentTimerPopup>();
            return;
        }
        Session.IntegrationService.GiveGiftRequest(new List<FriendInfo> { friend }, GiftType.LIFE);
        ShowPopup<GiftSentPopup>();
        if (onSent != null) onSent();
    }

    /// <summary>
    /// Lets the player pick friends to send a life each; onClose runs when the choice closes.
    /// </summary>
    public static void SendMassGift(Action onClose = null) {
        if (!Session.IntegrationServiceExists()) {
            if (onClose != null) onClose();
            return;
        }
        InviteFriendsPopup popup = CreatePopup<InviteFriendsPopup>();
        popup.SetFriends(Session.IntegrationService.GetFriends());
        popup.inviteAction = friends => {
            Session.IntegrationService.GiveGiftRequest(friends, GiftType.LIFE);
            ShowPopup<MultipleGiftSentPopup>();
        };
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void CreateDuelPopup(FriendInfo friend, Action onClose) {
        CreateDuelPopup popup = CreatePopup<CreateDuelPopup>();
        popup.SetFriendInfo(friend);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void FriendProfilePopup(FriendInfo friend, Action onClose) {
        FriendProfilePopup popup = CreatePopup<FriendProfilePopup>();
        popup.SetFriendInfo(friend);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void DuelRequestPopup(string friendUid) {
        DuelRequestPopup popup = CreatePopup<DuelRequestPopup>();
        popup.SetFriendUid(friendUid);
        popup.StartAnimation();
    }

    public static void WaitingDuelPopup(string friendUid, Action onClose) {
        WaitingDuelPopup popup = CreatePopup<WaitingDuelPopup>();
        popup.SetFriendUid(friendUid);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void DuelPickRacePopup(string friendUid, string gameId, bool isHost) {
        DuelPickRacePopup popup = CreatePopup<DuelPickRacePopup>();
        popup.SetEnemyFriendUid(friendUid);
        popup.SetGameId(gameId);
        popup.SetHost(isHost);
        popup.StartAnimation();
    }

    public static void OpenSkillPickPopup(bool withParticles = false, Action onTerminate = null) {
        SkillPickPanel popup = CreatePopup<SkillPickPanel>();
        popup.SetSessionPlayer(Session.sessionPlayer);
        popup.onTerminate = onTerminate;
        popup.StartCustomAnimation(withParticles);
    }

    public static void OpenSkillInfoPopup(SessionPlayer player, Action onClose) {
        SkillInfoPopup popup = CreatePopup<SkillInfoPopup>();
        popup.SetSessionPlayer(player);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSmallItemPopup(string spriteName, string text, Action onClose = null) {
        SmallItemPopup popup = CreatePopup<SmallItemPopup>();
        popup.SetItem(spriteName, text);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSmallUnitPopup(MonsterKind monsterKind, SessionPlayer player, Action onClose = null) {
        SmallUnitPopup popup = CreatePopup<SmallUnitPopup>();
        popup.SetPlayer(player);
        popup.SetMonsterKind(monsterKind);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSmallSpellPopup(SpellKind spellKind, SessionPlayer player, Action onClose = null) {
        SmallSpellPopup popup = CreatePopup<SmallSpellPopup>();
        popup.SetPlayer(player);
        popup.spellKind = spellKind;
        popup.UpdatePopupContents();
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSmallBuildingPopup(BuildingKind buildingKind, SessionPlayer player, Action onClose = null) {
        SmallBuildingPopup popup = CreatePopup<SmallBuildingPopup>();
        popup.SetPlayer(player);
        popup.buildingKind = buildingKind;
        popup.UpdatePopupContents();
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSmallUnitInfoPopup(MonsterKind monsterKind, SessionPlayer player, int level) {
        SmallUnitInfoPopup popup = CreatePopup<SmallUnitInfoPopup>();
        popup.SetPlayer(player);
        popup.SetLevel(level);
        popup.SetMonsterKind(monsterKind);
        popup.StartAnimation();
    }

    public static void ShowSmallBuildingInfoPopup(BuildingKind buildingKind, SessionPlayer player, int level) {
        SmallBuildingInfoPopup popup = CreatePopup<SmallBuildingInfoPopup>();
        popup.SetPlayer(player);
        popup.SetLevel(level);
        popup.SetBuildingKind(buildingKind);
        popup.StartAnimation();
    }

    /// <summary>
    /// Offers to share a unit just unlocked or upgraded.
    /// </summary>
    public static void ShowShareUnitPopup(MonsterKind monsterKind, int level) {
        if (!Session.IntegrationServiceExists() || !Session.IntegrationService.CanShare()) return;
        ShowChoices(Localization.Get(monsterKind.ToString()), Localization.Get("ShareUnit"), new List<KeyValuePair<string, Action>> {
            Choice("Share", () => {
                if (level > 1) Session.IntegrationService.ShareUpgrade(monsterKind, level, false);
                else Session.IntegrationService.ShareUnlock(monsterKind, false);
            }),
            Choice("Close", null),
        });
    }

    /// <summary>
    /// The items a level or upgrade brought; with nothing to show no popup opens and onClose runs
    /// at once.
    /// </summary>
    public static void ShowNewItemsPopup(PopupEventType type, Dictionary<BuildingKind, int> buildings, Dictionary<SpellKind, int> spells,
            Dictionary<MonsterKind, int> units, List<Artifact> artifacts = null, Action onClose = null) {
        bool any = (buildings != null && buildings.Count > 0) || (spells != null && spells.Count > 0)
            || (units != null && units.Count > 0) || (artifacts != null && artifacts.Count > 0);
        if (!any) {
            if (onClose != null) onClose();
            return;
        }
        NewItemsPopup popup = CreatePopup<NewItemsPopup>();
        if (buildings != null) popup.buildingList = new Dictionary<BuildingKind, int>(buildings);
        if (spells != null) popup.spellList = new Dictionary<SpellKind, int>(spells);
        if (units != null) popup.unitList = new Dictionary<MonsterKind, int>(units);
        if (artifacts != null) popup.artifactList = new List<Artifact>(artifacts);
        popup.SetType(type);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    /// <summary>
    /// The end-of-battle statistics, with a button for each next step given: main menu, upgrades
    /// and playing again.
    /// </summary>
    public static void ShowStatisticsPopup(StatisticsFinishState state, Action toMainMenu, Action toUpgrades, Action restart, string reason) {
        Debug.Log("Statistics " + state + ": " + reason);
        SessionPlayer player = Session.sessionPlayer;
        string stats = player != null && player.gameInfo != null ? player.gameInfo.GenerateStats() : string.Empty;
        List<KeyValuePair<string, Action>> choices = new List<KeyValuePair<string, Action>>();
        if (toMainMenu != null) choices.Add(Choice("MainMenu", toMainMenu));
        if (toUpgrades != null) choices.Add(Choice("Upgrades", toUpgrades));
        if (restart != null) choices.Add(Choice("Restart", () => {
            restart();
            // Refused for want of lives, the restart shows the life popup; its closing shows these choices again.
            foreach (LifePopup lives in UnityEngine.Object.FindObjectsOfType(typeof(LifePopup))) {
                if (lives.IsActive()) lives.onClose = () => ShowStatisticsPopup(state, toMainMenu, toUpgrades, restart, reason);
            }
        }));
        if (choices.Count == 0) choices.Add(Choice("Close", null));
        ShowChoices(Localization.Get("Statistics" + state), stats, choices);
    }

    /// <summary>
    /// Loads the level. A player without a difficulty picks one first; with showUpgradeScreen the
    /// upgrade screen comes first when there is something to upgrade. False when there is no
    /// level.
    /// </summary>
    public static bool ShowDifficultySelectorOrLoadLevel(LevelConfig level, bool showUpgradeScreen = false) {
        if (level == null) return false;
        SessionPlayer player = Session.sessionPlayer;
        if (showUpgradeScreen && player != null && player.CanShowUpgradeScreen()) {
            Session.CurrentLevel = level;
            Session.LoadScene("UpgradeScreen");
            return true;
        }
        if (player != null && player.DifficultyLevel == DifficultyLevel.None) {
            List<KeyValuePair<string, Action>> choices = new List<KeyValuePair<string, Action>>();
            foreach (DifficultyLevel difficulty in Enum.GetValues(typeof(DifficultyLevel))) {
                if (difficulty == DifficultyLevel.None) continue;
                DifficultyLevel chosen = difficulty;
                choices.Add(Choice(chosen.ToString(), () => {
                    player.DifficultyLevel = chosen;
                    Session.SelectedDifficultyLevel = chosen;
                    Session.LoadLevel(level);
                }));
            }
            ShowChoices(Localization.Get("Difficulty"), Localization.Get("SelectDifficulty"), choices);
            return true;
        }
        if (player != null) Session.SelectedDifficultyLevel = player.DifficultyLevel;
        Session.LoadLevel(level);
        return true;
    }

    static KeyValuePair<string, Action> Choice(string key, Action action) {
        return new KeyValuePair<string, Action>(Localization.Get(key), action);
    }

    /// <summary>
    /// A popup with a header, a text and a button per choice (one under another); a button closes
    /// the popup and then runs its action.
    /// </summary>
    static IngamePopup ShowChoices(string header, string text, List<KeyValuePair<string, Action>> choices) {
        CheckOrAddUIRoot();
        GameObject go = NGUITools.AddChild(PopupPanel);
        go.name = "ChoicePopup";
        IngamePopup popup = go.AddComponent<IngamePopup>();
        AddLabel(go, "Header", header, 150f);
        AddLabel(go, "Text", text, 100f);
        float y = 40f;
        foreach (KeyValuePair<string, Action> choice in choices) {
            GameObject button = NGUITools.AddChild(go);
            button.name = "Choice";
            button.transform.localPosition = new Vector3(0f, y, 0f);
            UISprite background = button.AddComponent<UISprite>();
            background.width = 240;
            background.height = 40;
            BoxCollider box = button.AddComponent<BoxCollider>();
            box.size = new Vector3(240f, 40f, 0f);
            button.AddComponent<UIButton>();
            AddLabel(button, "Label", choice.Key, 0f);
            Action action = choice.Value;
            UIEventListener.Get(button).onClick = b => {
                popup.Close();
                if (action != null) action();
            };
            y -= 44f;
        }
        popup.StartAnimation();
        return popup;
    }

    static void AddLabel(GameObject parent, string name, string text, float y) {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        go.transform.localPosition = new Vector3(0f, y, 0f);
        go.AddComponent<UILabel>().text = text;
    }

    #endregion

    #region Artifact popups

    public static void ShowArtifactMenuPopup(Artifact artifact) {
        ArtifactMenuPopup popup = CreatePopup<ArtifactMenuPopup>();
        popup.SetArtifact(artifact);
        popup.StartAnimation();
    }

    /// <summary>
    /// Reports an artifact action (repair, sell, sharpen, equip). onClose runs when it closes;
    /// onRetry, when given, adds a button that closes it and runs onRetry.
    /// </summary>
    public static void ShowArtifactPopup(Artifact artifact, Action onClose, ArtifactPopup.PopupType type, string header, string descr, string icon,
            bool showArtifact = true, bool autoShare = false, Action onRetry = null) {
        ArtifactPopup popup = CreatePopup<ArtifactPopup>();
        popup.SetContents(artifact, type, header, descr, icon, showArtifact, onRetry);
        popup.onClose = onClose;
        popup.StartAnimation();
        if (autoShare && Session.IntegrationServiceExists() && Session.IntegrationService.CanShare()) {
            Session.IntegrationService.ShareCollectArtifact(artifact, true);
        }
    }

    public static void ShowCollectArtifactPopup(Artifact artifact, ArtifactCollectType collectType) {
        ArtifactPopup popup = CreatePopup<ArtifactPopup>();
        popup.SetContents(artifact, ArtifactPopup.PopupType.ArtifactCollected, Localization.Get("ArtifactCollected" + collectType),
            Localization.Get(artifact.ArtifactKind.ToString()), string.Empty, true, null);
        popup.StartAnimation();
    }

    public static void ShowArtifactBuyPopup(ArtifactInShop item, ArtifactShopItemSlot slot, ArtifactSlot artifactSlot, int position) {
        SpecialOfferPopup popup = CreatePopup<SpecialOfferPopup>();
        popup.SetOffer(new OfferSetup.Offer { OfferKind = OfferSetup.OfferKind.Artifact, ArtifactKind = item.ArtifactKind, ArtifactLevel = item.Level });
        popup.SetArtifact(item);
        // After the buy button's own Buy: bought (the popup closed), the offer leaves the shop.
        UIEventListener.Get(popup.BuyButton).onClick = go => {
            if (!popup.IsActive()) {
                slot.shopBase.RemoveFromShop(item);
                slot.SetArtifactInShop(null);
            }
        };
        popup.StartAnimation();
    }

    /// <summary>
    /// The first offer of the event that the save has not shown yet, and of its race where the
    /// offer has one, shows; it is marked shown and saved. Without a save nothing shows.
    /// </summary>
    public static void ShowSpecialOffer(OfferEvent offerEvent) {
        SessionPlayer player = Session.LoadSave();
        if (player == null) return;
        foreach (OfferId id in OfferSetup.EventOffers[offerEvent]) {
            OfferSetup.Offer offer;
            if (player.ShowedOffer(offerEvent, id) || !OfferSetup.Offers.TryGetValue(id, out offer)) continue;
            if (offer.Race != Race.None && offer.Race != Race.Neutral && offer.Race != player.Race) continue;
            SpecialOfferPopup popup = CreatePopup<SpecialOfferPopup>();
            popup.currentPlayer = player;
            popup.SetOffer(offer);
            popup.StartAnimation();
            player.SetOfferShown(offerEvent, id);
            Session.SoftSave();
            return;
        }
    }

    public static void OpenRepairPopup(Artifact artifact, Action onRepairSuccess, Action onClose) {
        RepairPopup popup = CreatePopup<RepairPopup>();
        popup.SetArtifact(artifact);
        popup.onRepairSuccess = onRepairSuccess;
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void OpenSellPopup(Artifact artifact, Action onClose) {
        SellPopup popup = CreatePopup<SellPopup>();
        popup.SetArtifact(artifact);
        popup.onClose = onClose;
        popup.StartAnimation();
    }

    public static void ShowSharpenPopup(Artifact artifact, Action onProcessDone) {
        SharpenPopup popup = CreatePopup<SharpenPopup>();
        popup.SetArtifact(artifact);
        popup.SetAction(onProcessDone);
        popup.StartAnimation();
    }

    /// <summary>
    /// The backpack is full: offers a slot for rubies. After buying, the artifact (if any) is
    /// collected and onBought runs.
    /// </summary>
    public static void OpenBuySlotPopup(Artifact artifact, Action onBought = null) {
        SessionPlayer player = Session.sessionPlayer;
        string buyText = string.Format(Localization.Get("BuySlot"), player != null ? RubySetup.GetSlotPrice(player.BackpackSize) : 0);
        ShowChoices(Localization.Get("BackpackFull"), Localization.Get("BuySlotDescr"), new List<KeyValuePair<string, Action>> {
            new KeyValuePair<string, Action>(buyText, () => {
                if (player != null && player.BuyArtifactSlot()) {
                    if (artifact != null) player.CollectArtifactRaw(artifact, false);
                    if (onBought != null) onBought();
                }
            }),
            Choice("Close", null),
        });
    }

    #endregion

    #region Floating texts

    public static TextAnimation SpawnDamageText(Vector3 worldPosition) {
        return GuiPrefabs != null ? SpawnText(GuiPrefabs.floatingTextRedPrefab, worldPosition, null) : null;
    }

    public static TextAnimation SpawnExpText(Vector3 worldPosition) {
        return GuiPrefabs != null ? SpawnText(GuiPrefabs.floatingTextPurplePrefab, worldPosition, null) : null;
    }

    /// <summary>
    /// The gathered resources float up over the place they were picked, e.g. "+5 [gold]".
    /// </summary>
    public static TextAnimation SpawnYellowText(Vector3 worldPosition, GameResources resources) {
        if (GuiPrefabs == null) return null;
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (KeyValuePair<ResourceType, int> pair in resources) {
            if (pair.Value == 0) continue;
            if (text.Length > 0) text.Append(' ');
            text.Append(pair.Value > 0 ? "+" : string.Empty).Append(pair.Value).Append(" [").Append(pair.Key.ToString().ToLower()).Append(']');
        }
        return SpawnText(GuiPrefabs.floatingTextPrefab, worldPosition, text.ToString());
    }

    static TextAnimation SpawnText(TextAnimation prefab, Vector3 worldPosition, string text) {
        if (prefab == null || PanelCenter == null || GuiCamera == null || The.camera == null) return null;
        TextAnimation animation = NGUITools.AddChild(PanelCenter, prefab.gameObject).GetComponent<TextAnimation>();
        Vector3 screen = The.camera.WorldToScreenPoint(worldPosition);
        Vector3 uiPosition = GuiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        animation.transform.position = new Vector3(uiPosition.x, uiPosition.y, animation.transform.position.z);
        if (text != null) animation.SetText(text);
        return animation;
    }

    #endregion

    /// <summary>
    /// Lives on the UI root and opens queued popups once the screen is free of popups.
    /// </summary>
    class Ticker : MonoBehaviour {
        void Update() {
            ProcessPopupQueue();
        }
    }
}
