using System.Linq;
using UnityEngine;
using Xunit;

// Job 19: the main menu as the MainMenu scene opens it, its state buttons and the settings.
public class MenuTests : EngineTest, IClassFixture<GameServerFixture> {
    public MenuTests(GameServerFixture server) { }

    internal static MainMenu OpenMainMenu() {
        StartTests.NewDevice();
        StartTests.OpenMainMenu();
        RunUntil(() => MenuButton("Singleplayer") != null, 5f);
        return MainMenu.GetInstance();
    }

    // The menu button whose label shows the key, once it has tweened in.
    internal static GameObject MenuButton(string key) {
        var panel = MainMenu.GetButtonPanel();
        if (panel == null) return null;
        var label = panel.GetComponentsInChildren<UILocalize>().FirstOrDefault(l => l.key == key && l.transform.parent.gameObject.activeInHierarchy);
        return label == null ? null : label.transform.parent.gameObject;
    }

    // Closes the popups of the start (the day's bonus, then the invitation of friends) as a player does: the
    // immediate-mode forms of the menu are hidden while a popup shows.
    internal static void ClosePopups() {
        RunUntil(() => {
            foreach (IngamePopup popup in Object.FindObjectsOfType(typeof(IngamePopup))) popup.Close();
            EngineLoop.RunFor(1f);
            return !IngamePopup.PopupsShown();
        });
    }

    [Fact]
    public void MainMenuStatesShowTheirButtonsAndAClickMovesOn() {
        OpenMainMenu();
        Assert.NotNull(MenuButton("Quit"));
        MenuButton("Skirmish").SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        var skirmish = Object.FindObjectOfType<SkirmishPopup>();
        Assert.True(skirmish.IsActive());
        skirmish.Close();

        // The small menu's options button leads to the Options state.
        Object.FindObjectOfType<LanguageSelectorSmall>().keyboardButton.SendMessage("OnClick");
        RunUntil(() => MenuButton("Singleplayer") == null, 2f);
        Assert.NotNull(MenuButton("Quality"));
        Assert.NotNull(MenuButton("Reset profile"));

        MenuButton("Back").SendMessage("OnClick");
        RunUntil(() => MenuButton("Singleplayer") != null && MenuButton("Quality") == null, 2f);
    }

    [Fact]
    public void SettingsOfTheSmallMenuAndOptionsAreAppliedAndKept() {
        OpenMainMenu();
        // The start bound the default keys.
        Assert.Equal("Alpha1", cInput.GetTextKeyCode("Spell1"));
        var small = Object.FindObjectOfType<LanguageSelectorSmall>();
        small.soundToggleButton.SendMessage("OnClick");
        small.musicToggleButton.SendMessage("OnClick");
        Assert.True(UIUtils.IsSoundMuted() && UIUtils.IsMusicMuted());
        Assert.Equal(0f, MusicVolume());
        Assert.Equal("sound-off", small.soundToggleButton.tweenTarget.GetComponent<UISprite>().spriteName);
        bool fullScreen = Screen.fullScreen;
        small.fullscreenButton.SendMessage("OnClick");
        Assert.NotEqual(fullScreen, Screen.fullScreen);

        small.keyboardButton.SendMessage("OnClick");
        MenuButton("Key bindings").SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        Assert.True(Object.FindObjectOfType<KeyboardSettingsPopup>().IsActive());
        Assert.True(cGUI.showingInputGUI);

        // The quality menu is immediate-mode GUI: a level is picked there and accepted, which keeps it and goes back.
        ClosePopups();
        MenuButton("Quality").SendMessage("OnClick");
        Assert.Equal(MainMenu.MainMenuState.Quality, StartTests.MenuState());
        EngineLoop.Click(QualityDetection.Localize(Quality.Mobile));
        EngineLoop.Step();
        EngineLoop.Click(Localization.Get("AcceptQuality"));
        EngineLoop.Step();
        Assert.Equal(MainMenu.MainMenuState.Options, StartTests.MenuState());
        Assert.Equal(Quality.Mobile, QualityDetection.LoadQualityLevel());

        // The next start keeps the music and the sounds silent.
        AccountTests.Restart();
        StartTests.OpenMainMenu();
        Assert.Equal(0f, MusicVolume());
        Assert.Equal(0f, AudioListener.volume);
    }

