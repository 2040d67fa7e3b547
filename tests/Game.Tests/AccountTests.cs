/*
 * End-to-end tests of e-mail accounts, logout and login, server saves and their merge with the
 * local save, and the daily bonus and gift cards, driven through the main menu against one server
 * fixture. Helpers act as another device by posting straight to the server with their own token,
 * and read back the server's save hash and bonus gold. Tests wait on conditions with RunUntil
 * rather than fixed frame counts. Restart ends the run and starts the program again on the same
 * device, so later assertions see only what prefs and the server kept.
 */
using System.Linq;
using System;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

// Jobs 2, 4 and 12: accounts, server saves and their merge, the daily bonus and gift cards, against the server stand-in.
public class AccountTests : EngineTest, IClassFixture<GameServerFixture> {
    /// <summary>
    /// xUnit builds one GameServerFixture for all tests of this class, so accounts, saves and gift
    /// cards made by one test stay on the server; tests use distinct e-mails and a fresh card
    /// serial for that reason.
    /// </summary>
    readonly GameServerFixture server;

    public AccountTests(GameServerFixture server) {
        this.server = server;
        // xUnit runs the constructor before each test, so each test begins on a new device.
        StartTests.NewDevice();
    }

    string Post(string url, JsonObject body, string token) {
        return StartTests.Post(server, url, body.ToString(), token);
    }

    // A player of another device, with an e-mail account and a server save of the given bonus gold.
    void OtherAccount(string email, string password, int bonusGold) {
        // The e-mail doubles as the uid of a device login, whose token then registers the account
        // with the Base64 of the password's hash and uploads its first save.
        string token = StartTests.Token(StartTests.Post(server, "auth/login", "{\"uid\":\"" + email + "\"}"));
        Post("account/register", new JsonObject { { "email", email }, { "password", Convert.ToBase64String(Encryption.Hash(password)) } }, token);
        UploadSave(token, null, bonusGold);
    }

