using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

// Players on the game-server stand-in: the one on this device logs in through IntegrationService as the main
// menu starts it; others talk to the server over plain HTTP with the scripts' own request classes.
static class ServerPlayers {
    static readonly HttpClient Http = new HttpClient();

    sealed class Callback : IntegrationCallback {
        public void OnLoginFailed(string message) { }
        public void OnConnectionFailed(string errorMessage) { }
        public void OnAuthorizationSuccessSaveReady() { }
        public void OnRubiesChanged() { }
        public void OnLoadFromBackup() { }
        public void OnFriendsReceived() { }
        public void OnPaymentSystemInit() { }
    }

    // The device's player: the standalone service logs in with the device id it is given.
    public static IntegrationService LogIn(string deviceId) {
        // The scripts' singletons outlive a test's engine; the service of an earlier test must not block this one.
        ((IDictionary)typeof(SingletonScript).GetField("singletons", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        var go = new GameObject("IntegrationService");
        go.AddComponent<DalderioStandalonePaymentService>().OverwriteUserId(deviceId);
        var service = go.AddComponent<IntegrationService>();
        service.StartSystem(new Callback());
        Until(() => service.IsAuthorized() && service.Ready);
        return service;
    }

    public static void Until(System.Func<bool> condition, float seconds = 20f) {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!condition()) {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "condition not reached in " + seconds + " s");
            EngineLoop.RunFor(0.05f);
        }
    }

    // Another player: logs in by its device id and returns its login token.
    public static string Other(string deviceId, string nick) {
        string token = Post(new DeviceAuthRequest(deviceId, "DUA", string.Empty), null).GetString("loginToken");
        Post(new SyncMyInfoRequest(nick, null, null, 0, "English"), token);
        return token;
    }

    public static JsonObject Post(Request request, string token) {
        return JsonObject.Parse(PostText(request, token));
    }

    // A request sent with an array carries the array's items under "items", as WWWRequestEncoder sends it.
    public static string PostText(Request request, string token, params AbstractRequest[] items) {
        var body = JsonObject.Parse(request.Serialize());
        if (items.Length > 0) {
            var array = new JSONArray();
            foreach (var item in items) array.Add(JsonObject.Parse(item.Serialize()));
            body.Add("items", array);
        }
        var message = new HttpRequestMessage(HttpMethod.Post, GlobalSetup.LobbyServerAddress + request.url) {
            Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json")
        };
        if (token != null) message.Headers.Add("loginToken", token);
        return Http.SendAsync(message).Result.Content.ReadAsStringAsync().Result;
    }
}

public class SocialTests : EngineTest, IClassFixture<GameServerFixture> {
    public SocialTests(GameServerFixture server) { }

    static string NewId(string name) { return name + "-" + System.Guid.NewGuid().ToString("N"); }

    [Fact]
    public void FriendsListShowsAFriendsInfoAndSendsHimALife() {
        string bobId = NewId("bob");
        string bob = ServerPlayers.Other(bobId, "Bob");
        ServerPlayers.PostText(new ReportTransactionsRequest(), bob, new Transaction(WealthType.LIVES, -1, 4, TransactionType.SpendLife));
        // The social network's friend list of Ann, this device's player, as the server keeps it.
        StartTests.NewDevice();
        string annId = GlobalSetup.DeviceID;
        ServerPlayers.Post(new SyncFriendsRequest(new List<SyncFriend> { new SyncFriend(bobId, "Bob", null, "Smith") }), ServerPlayers.Other(annId, "Ann"));

        // The start's menu shows her friend list, a row for Bob.
        var service = StartTests.OpenMainMenu();
        ServerPlayers.Until(() => FriendList.GetInstance() != null && FriendList.GetInstance().GetComponentInChildren<FriendButton>() != null);
        var row = FriendList.GetInstance().GetComponentsInChildren<FriendButton>().Single();
        ServerPlayers.Until(() => row.RatingLabel.text == "1200");
        Assert.Equal("Bob\nSmith", row.FriendFullNameLabel.text);

        EngineLoop.Step();
        // Bob has lost a life, so the row offers a gift.
        Assert.True(row.SendGiftButton.gameObject.activeSelf);
        row.SendGiftButton.gameObject.SendMessage("OnClick");
        Assert.False(service.LoginData.CanGiftsBeSentNow);
        JsonObject ping = null;
        ServerPlayers.Until(() => (ping = ServerPlayers.Post(new PingRequest(), bob)).GetArray("gifts") != null);
        Assert.Equal(annId, System.Linq.Enumerable.First(ping.GetArray("gifts")).Obj.GetString("uid"));
        Assert.Contains("\"type\":\"LIVES\",\"balance\":5", ServerPlayers.PostText(new GetWealthRequest(), bob));

        // The gift sent, the list's rows are made anew (their buttons work from their start).
        EngineLoop.Step();
        FriendList.GetInstance().GetComponentInChildren<FriendButton>().ProfileButton.gameObject.SendMessage("OnClick");
        var profile = Object.FindObjectOfType<FriendProfilePopup>();
        Assert.Contains("1200", profile.StatsLabel.text);
        Assert.Contains(bobId, profile.StatsLabel.text);
    }

