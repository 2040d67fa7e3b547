using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine (no objects, time at zero, an empty PlayerPrefs folder of its own) with no player,
// integration service or singleton left from the test before.
public abstract class EngineTest : IDisposable {
    protected EngineTest() {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        EngineLoop.SceneLoader = null;
        ForgetLastRun();
    }

    // What a new start of the program would not have: the scripts' singletons, the session, the game's references.
    internal static void ForgetLastRun() {
        ((System.Collections.IDictionary)typeof(SingletonScript).GetField("singletons", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Session.IntegrationService = null;
        Session.Save = Session.sessionPlayer = null;
        // A scene load the test before asked for through Session (Session.IsSceneLoaded waits for it) is not pending here.
        Session.SceneToLoad = Session.SceneToLoad2 = null;
        Session.Level2LoadProgress = null;
        Session.GameType = GameType.None;
        ((System.Collections.Generic.Queue<Action>)typeof(GuiBase).GetField("popupQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // The game's references (players, game logic, graph ...) stay set when a test makes players without a level (a
        // duel, a refused client) or its GameLogic is not The.gameLogic; GameLogic would take those players.
        foreach (PropertyInfo p in typeof(The).GetProperties(BindingFlags.Public | BindingFlags.Static)) p.SetValue(null, null);
        The.Multiplayer = null;
        // The keys CommonScript binds once a run.
        typeof(CommonScript).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        cInput.Init();
    }

    public virtual void Dispose() {
        EngineLoop.Reset();
    }

    // What the action writes to the console (the engine's log among it).
    internal static string Output(Action action) {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try {
            action();
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Runs frames (of game time, or real time) until the condition holds, or fails after the given seconds of the clock.
    internal static void RunUntil(Func<bool> condition, float seconds = 30f, bool realTime = false) {
        var watch = Stopwatch.StartNew();
        while (!condition()) {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "condition not reached in " + seconds + " s");
            EngineLoop.RunFor(0.05f, realTime);
        }
    }
}

// The game-server stand-in on free loopback ports, started once for the tests that use it; the scripts' addresses
// are pointed at it.
public sealed class GameServerFixture : IDisposable {
    readonly Process process;
    public readonly string Url;

    public GameServerFixture() {
        Url = "http://127.0.0.1:" + FreePort();
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\" --urls " + Url) {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_MASTER_SERVER_URLS"] = "http://127.0.0.1:" + FreePort();
        start.Environment["GAME_STATS_UDP"] = "127.0.0.1:" + FreePort();
        process = Process.Start(start);
        using (var client = new System.Net.Http.HttpClient()) {
            for (int i = 0; ; i++) {
                try {
                    client.GetStringAsync(Url + "/lobbies").Wait();
                    break;
                } catch (AggregateException) when (i < 100) {
                    Thread.Sleep(100);
                }
            }
        }
        GlobalSetup.LobbyServersUrl = Url + "/lobbies";
        GlobalSetup.LobbyServerAddress = Url + "/rest/";
        GlobalSetup.LobbyServerAddressPayments = GlobalSetup.LobbyServerAddress;
    }

    internal static int FreePort() {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}