    // Another device's save of the player, made after the save of hash lastHash; its hash.
    string UploadSave(string token, string lastHash, int bonusGold) {
        // A default human-campaign save with the extra bonus gold; its text goes as UTF-8 Base64
        // with its hash and the current save format.
        SessionPlayer save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        save.AddBonusGold(bonusGold);
        string hash;
        string text = save.GetSaveTextAndHash(out hash);
        var body = new JsonObject { { "data", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)) }, { "desc", "other" },
            { "currentSaveHash", hash }, { "format", GlobalSetup.CurrentSaveFormatVersion } };
        // lastSaveHash is sent only to chain this save after a known one; the first save of an
        // account goes without it.
        if (lastHash != null) body.Add("lastSaveHash", lastHash);
        // The test fails here unless the server answers with SaveLogInfo.
        Assert.Contains("SaveLogInfo", Post("save", body, token));
        return hash;
    }

    string ServerSaveHash(string token) {
        string reply = Post("save/info", new JsonObject(), token);
        // Null while the account has no save, so callers can poll it in RunUntil until an upload
        // lands.
        return reply.Contains("NoSavesFound") ? null : JsonObject.Parse(reply).GetString("saveHash");
    }

    int ServerBonusGold(string token) {
        // The hash is fetched before save/load, and the downloaded bytes are read against it.
        return (int)SessionPlayer.LoadProgressFromBytes(ServerSaveHash(token),
            System.Text.Encoding.UTF8.GetBytes(Post("save/load", new JsonObject(), token))).BonusGold;
    }

    // The program starts again on this device: same prefs and device id, nothing else of the last run.
    internal static void Restart() {
        EngineLoop.Reset();
        StartTests.NewDevice(true);
    }

    // Fills the immediate-mode form of the main menu with the texts and presses its button.
    static void Submit(string button, params string[] texts) {
        // The texts are typed before the click, so the form holds them when the localized button
        // is pressed; Step runs a frame to handle the press.
        EngineLoop.Type(texts);
        EngineLoop.Click(Localization.Get(button));
        EngineLoop.Step();
    }

    [Fact]
    public void RegisterLogOutAndLogInWithAnotherEmailSwitchesToThatAccountsSave() {
        OtherAccount("other@test.example", "secret", 700);
        IntegrationService service = StartTests.OpenMainMenu();
        MenuTests.ClosePopups();
        MenuTests.MenuButton("Profile").SendMessage("OnClick");
        MenuTests.MenuButton("Register").SendMessage("OnClick");
        // An e-mail already registered is refused: the screen shows the server's error and Back leads to the form again.
        Submit("Register", "other@test.example", "mine", "mine");
        // registrationError is private to MainMenu, so reflection reads it; null counts as no
        // error yet.
        RunUntil(() => ((string)typeof(MainMenu).GetField("registrationError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(MainMenu.GetInstance()) ?? "").Contains("EmailAlreadyRegistered"), 30f, true);
        Submit("Back");
        Assert.Equal(MainMenu.MainMenuState.Register, StartTests.MenuState());
        Submit("Register", "me@test.example", "mine", "mine");
        RunUntil(() => StartTests.MenuState() == MainMenu.MainMenuState.Profile && MenuTests.MenuButton("Logout") != null, 30f, true);
        Assert.True(service.IsLoggedIn());
        // A fresh save with 250 bonus gold is sent to the newly registered account, and the wait
        // ends only once the server returns that amount and the service is ready.
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.Save.AddBonusGold(250);
        Session.SaveToServer();
        string registeredToken = service.CurrentAuth.loginToken;
        RunUntil(() => ServerSaveHash(registeredToken) != null && ServerBonusGold(registeredToken) == 250 && service.Ready);

        MenuTests.MenuButton("Logout").SendMessage("OnClick");
        Assert.False(service.HasCredintials());
        // The device goes on as a player of its own, from a default save; the account keeps its save.
        RunUntil(() => service.CurrentAuth.loginToken != registeredToken && SessionPlayer.LoadProgressRaw(string.Empty).BonusGold == 0
            && MenuTests.MenuButton("Login") != null, 30f, true);
        Assert.Equal(250, ServerBonusGold(registeredToken));
        MenuTests.MenuButton("Login").SendMessage("OnClick");
        Submit("Login", "other@test.example", "secret");
        RunUntil(() => StartTests.MenuState() == MainMenu.MainMenuState.Profile && Session.Save != null, 30f, true);
        Assert.True(service.IsLoggedIn());
        // The other account's 700-gold save replaces the local one.
        Assert.Equal(700, (int)Session.Save.BonusGold);
    }

    [Fact]
    public void LogInWithAWrongPasswordIsRefusedAndForgetsTheCredentials() {
        OtherAccount("refused@test.example", "secret", 0);
        IntegrationService service = StartTests.OpenMainMenu();
        string deviceToken = service.CurrentAuth.loginToken;

        // Empty callbacks: the test checks the state left behind, not the callbacks.
        service.Login("refused@test.example", "wrong", () => { }, s => { });
        RunUntil(() => StartTests.MenuState() == MainMenu.MainMenuState.Login);
        Assert.False(service.HasCredintials());
        // The device token is unchanged, so the refused login keeps the device's own session.
        Assert.Equal(deviceToken, service.CurrentAuth.loginToken);
    }

    [Fact]
    public void ServerSaveDiffersFromAChangedLocalSaveSoTheMergeDialogOffersBothAndTheServerOneIsTaken() {
        IntegrationService service = StartTests.OpenMainMenu();
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.SaveToServer();
        string hash = null;
        RunUntil(() => (hash = ServerSaveHash(service.CurrentAuth.loginToken)) != null);
        // The hash the server holds is the one the device stored in prefs for its save.
        Assert.Equal(PlayerPrefs.GetString(SessionPlayer.SaveFileHash(string.Empty, SessionPlayer.RWMode.Read)), hash);
        // Both change: the server save from another device, the local one here.
        UploadSave(service.CurrentAuth.loginToken, hash, 300);
        Session.Save.AddBonusGold(50);
        Session.SoftSave();

        Restart();
        Application.LoadLevel("MainMenu");
        Transform shown = null;
        // The dialog counts as shown only once Button2's label no longer reads the localized
        // Loading text.
        RunUntil(() => GuiBase.PanelCenter != null && (shown = GuiBase.PanelCenter.transform.Cast<Transform>().FirstOrDefault(t => t.name == "MergeDialog(Clone)")) != null
            && shown.FindChild("Button2").FindChild("Label").GetComponent<UILabel>().text != Localization.Get("Loading"), 30f, true);

        shown.FindChild("Button2").gameObject.SendMessage("OnClick");
        RunUntil(() => Session.IntegrationService.Ready && Session.Save != null && Session.Save.BonusGold == 300);
        // The taken server save is also the one written locally.
        Assert.Equal(300, (int)SessionPlayer.LoadProgressRaw(string.Empty).BonusGold);
    }

    [Fact]
    public void StartDownloadsAServerSaveNewerThanTheLocalAndUploadsALocalSaveNewerThanTheServers() {
        IntegrationService service = StartTests.OpenMainMenu();
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.SaveToServer();
        string hash = null;
        RunUntil(() => (hash = ServerSaveHash(service.CurrentAuth.loginToken)) != null && service.Ready);

        // Only the server save changed (another device): the start brings it down.
        string other = UploadSave(service.CurrentAuth.loginToken, hash, 900);
        Restart();
        service = StartTests.OpenMainMenu();
        Assert.Equal(900, (int)Session.Save.BonusGold);

        // Only the local save changed: the start sends it up.
        Session.Save.AddBonusGold(50);
        Session.SoftSave();
        Restart();
        service = StartTests.OpenMainMenu();
        // After the restart the upload is awaited by the server hash moving off the other device's
        // one; 900 plus the local 50 gives 950.
        RunUntil(() => ServerSaveHash(service.CurrentAuth.loginToken) != other);
        Assert.Equal(950, ServerBonusGold(service.CurrentAuth.loginToken));
    }

    [Fact]
    public void DailyBonusComesOnceADayAndAGiftCardGivesItsGoldOnce() {
        // A gift card made by whoever runs the server.
        string card = "CARD-" + Guid.NewGuid().ToString("N");
        // A serial from a new Guid, so the card is unused on the shared server.
        StartTests.Post(server, "../admin/giftCards", new JsonObject { { "serial", card }, { "rewardType", "GOLD" }, { "amount", 2500 } }.ToString());
        IntegrationService service = StartTests.OpenMainMenu();
        Session.Save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.SoftSave();
        // Opening the menu on a new save shows the daily bonus popup, which is closed here before
        // the card is tried.
        UnityEngine.Object.FindObjectOfType<DailyBonusPopup>().Close();

        // The same card twice: the first pass, by button, must bring bonus gold to 3500; the
        // second, by Enter, must end in a ConfirmPopup instead.
        for (int i = 0; i < 2; i++) {
            GuiBase.GiftCardPopup(null);
            GiftCardPopup popup = UnityEngine.Object.FindObjectOfType<GiftCardPopup>();
            popup.message.value = card;
            // Its button, then its input's Enter.
            if (i == 0) MenuInput.Click(popup.transform.Find("ActivateGiftCard").gameObject); else EngineLoop.Press(KeyCode.Return);
            RunUntil(() => UnityEngine.Object.FindObjectOfType<GiftCardPopup>() == null && (i == 0 ? Session.Save.BonusGold == 3500 : UnityEngine.Object.FindObjectOfType<ConfirmPopup>() != null));
        }
        // The saved bonus gold is still 3500, so the second use added nothing.
        Assert.Equal(3500, (int)Session.LoadSave(false).BonusGold);

        Restart();
        StartTests.OpenMainMenu();
        // Starting again on the same device shows no second daily bonus popup.
        Assert.Null(UnityEngine.Object.FindObjectOfType<DailyBonusPopup>());
    }
}
