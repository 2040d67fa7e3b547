/*
 * Drives the game's menus through the engine loop to check two flows. First, localization starts
 * in English on a new device, switches to Russian from the small menu's language picker, and comes
 * back as Russian after EngineLoop.Reset. Second, the bug report popup and the quit confirmation
 * each send a UDP packet to a listener on loopback port 8044. AddLocalization and Texts build the
 * localization object that a scene would hold, and Received picks the listener's packets out by
 * their text.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// Jobs 18 and 20: the language detected, switched from the main menu and kept; statistics and bug reports sent.
public class LanguageStatsTests : EngineTest, IClassFixture<GameServerFixture> {
    public LanguageStatsTests(GameServerFixture server) { }

    // The localization object as a scene holds it, with the language texts its inspector would list.
    static void AddLocalization() {
        var go = new GameObject("Localization");
        // The object is made inactive before the component is added, so in Unity's order Awake and
        // OnEnable run only when it is activated again, after languages has already been filled.
        go.SetActive(false);
        go.AddComponent<CustomLocalization>().languages = new[] { Texts("English", "Quit=Quit"), Texts("Russian", "Quit=Выход") };
        go.SetActive(true);
    }

    static TextAsset Texts(string language, string text) {
        var asset = new TextAsset { name = language };
        // TextAsset.bytes has no public setter, so its non-public setter is reached by reflection
        // (GetSetMethod(true)) to give the asset its key=value text.
        typeof(TextAsset).GetProperty("bytes").GetSetMethod(true).Invoke(asset, new object[] { Encoding.UTF8.GetBytes(text) });
        return asset;
    }

    [Fact]
    public void LanguageIsDetectedSwitchedInTheMenuAndKeptForTheNextStart() {
        StartTests.NewDevice();
        AddLocalization();
        Assert.Equal("English", Localization.language);
        MenuTests.OpenMainMenu();
        // The label is taken now, while the menu is in English, so the same label can be checked
        // again after the switch to show that visible text updates in place.
        var quit = MainMenu.GetButtonPanel().GetComponentsInChildren<UILocalize>().First(l => l.key == "Quit").GetComponent<UILabel>();
        Assert.Equal("Quit", quit.text);

        // Many languages: the small menu's language button opens the picker.
        Object.FindObjectOfType<LanguageSelectorSmall>().smallLanguageButton.SendMessage("OnClick");
        EngineLoop.RunFor(1f);
        var russian = Object.FindObjectsOfType(typeof(LanguageButton)).Cast<LanguageButton>().First(b => b.label.text == "Russian");
        russian.SendMessage("OnClick");
        Assert.Equal(Language.Russian, Session.CurrentLanguage);
        Assert.Equal("Выход", Localization.Get("Quit"));
        Assert.Equal("Выход", quit.text);

        // Reset and a fresh AddLocalization stand in for the next start of the game; Russian here
        // means the choice made in the picker outlived the reset.
        EngineLoop.Reset();
        AddLocalization();
        Assert.Equal("Russian", Localization.language);
    }

    [Fact]
    public void BugReportAndQuitReachTheStatisticsReporter() {
        // The socket is bound before statistics are turned on, so packets the game sends to this
        // port queue in its buffer and none arrive before anything is listening.
        using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8044))) {
            GlobalSetup.StatisticEnabled = true;
            MenuTests.OpenMainMenu();
            Object.FindObjectOfType<LanguageSelectorSmall>().bugButton.SendMessage("OnClick");
            EngineLoop.RunFor(1f);
            // Its buttons copy the player's id and send the message.
            var popup = Object.FindObjectOfType<ReportBugPopup>();
            popup.transform.Find("CopyUid").gameObject.SendMessage("OnClick");
            Assert.Equal(GlobalSetup.DeviceID, NGUITools.clipboard);
            popup.message.value = "the tower does not shoot";
            popup.transform.Find("SendReport").gameObject.SendMessage("OnClick");
            // Without this 5000 ms limit, Received would block forever if no matching packet ever
            // came; with it, Receive throws and the test fails.
            listener.Client.ReceiveTimeout = 5000;
            Assert.Contains("\"support\"", Received(listener, "the tower does not shoot"));

            // Quitting from the main menu sends the quit statistic.
            MenuTests.ClosePopups();
            MenuTests.MenuButton("Quit").SendMessage("OnClick");
            EngineLoop.RunFor(1f);
            Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.SendMessage("OnClick");
            // One extra frame lets the confirmed quit run and send its statistic, which must carry
            // the current login token.
            EngineLoop.Step();
            Assert.Contains(Session.IntegrationService.CurrentAuth.loginToken, Received(listener, "game_quit"));
        }
    }

    /// <summary>
    /// Reads packets one by one, discards each one that lacks the text, and returns the first that
    /// has it. Packets that are skipped are lost, so the quit check can never see the bug report
    /// packet.
    /// </summary>
    static string Received(UdpClient listener, string text) {
        string packet;
        do {
            var from = new IPEndPoint(IPAddress.Any, 0);
            packet = Encoding.UTF8.GetString(listener.Receive(ref from));
        } while (!packet.Contains(text));
        return packet;
    }
}
