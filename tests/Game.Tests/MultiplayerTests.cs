using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 17: two copies of the program on this machine. The other copy is this test assembly started as a program
// (Main below), which plays its side through the main menu as a player would and prints the level it reached.
public class MultiplayerTests : EngineTest, IClassFixture<GameServerFixture> {
    readonly GameServerFixture server;

    public MultiplayerTests(GameServerFixture server) { this.server = server; }

    // The other program: `Game.Tests.dll create|quick <game server url> <port> [protocol]` creates a game from the
    // menu's "Create game" popup on that port, or asks for one from the "Quick play" popup; `duel <url> <port> <device
    // id>` logs in as that device and accepts the duel its menu tells of, and its race pick joins the duel's game. A
    // quick play is played twice: each game the other program gives up, this one goes back to the menu by its result
    // popup a few seconds later and prints its connection and rating there.
    public static int Main(string[] args) {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        GlobalSetup.LobbyServersUrl = args[1] + "/lobbies";
        GlobalSetup.LobbyServerAddressPayments = GlobalSetup.LobbyServerAddress = args[1] + "/rest/";
        Multiplayer.ServerPort = int.Parse(args[2]);
        bool duel = args[0] == "duel";
        if (duel) PlayerPrefs.SetString("DeviceID", args[3]);
        else if (args.Length > 3) GlobalSetup.NetworkProtocolVersion = int.Parse(args[3]);
        OpenMenu(args[1]);
        if (args[0] == "create") {
            ClickChoice("CreateGame");
            ClickButton<CreateMultiplayerGamePopup>("Play");
        } else if (duel) {
            DuelChatTests.Answer(UnityEngine.Object.FindObjectOfType<LanguageSelectorSmall>(), true);
            RunUntil(() => UnityEngine.Object.FindObjectOfType<DuelPickRacePopup>() != null, 20f, true);
            ClickButton<DuelPickRacePopup>("StartGameHuman");
        } else {
            QuickPlay();
        }
        Console.WriteLine("PEER listening " + Network.isServer);
        Console.Out.Flush();
        PlayLevel(args.Length > 3 && !duel ? 8f : 40f);
        for (int game = 0; game < 2 && args[0] == "quick"; game++) {
            RunUntil(() => The.gameLogic.GameEnded, 60f, true);
            EngineLoop.RunFor(3f, true);
            ToMenu();
            Console.WriteLine("PEER menu " + Network.peerType + " rating " + Rating());
            if (game == 0) {
                QuickPlay();
                PlayLevel(40f);
            }
        }
        return 0;
    }

    static void QuickPlay() {
        MultiplayerMenu();
        ClickChoice("QuickPlay");
        ClickButton<QuickPlayPopup>("Play");
    }

    static void PlayLevel(float seconds) {
        try {
            RunUntil(LevelStarted, seconds, true);
        } catch (Exception e) {
            Console.WriteLine("PEER failed " + e.Message);
        }
        if (LevelStarted()) {
            // This side researches the next tier (its main building's upgrade), which the other program sees.
            The.Players.Local.Increase(The.Players.Local.GetNextTierResearchCost());
            MenuInput.Click(GameUIPanel.GetTierButton().gameObject);
            EngineLoop.RunFor(2f, true);
        }
        Console.WriteLine("PEER level " + Application.loadedLevelName + " started " + LevelStarted() + " mains " + Mains());
    }

