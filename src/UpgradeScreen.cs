/*
 * Runs the upgrade screen scene: it registers itself as the static instance in Awake and clears
 * that instance in OnDestroy only if it still holds this object. Start registers prefabs, plays
 * music, hooks screen resizing, and checks that a session player and an integration service exist,
 * returning to MainMenu if either is missing. It then builds the world map, its overlay and the
 * unlock window. Resize and resource changes are pushed to whichever of those still exist, and the
 * integration callbacks refresh resource displays when rubies change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeScreen : Script, IntegrationCallback
{
    public List<PrefabConfig> prefabConfig;
    public WorldMap WorldMapPrefab;
    public WorldMapOver WorldMapOverPrefab;
    public WindowPanelUnlock WindowPanelUnlockPrefab;
    internal WindowPanelUnlock windowPanelUnlock;

    #region init instance

    private static UpgradeScreen instance;

    public static void SetInstance(UpgradeScreen newInstance)
    {
        instance = newInstance;
    }

    public static UpgradeScreen GetInstance()
    {
        return instance;
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        SetInstance(this);
    }

    void OnDestroy()
    {
        // Clears the instance only if it still points here, so a newer instance that registered in
        // its own Awake is not wiped.
        if (GetInstance() == this)
        {
            SetInstance(null);
        }
    }

    void Start()
    {
        PrefabLibrary.Add(prefabConfig);

        Music.Play(MusicTrackKind.UpgradeScreen);
        SdUtils.ResetTimeScale();

        ScreenManager script = GetComponent<ScreenManager>();

        // The handler is assigned before the initial resize, and the UI root is ensured before the
        // resize runs.
        script.onScreenSizeChanged = ResizeScreen;
        GuiBase.CheckOrAddUIRoot();
        script.ResizeScreen();

        if (Session.sessionPlayer == null)
        {
            Debug.LogError("Unlock screen sessionplayer = null");
            // Loading MainMenu and returning skips all UI construction below.
            Session.LoadScene("MainMenu", false, null);
            return;
        }

        if (Session.IntegrationServiceExists())
        {
            // This screen is passed as the integration service's callback target.
            Session.IntegrationService.Init(this);
        }
        else
        {
            Debug.LogError("Unlock screen IntegrationService = null");
            Session.LoadScene("MainMenu", false, null);
            return;
        }

        // The overlay is created before the map is given a scroll bar, because the map takes the
        // overlay's uiScrollBar. Each is started manually and then faded.
        WorldMap worldMap = NGUITools.AddChild(GuiBase.PanelCenterNoResize, WorldMapPrefab.gameObject).GetComponent<WorldMap>();
        WorldMapOver worldMapOver = NGUITools.AddChild(GuiBase.PanelCenter, WorldMapOverPrefab.gameObject).GetComponent<WorldMapOver>();
        worldMap.SetScroll(worldMapOver.uiScrollBar);
        worldMapOver.ManualStart();
        worldMapOver.FadeOut();

        worldMap.ManualStart();
        worldMap.FadeOut();

        // The unlock window is created only when the field is not already set, then opened on its
        // Units panel.
        if (windowPanelUnlock == null)
        {
            windowPanelUnlock = NGUITools.AddChild(GuiBase.PanelCenter, WindowPanelUnlockPrefab.gameObject).GetComponent<WindowPanelUnlock>();
        }
        windowPanelUnlock.GoToPanel(WindowPanelUnlock.PanelType.Units);


        GuiBase.UpdateResourceListeners();
        // Resource listeners are updated before the screen's own gold refresh.
        UnlockScreenNotifyGoldChange();

        // Remembers the player's current campaign as the last one played.
        Session.lastPlayedCampaign = Session.sessionPlayer.CurrentCampaign;
    }

    void Update()
    {
        Cheats();
    }

    private void Cheats()
    {
        // Every hotkey below is ignored unless GlobalSetup.Cheats is set.
        if (GlobalSetup.Cheats == false)
        {
            return;
        }

        if (Utils.GetKeyDown(KeyCode.F7))
        {
            EquipRandomItem.GenerateAllArtifacts();
        }

        if (Utils.GetKeyDown(KeyCode.F8))
        {
            // Gold is added to the session player and then announced. Rubies, on F9, are read and
            // written back through the integration service instead.
            Session.sessionPlayer.AddGold(10000);
            Session.sessionPlayer.NotifyGoldAndRubies();
        }

        if (Utils.GetKeyDown(KeyCode.F9))
        {
            int curruby = Session.IntegrationService.Get(WealthType.RUBIES);
            Session.IntegrationService.Set(WealthType.RUBIES, curruby + 10);
        }

        if (Utils.GetKeyDown(KeyCode.F11))
        {
            // Completes every level of the current campaign on Insane, saves to the server and
            // shows the final comic.
            Session.sessionPlayer.DifficultyLevel = DifficultyLevel.Insane;
            foreach (LevelConfig level in Session.CurrentCampaignConfig.Levels)
            {
                Session.sessionPlayer.CompleteLevel(level);
            }
            Session.SaveToServer(false, true, true);
            Session.ShowFinalComix();
        }

        if (Utils.GetKeyDown(KeyCode.F12))
        {
            Session.ChooseEndlessLevel();
            Session.LoadCurrentGameLevelOrComix();
        }
    }

    #endregion

    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        // The resize coefficient is updated first, before the map and unlock window recompute
        // their layout from it.
        GuiBase.UpdateResizeKoef(false);

        if (WorldMap.GetInstance() != null)
        {
            WorldMap.GetInstance().ResizeWorldMap();
        }

        if (windowPanelUnlock != null)
        {
            windowPanelUnlock.Resize();
        }
    }

    public void UnlockScreenNotifyGoldChange()
    {
        // Refreshes the unlock window's resource display and the overlay's star count, skipping
        // whichever is absent.
        if (windowPanelUnlock != null)
            windowPanelUnlock.NotifyResources();

        if (WorldMapOver.GetInstance() != null)
        {
            WorldMapOver.GetInstance().UpdateStarsCount();
        }
    }

    #region IntegrationCallback implementation

    public void OnLoginFailed(string message)
    {
    }

    public void OnConnectionFailed(string errorMessage)
    {
        Debug.LogWarning(errorMessage);
    }

    public void OnAuthorizationSuccessSaveReady()
    {
    }

    public void OnRubiesChanged()
    {
        // A ruby change refreshes both the global resource listeners and this screen's own
        // displays.
        GuiBase.UpdateResourceListeners();
        UnlockScreenNotifyGoldChange();
    }

    public void OnLoadFromBackup()
    {
    }

    public void OnFriendsReceived()
    {
    }

    public void OnPaymentSystemInit()
    {
        // Refreshes friend support on the friend list once the payment system is ready, if a
        // friend list exists.
        if( FriendList.GetInstance() != null )
        {
            FriendList.GetInstance().UpdateFriendSupported();
        }
    }

    #endregion
}