    // Job 14: the main menu's profile shows the player's rating; its rating button leads to the multiplayer menu, whose
    // leagues show his league, rank and division; its sync button to the log-in form.
    [Fact]
    public void LeaguesPopupShowsMyLeagueAndDivisionAndProfileMyRating() {
        ServerPlayers.Other(NewId("bob"), "Bob");
        StartTests.NewDevice();
        ServerPlayers.Other(GlobalSetup.DeviceID, "Ann");
        StartTests.OpenMainMenu();
        MenuTests.ClosePopups();
        MenuTests.MenuButton("MyProfile").SendMessage("OnClick");
        var profile = Object.FindObjectOfType<ProfilePanel>();
        ServerPlayers.Until(() => profile.rating.text == "[rank] 1200");
        Assert.Equal("Ann", profile.myFriendButton.FriendFullNameLabel.text);

        MenuInput.Click(profile.ratingButton.gameObject);
        MenuInput.ClickChoice(Localization.Get("Leagues"));
        var leagues = Object.FindObjectOfType<LeaguesPopup>();
        ServerPlayers.Until(() => leagues.playerTable.transform.childCount >= 2);
        Assert.Equal("1200", leagues.myRankLabel.text);
        Assert.Equal(Localization.Get("LeagueNameSilver"), leagues.leagueNameLabel.text);
        Assert.Equal(WidgetState.Active, leagues.leagueIcons[(int)League.Silver].icon.state);
        var names = new List<string>();
        foreach (var row in leagues.playerTable.GetComponentsInChildren<LeaguePlayerRow>()) names.Add(row.playerName.text);
        Assert.Contains("Ann", names);
        Assert.Contains("Bob", names);
        // The profile's sync button leads to the log-in form.
        MenuInput.Click(profile.syncButton.gameObject);
        Assert.Equal(MainMenu.MainMenuState.Login, StartTests.MenuState());
    }

    [Fact]
    public void MassGiftGoesToTheCheckedFriendsAndGiftsThenWaitTheirIntervalEvenAfterLoggingInAgain() {
        string annId = NewId("ann"), bobId = NewId("bob"), carlId = NewId("carl");
        string bob = ServerPlayers.Other(bobId, "Bob"), carl = ServerPlayers.Other(carlId, "Carl");
        ServerPlayers.Post(new SyncFriendsRequest(new List<SyncFriend> { new SyncFriend(bobId, "Bob", null, null), new SyncFriend(carlId, "Carl", null, null) }),
            ServerPlayers.Other(annId, "Ann"));
        var service = ServerPlayers.LogIn(annId);
        ServerPlayers.Until(() => service.GetFriendsCount() == 2);

        GuiBase.SendMassGift();
        var invite = Object.FindObjectOfType<InviteFriendsPopup>();
        EngineLoop.Step();
        // Carl's row unticked: the gift goes to Bob alone.
        MenuInput.Click(invite.GetComponentsInChildren<FriendButton>().Single(b => b.friendInfo.uid == carlId).gameObject);
        invite.sendGiftsButton.gameObject.SendMessage("OnClick");
        ServerPlayers.Until(() => ServerPlayers.PostText(new PingRequest(), bob).Contains(annId));
        Assert.DoesNotContain(annId, ServerPlayers.PostText(new PingRequest(), carl));
        Assert.NotNull(Object.FindObjectOfType<MultipleGiftSentPopup>());

        // A second gift within the interval is not sent, not even after logging in again.
        GuiBase.SendGiftPopup(null, service.GetFriendInfo(bobId));
        Assert.NotNull(Object.FindObjectOfType<GiftNotSentTimerPopup>());
        Object.Destroy(service.gameObject);
        service = ServerPlayers.LogIn(annId);
        Assert.False(service.LoginData.CanGiftsBeSentNow);
        Assert.DoesNotContain(annId, ServerPlayers.PostText(new PingRequest(), bob));

        // Bob's gift reaches Ann with her ping: its popup names him.
        ServerPlayers.Post(new GiftRequest(new List<string> { annId }, "DUA", GiftType.LIFE), bob);
        SmallItemPopup received = null;
        ServerPlayers.Until(() => (received = Object.FindObjectOfType<SmallItemPopup>()) != null, 60);
        Assert.Equal(string.Format(Localization.Get("GiftReceived"), "Bob"), received.PopupName.text);
    }

    [Fact]
    public void SharingOpensTheShareDialogAndSocialLogInLeavesThePlayerAsHeWas() {
        StartTests.NewDevice();
        var service = StartTests.OpenMainMenu();
        // The share button of the day's bonus popup: the share dialog opens on the partner's page, the popup closes.
        var bonus = Object.FindObjectOfType<DailyBonusPopup>();
        string output = Output(() => bonus.ShareButtons.SendMessage("OnClick"));
        Assert.Contains("OpenUrl http://www.facebook.com/sharer.php?", output);
        Assert.Contains(WWW.EscapeURL(service.GetPartnerUrl()), output);
        Assert.False(bonus.IsActive());

        // The menu's social log-in button opens its popup (for a player who has played: has a save).
        SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign).SaveProgress(false);
        MenuTests.MenuButton("LoginWithFacebook").SendMessage("OnClick");
        var popup = Object.FindObjectOfType<LoginWithFacebookPopup>();
        EngineLoop.Step();
        // The social network's log-in (never logged in here) ends in a new log-in by the device.
        var before = service.CurrentAuth;
        popup.LoginButton.gameObject.SendMessage("OnClick");
        ServerPlayers.Until(() => service.CurrentAuth != null && service.CurrentAuth != before);
        Assert.Equal(GlobalSetup.DeviceID, service.GetClientUid());
        Assert.False(service.IsLoggedIn());
    }
}
