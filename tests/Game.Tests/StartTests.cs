using System.Net.Http;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// The start (job 1): the scenes the start opens, the device log-in against the server stand-in.
public class StartTests : EngineTest, IClassFixture<GameServerFixture> {
    static readonly HttpClient Http = new HttpClient();
    readonly GameServerFixture server;

    public StartTests(GameServerFixture server) {
        this.server = server;
        NewDevice();
    }

    // A new start of the program (on a new device: without the device id of the earlier run).
    internal static void NewDevice(bool sameDevice = false) {
        ForgetLastRun();
        if (!sameDevice) typeof(GlobalSetup).GetField("deviceId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineLoop.SceneLoader = name => Scenes.Open(name);
    }

    internal static MainMenu.MainMenuState MenuState() {
        return (MainMenu.MainMenuState)typeof(MainMenu).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainMenu.GetInstance());
    }

    // Opens the main menu scene and runs until the menu shows its buttons with the device logged in; in real time, as
    // the log-in waits for its answer a few real seconds.
    internal static IntegrationService OpenMainMenu(string scene = "MainMenu") {
        Application.LoadLevel(scene);
        RunUntil(() => MainMenu.GetInstance() != null && MenuState() == MainMenu.MainMenuState.Main
            && Session.IntegrationService.IsAuthorized() && Session.IntegrationService.Ready, 30f, true);
        return Session.IntegrationService;
    }

    // A request to the server stand-in as another client sends it; the reply text.
    internal static string Post(GameServerFixture server, string url, string json, string token = null) {
        var request = new HttpRequestMessage(HttpMethod.Post, server.Url + "/rest/" + url) { Content = new StringContent(json, Encoding.UTF8) };
        if (token != null) request.Headers.Add("loginToken", token);
        return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
    }

    internal static string Token(string reply) {
        return Boomlagoon.JSON.JsonObject.Parse(reply).GetString("loginToken");
    }

    [Fact]
    public void StartGoesFromLogoThroughLoaderToMainMenuLoggedInByDeviceId() {
        IntegrationService service = OpenMainMenu("Logo");

        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(service.IsLoggedIn());
        // The token the game got is the server's, for the player of this device id.
        string reply = Post(server, "integration/friendInfo", "{\"uid\":\"" + GlobalSetup.DeviceID + "\"}", service.CurrentAuth.loginToken);
        Assert.Contains("\"_t\":\"FriendInfoResponse\"", reply);
        Assert.Contains(GlobalSetup.DeviceID, reply);
    }

    [Fact]
    public void StartAppliesTheDailyBonusToTheSaveAndPingsBringGifts() {
        IntegrationService service = OpenMainMenu();
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.SoftSave();

        // The day's bonus came with the log-in and shows; a gift another player sends comes with a ping.
        DailyBonusPopup popup = Object.FindObjectOfType<DailyBonusPopup>();
        Assert.NotNull(popup);
        string friend = Token(Post(server, "auth/login", "{\"uid\":\"friend-" + GlobalSetup.DeviceID + "\"}"));
        Assert.Contains("\"sent\":1", Post(server, "integration/gift", "{\"uids\":[\"" + GlobalSetup.DeviceID + "\"],\"giftType\":\"LIFE\"}", friend));
        RunUntil(() => Object.FindObjectOfType<SmallItemPopup>() != null, 60f);

        popup.Close();
        Assert.Equal(1000, (int)Session.LoadSave(false).BonusGold);
        Assert.Equal(1000, (int)SessionPlayer.LoadProgressRaw(string.Empty).BonusGold);
    }
}