    // The in-battle menu, opened by the bottom panel's config button, and its button clicked.
    internal static void InBattleMenu(string button, bool realTime = false) {
        Object.FindObjectOfType<BottomPanel>().ConfigButton.gameObject.SendMessage("OnClick");
        EngineLoop.RunFor(1f, realTime);
        MenuInput.Click(The.gameLogic.gui.ingameMenu.transform.Find(button).gameObject);
    }

    static float MusicVolume() {
        return GameObject.Find("Music").GetComponent<AudioSource>().volume;
    }

    // The in-battle menu of a level's HUD: the bottom panel's config button opens it; its sliders set the music's and
    // the sounds' volumes, its toggles the quality's detection, full screen and the key hints, and closing it applies the
    // quality its slider picked. Its buttons show the keys, ask before quitting (declined here), lose the level to
    // restart it, and go to the main menu. Opened while muted, it keeps the stored volume, which the bottom panel's sound
    // button brings back to the listener (the music ignores the listener); the key hints come back with their toggle.
    [Fact]
    public void InBattleMenuOpensFromTheBottomPanelAndAppliesTheQualityOnClose() {
        BattleTests.StartSkirmish(false, player => cInput.SetKey("BuildingMode", "B")); // as the main menu binds it
        var menu = The.gameLogic.gui.ingameMenu;
        var hud = Object.FindObjectOfType<BottomPanel>();
        var config = hud.ConfigButton.gameObject;
        QualityDetection.SetQuality(Quality.High, false);

        MenuInput.Click(hud.SoundOnOffButton.gameObject);
        Assert.Equal(0f, AudioListener.volume);
        config.SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        Assert.True(menu.IsActive());
        MenuInput.Click(hud.SoundOnOffButton.gameObject);
        Assert.Equal(1f, AudioListener.volume);
        menu.volume.value = 0.25f;
        menu.genericVolume.value = 0.5f;
        Assert.Equal(0.25f, UIUtils.GetMusicVolume());
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().ignoreListenerVolume);
        var toggles = new[] { menu.AutoDetectCheckbox, menu.FullscreenCheckbox, menu.ShortcutsCheckbox };
        var values = toggles.Select(t => !t.value).ToList();
        foreach (var toggle in toggles) MenuInput.Click(toggle.gameObject);
        Assert.Equal(values, toggles.Select(t => t.value));
        Assert.Equal(menu.AutoDetectCheckbox.value, QualityDetection.IsAutotuneQuality());
        Assert.Equal(menu.FullscreenCheckbox.value, Screen.fullScreen);
        Assert.Equal(menu.ShortcutsCheckbox.value, GuiBase.ShowShortcuts);
        MenuInput.Click(menu.ShortcutsCheckbox.gameObject);
        Assert.True(hud.BuildShortCutPanel.gameObject.activeSelf);
        menu.Quality.value = 0f;
        Assert.Equal(Quality.High, QualityDetection.GetQualityLevel());
        config.SendMessage("OnClick");
        Assert.False(menu.IsActive());
        Assert.Equal(Quality.Mobile, QualityDetection.LoadQualityLevel());

        config.SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        MenuInput.Click(menu.transform.Find("OpenControlSettings").gameObject);
        Assert.True(Object.FindObjectOfType<KeyboardSettingsPopup>().IsActive());
        MenuInput.Click(menu.transform.Find("QuitGame").gameObject);
        MenuInput.Click(Object.FindObjectOfType<ConfirmPopup>().CloseButton.gameObject);
        EngineLoop.RunFor(1f);
        Assert.False(The.gameLogic.GameEnded);
        MenuInput.Click(menu.transform.Find("RestartGame").gameObject);
        Assert.True(The.gameLogic.GameEnded);
        EngineLoop.RunFor(1f);
        config.SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        MenuInput.Click(menu.transform.Find("QuitToMainMenu").gameObject);
        MenuInput.Click(Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
        EngineLoop.Step();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
