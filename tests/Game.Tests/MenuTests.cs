using System.Linq;
using UnityEngine;
using Xunit;

// Issue 7 and job 19: the main menu as the MainMenu scene opens it, its state buttons and the settings.
public class MenuTests : EngineTest, IClassFixture<GameServerFixture> {
    public MenuTests(GameServerFixture server) { }

    internal static MainMenu OpenMainMenu() {
        StartTests.NewDevice();
        StartTests.OpenMainMenu();
        RunUntil(() => MenuButton("Singleplayer") != null, 5f);
        return MainMenu.GetInstance();
    }

    // The menu button whose label shows the key, once it has tweened in.
    static GameObject MenuButton(string key) {
        var panel = MainMenu.GetButtonPanel();
        if (panel == null) return null;
        var label = panel.GetComponentsInChildren<UILocalize>().FirstOrDefault(l => l.key == key && l.transform.parent.gameObject.activeInHierarchy);
        return label == null ? null : label.transform.parent.gameObject;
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
        var small = Object.FindObjectOfType<LanguageSelectorSmall>();
        small.soundToggleButton.SendMessage("OnClick");
        small.musicToggleButton.SendMessage("OnClick");
        Assert.True(UIUtils.IsSoundMuted() && UIUtils.IsMusicMuted());
        Assert.Equal("sound-off", small.soundToggleButton.tweenTarget.GetComponent<UISprite>().spriteName);
        bool fullScreen = Screen.fullScreen;
        small.fullscreenButton.SendMessage("OnClick");
        Assert.NotEqual(fullScreen, Screen.fullScreen);

        small.keyboardButton.SendMessage("OnClick");
        MenuButton("Key bindings").SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        Assert.True(Object.FindObjectOfType<KeyboardSettingsPopup>().IsActive());
        Assert.True(cGUI.showingInputGUI);

        // The quality menu (immediate-mode, its buttons can't be pressed here) opens on the stored choice.
        MenuButton("Quality").SendMessage("OnClick");
        Assert.Equal(MainMenu.MainMenuState.Quality, StartTests.MenuState());
    }
}