    // Gives the game up by the in-battle menu's quit.
    static void Quit() {
        MenuTests.InBattleMenu("QuitGame", true);
        MenuInput.Click(UnityEngine.Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
    }

    // Goes from the result popup back to the main menu.
    static void ToMenu() {
        MenuInput.ClickChoice(Localization.Get("MainMenu"));
        RunUntil(() => MenuTests.MenuButton("Multiplayer") != null, 20f, true);
    }

    // The player's rating, as the game server keeps it.
    static int Rating() {
        return (int)ServerPlayers.Post(new PlayerInfoRequest(), Session.IntegrationService.currentAuth.loginToken).GetNumber("rating");
    }

    internal static bool LevelStarted() {
        return The.gameLogic != null && The.gameLogic.GameStarted;
    }

    // The sides whose main building stands in this program's battle (each program makes its own side's).
    internal static int Mains() {
        return The.Players == null ? 0 : The.Players.players.Values.Count(p => p.Main != null);
    }

    // A level scene with what it holds (the test builds the map), the other scenes as the start opens them; the master
    // server (which the menu's Multiplayer sets) is the game server's, which keeps one on each of its addresses.
    internal static void NetworkScenes(string serverUrl) {
        EngineLoop.SceneLoader = scene => {
            if (scene.StartsWith("skirmish")) {
                // A network map's nodes and the units' and buildings' prefabs hold a NetworkView.
                foreach (var node in BattleMap.Build()) node.gameObject.AddComponent<NetworkView>();
                var prefabs = GameObject.Find("Prefabs").GetComponent<PrefabConfig>();
                foreach (var prefab in prefabs.Monsters.Cast<Component>().Concat(prefabs.Buildings)) prefab.gameObject.AddComponent<NetworkView>();
            }
            Scenes.Open(scene);
        };
        MasterServer.port = new Uri(serverUrl).Port;
    }

    // The main menu scene, and its multiplayer menu.
    static void OpenMenu(string serverUrl) {
        Scenes.Open("MainMenu");
        NetworkScenes(serverUrl);
        MultiplayerMenu();
    }

    static void MultiplayerMenu() {
        RunUntil(() => MenuTests.MenuButton("Multiplayer") != null, 20f, true);
        MenuTests.MenuButton("Multiplayer").SendMessage("OnClick");
    }

    // A button of the multiplayer menu's choices.
    static void ClickChoice(string key) {
        var label = UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().First(l => l.text == Localization.Get(key) && l.transform.parent.name == "Choice");
        label.transform.parent.gameObject.SendMessage("OnClick");
        EngineLoop.RunFrames(2);
    }

    // The button of the open popup that its prefab names after the handler it calls.
    static void ClickButton<T>(string handler) where T : IngamePopup {
        UnityEngine.Object.FindObjectOfType<T>().transform.Find(handler).gameObject.SendMessage("OnClick");
        EngineLoop.RunFrames(20);
    }

    // Starts the other program; answers its marked lines as they come.
    internal static Process StartPeer(List<string> lines, params string[] args) {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.Tests.dll") + "\" " + string.Join(" ", args)) {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        var process = Process.Start(start);
        process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("PEER")) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    internal static bool Said(List<string> lines, string prefix, int times = 1) {
        lock (lines) return lines.Count(l => l.StartsWith(prefix)) >= times;
    }

    // The other program creates a game (or asks for quick play); this one joins as join says, from the multiplayer
    // menu, and then plays on against it (when given). Answers the other program's line of the level it reached.
    string PlayAgainst(string role, Action<int> join, Func<bool> until, Action<List<string>> then = null, params string[] extra) {
        int port = GameServerFixture.FreePort();
        var lines = new List<string>();
        using (var peer = StartPeer(lines, new[] { role, server.Url, port.ToString() }.Concat(extra).ToArray())) {
            try {
                OpenMenu(server.Url);
                RunUntil(() => Said(lines, "PEER listening"), 25f, true);
                Assert.True(role != "create" || Said(lines, "PEER listening True"));
                join(port);
                RunUntil(() => until() && Said(lines, "PEER level"), 25f, true);
                then?.Invoke(lines);
                lock (lines) return lines.First(l => l.StartsWith("PEER level"));
            } finally {
                if (!peer.HasExited) peer.Kill();
            }
        }
    }

    // One program creates a game; this one connects to it by IP from the menu's "Connect by IP" popup. The
    // handshake (ReceiveClientInfoRPC, ReceiveLevelRPC) gives both the same level, both load it, the client tells
    // it is ready (OnClientReady) and the server starts the game on both sides. The other side's tier research
    // shows here, and ends in its next tier.
    [Fact]
    public void CreatedGameIsJoinedByIpAndBothProgramsStartTheSameLevel() {
        string peer = PlayAgainst("create", port => {
            ClickChoice("ConnectIp");
            var popup = UnityEngine.Object.FindObjectOfType<ConnectIpPopup>();
            popup.serverIp.input.value = "127.0.0.1";
            popup.serverPort.input.value = port.ToString();
            MenuInput.Click(popup.playButton.gameObject);
        }, () => LevelStarted() && Mains() == 2 && The.Players.Network1.Main.state == Building.State.Upgrading);
        Assert.Equal("Network2", The.Players.Local.player.ToString());
        Assert.Equal("PEER level " + Application.loadedLevelName + " started True mains 2", peer);
        Assert.StartsWith("skirmish", Application.loadedLevelName);
        RunUntil(() => The.Players.Network1.GetCurrentTier() == 2);
    }

    // The created game is registered with the master server (the game-server stand-in); this program finds it in
    // the menu's game list (after going from there to the "Create game" popup and back, by their buttons) and joins it
    // with the row's button, and both start the same level.
    [Fact]
    public void CreatedGameIsFoundInTheGameListAndJoined() {
        string peer = PlayAgainst("create", port => {
            ClickChoice("GameList");
            ClickButton<GameListPopup>("GoToCreateGame");
            ClickButton<CreateMultiplayerGamePopup>("GoToGameList");
            var popup = UnityEngine.Object.FindObjectOfType<GameListPopup>();
            GameListTableRow row = null;
            RunUntil(() => (row = popup.table.GetComponentsInChildren<GameListTableRow>().FirstOrDefault(r => r.IsEnabled())) != null, 10f, true);
            Assert.Contains("skirmish", row.comment.text); // the game's description
            row.joinButton.gameObject.SendMessage("OnClick");
        }, () => LevelStarted() && Mains() == 2);
        Assert.Equal("PEER level " + Application.loadedLevelName + " started True mains 2", peer);
    }

    // A port that is not a number is refused at once and the popup can be played again; a program of another
    // network protocol is told so by the server (WrongProtocolRPC): the popup shows the error, and no level is
    // loaded on either side.
    [Fact]
    public void ClientOfAnotherProtocolIsRefused() {
        ConnectIpPopup popup = null;
        string peer = PlayAgainst("create", port => {
            ClickChoice("ConnectIp");
            popup = UnityEngine.Object.FindObjectOfType<ConnectIpPopup>();
            popup.serverIp.input.value = "127.0.0.1";
            popup.serverPort.input.value = "abc";
            MenuInput.Click(popup.playButton.gameObject);
            MenuInput.Click(UnityEngine.Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
            Assert.True(popup.playButton.isEnabled);
            popup.serverPort.input.value = port.ToString();
            MenuInput.Click(popup.playButton.gameObject);
        }, () => popup.playButton.isEnabled, null, "2");
        Assert.Contains("started False", peer);
        Assert.True(The.gameLogic == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>(), l => l.text.Contains("server use protocol version 2, but you - 1"));
    }

    // Both programs ask for quick play: the game server's matchmaking pairs them and names the host, which creates
    // the game under the match's id on the master server; the other finds it there and connects, and both start
    // the same level. This one gives the game up and goes back to the menu while the other is still on its result
    // popup, and then the other: both are disconnected there, a lost and a won game, and play again, this one
    // (in the menu first) hosting; it gives up that game too and leaves first. Each game moved each rating once.
    [Fact]
    public void QuickPlayMatchesTwoProgramsIntoOneLevel() {
        string level = null;
        string peer = PlayAgainst("quick", port => {
            Multiplayer.ServerPort = GameServerFixture.FreePort();
            QuickPlay();
        }, () => LevelStarted() && Mains() == 2, lines => {
            level = Application.loadedLevelName;
            for (int game = 1; game <= 2; game++) {
                Quit();
                ToMenu();
                Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
                Assert.Equal(1200 - 25 * game, Rating());
                if (game == 1) QuickPlay();
                RunUntil(() => Said(lines, "PEER menu", game), 20f, true);
                lock (lines) Assert.Contains("PEER menu Disconnected rating " + (1200 + 25 * game), lines);
                if (game == 1) {
                    RunUntil(() => LevelStarted() && Mains() == 2 && Said(lines, "PEER level", 2), 40f, true);
                    Assert.True(Network.isServer);
                    lock (lines) Assert.Equal("PEER level " + Application.loadedLevelName + " started True mains 2", lines.Last(l => l.StartsWith("PEER level")));
                }
            }
        });
        Assert.Equal("PEER level " + level + " started True mains 2", peer);
        Assert.StartsWith("skirmish", level);
    }
}
