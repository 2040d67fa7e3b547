using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DuelChatTests : EngineTest, IClassFixture<GameServerFixture> {
    readonly GameServerFixture server;

    public DuelChatTests(GameServerFixture server) { this.server = server; }

    static string NewId(string name) { return name + "-" + System.Guid.NewGuid().ToString("N"); }

    // Ann on this device, with Bob (another device, whose login token is returned) as her friend, at the start's menu.
    static IntegrationService AnnAndFriendBob(out string annId, string bobId, out string bob) {
        bob = ServerPlayers.Other(bobId, "Bob");
        StartTests.NewDevice();
        annId = GlobalSetup.DeviceID;
        ServerPlayers.Post(new SyncFriendsRequest(new List<SyncFriend> { new SyncFriend(bobId, "Bob", null, null) }), ServerPlayers.Other(annId, "Ann"));
        var service = StartTests.OpenMainMenu();
        ServerPlayers.Until(() => service.FriendExists(bobId));
        return service;
    }

    static string Invitation(string token) {
        return ServerPlayers.Post(new DuelGetInvite(), token).GetString("uid");
    }

    // Opens the duel notice of the small menu once it shows, and accepts or declines the invitation.
    internal static DuelRequestPopup Answer(LanguageSelectorSmall menu, bool accept) {
        ServerPlayers.Until(() => menu.duelInvitationWaitingButton.gameObject.activeSelf, 60);
        menu.duelInvitationWaitingButton.gameObject.SendMessage("OnClick");
        var request = Object.FindObjectOfType<DuelRequestPopup>();
        EngineLoop.Step();
        (accept ? request.AcceptDuelButton : request.DeclineDuelButton).gameObject.SendMessage("OnClick");
        ServerPlayers.Until(() => !menu.duelInvitationWaitingButton.gameObject.activeSelf);
        return request;
    }

    [Fact]
    public void DuelIsCreatedAndCancelledThenDeniedThenAcceptedStartedAndFinished() {
        string annId, bobId = NewId("bob"), bob;
        var service = AnnAndFriendBob(out annId, bobId, out bob);
        // The menus' small panel shows the duel notices.
        var menu = Object.FindObjectOfType<LanguageSelectorSmall>();

        // Ann challenges Bob (the friend row's and the profile's duel button open this popup).
        GuiBase.CreateDuelPopup(service.GetFriendInfo(bobId), null);
        Assert.Equal("Bob", Object.FindObjectOfType<CreateDuelPopup>().FriendNameLabel.text);
        ServerPlayers.Until(() => menu.duelWaitingButton.gameObject.activeSelf);
        Assert.Equal(annId, Invitation(bob));
        // The small menu's notice opens the waiting popup, which cancels the challenge.
        menu.duelWaitingButton.gameObject.SendMessage("OnClick");
        var waiting = Object.FindObjectOfType<WaitingDuelPopup>();
        Assert.Equal("Bob", waiting.FriendNameLabel.text);
        EngineLoop.Step();
        waiting.CancelDuelButton.gameObject.SendMessage("OnClick");
        ServerPlayers.Until(() => !menu.duelWaitingButton.gameObject.activeSelf);
        Assert.Null(Invitation(bob));

        // Bob challenges Ann: her ping brings the notice, whose popup declines, then (his second challenge) accepts.
        ServerPlayers.Post(new DuelRequest(annId, GlobalSetup.NetworkProtocolVersion), bob);
        var request = Answer(menu, false);
        Assert.Equal("Bob", request.FriendNameLabel.text);
        // A denied challenge is no longer Bob's to cancel.
        Assert.Contains("NoDuel", ServerPlayers.PostText(new DuelCancel(), bob));
        ServerPlayers.Post(new DuelRequest(annId, GlobalSetup.NetworkProtocolVersion), bob);
        var multiplayer = The.Multiplayer;
        Answer(menu, true);

        // Accepting opens the race pick of the duel's game, which Bob, who challenged, hosts; its decline ends the duel
        // for both, and Bob has no game left to ask for.
        ServerPlayers.Until(() => Object.FindObjectOfType<DuelPickRacePopup>() != null);
        var pick = Object.FindObjectOfType<DuelPickRacePopup>();
        Assert.Equal("Bob", pick.enemyFriendButton.FriendFullNameLabel.text);
        Assert.True(ServerPlayers.Post(new DuelStart(), bob).GetBoolean("isHost"));
        pick.DeclineDuelButton.gameObject.SendMessage("OnClick");
        RunUntil(() => pick == null, 5);
        ServerPlayers.Until(() => ServerPlayers.PostText(new DuelStart(), bob).Contains("NoDuel"));

        // Bob's own program (this test assembly's entry) accepts Ann's challenge from its menu and asks for the game at
        // once; her ping opens her race pick all the same, as the host, and both programs play the duel.
        ServerPlayers.Post(new SyncFriendsRequest(new List<SyncFriend> { new SyncFriend(annId, "Ann", null, null) }), bob);
        MultiplayerTests.NetworkScenes(server.Url);
        var lines = new List<string>();
        var peer = MultiplayerTests.StartPeer(lines, "duel", server.Url, "0", bobId);
        try {
            GuiBase.CreateDuelPopup(service.GetFriendInfo(bobId), null);
            ServerPlayers.Until(() => Object.FindObjectOfType<DuelPickRacePopup>() != null, 60);
            Assert.False(menu.duelWaitingButton.gameObject.activeSelf);
            Multiplayer.ServerPort = GameServerFixture.FreePort();
            Object.FindObjectOfType<DuelPickRacePopup>().transform.Find("StartGameHuman").gameObject.SendMessage("OnClick");
            Assert.True(Network.isServer);
            Assert.Equal(ServerPlayers.Post(new DuelStart(), bob).GetString("gameId"), multiplayer.gameId);
            RunUntil(() => MultiplayerTests.LevelStarted() && MultiplayerTests.Mains() == 2, 60f, true);
            RunUntil(() => MultiplayerTests.Said(lines, "PEER level"), 20f, true);
            Assert.Contains("started True mains 2", lines.Last());
        } finally {
            if (!peer.HasExited) peer.Kill();
        }
        // Bob's program has left, its side with it: Ann has won, which finishes the duel for both; back in the main menu
        // (the statistics' button) her friend list shows Bob.
        ServerPlayers.Until(() => The.gameLogic.GameEnded, 60);
        ServerPlayers.Until(() => ServerPlayers.PostText(new DuelStart(), bob).Contains("NoDuel"));
        MenuInput.ClickChoice(Localization.Get("MainMenu"));
        ServerPlayers.Until(() => FriendList.GetInstance() != null && FriendList.GetInstance().GetComponentInChildren<FriendButton>() != null);
    }

    [Fact]
    public void ChatSendsMyLinesAndShowsOthers() {
        string bob = ServerPlayers.Other(NewId("bob"), "Bob");
        MenuTests.OpenMainMenu();

        // The chat input of the menu's friend list; its prefab hands the input's Enter to it.
        var chat = FriendList.GetInstance().chatInput;
        var input = chat.GetComponent<UIInput>();
        // Entering multiplayer joins the chat.
        MenuTests.MenuButton("Multiplayer").SendMessage("OnClick");
        ServerPlayers.Until(() => chat.textList.textLabel.text.Length > 0);
        string room = Localization.language, me = Session.IntegrationService.GetMyInfo().name;
        Assert.Contains("\"text\":\"" + me + "\",\"time\"", ServerPlayers.PostText(new GetChatRequest(0, room), bob));
        // Enter, released, selects the input for typing.
        EngineLoop.Press(KeyCode.Return);
        EngineLoop.RunFrames(2);
        Assert.True(input.isSelected);
        input.value = "hello";
        input.Submit();
        Assert.Equal(string.Empty, input.value);
        // A poll goes out while the line is on its way.
        EngineLoop.RunFor(1.1f);
        ServerPlayers.Until(() => ServerPlayers.PostText(new GetChatRequest(0, room), bob).Contains(me + ": hello"));

        ServerPlayers.Post(new SendMessageRequest(0, "Bob: hi Ann", room, MsgType.Msg), bob);
        ServerPlayers.Until(() => chat.textList.textLabel.text.Contains("Bob: hi Ann"));
        // Each line shows once, though sending and polling both bring it.
        EngineLoop.RunFor(3f);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(chat.textList.textLabel.text, me + ": hello"));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(chat.textList.textLabel.text, "Bob: hi Ann"));
    }
}
