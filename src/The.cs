/*
 * Static access point for the current game's shared objects. Set stores the logic, graph and UI
 * references, registers prefabs, creates empty containers for live and dead cells and caches
 * Camera.main. OnGameEnd flushes statistics and nulls those references and Players, but leaves
 * Multiplayer and camera as they are. Players is created separately, through CreatePlayers or
 * CreateCustomPlayers.
 */
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using UnityEngine;
public static class The
{
    public static Multiplayer Multiplayer;
    public static GameLogic gameLogic { get; private set; }
    public static NetworkLogic networkLogic { get; private set; }
    public static Graph Graph { get; private set; }
    public static PlayerGraph AllGraph { get; private set; }
    public static Players Players { get; private set; }
    public static UnitContainer Cells { get; private set; }
    public static UnitContainer DeadCells { get; private set; }
    public static UI ui { get; private set; }
    public static Camera camera { get; private set; }


    public static void Set(GameLogic gl, NetworkLogic nl, PrefabConfigList plist, List<PrefabConfig> pc, Graph g, PlayerGraph ag, UI ui1)
    {
        gameLogic = gl;
        networkLogic = nl;
        PrefabLibrary.Add(plist, pc);
        Graph = g;
        AllGraph = ag;
        Cells = new UnitContainer();
        DeadCells = new UnitContainer();
        ui = ui1;
        // Camera.main is read once here, so a main camera swapped in later is not picked up until
        // Set runs again.
        camera = Camera.main;
    }

    public static void OnGameEnd()
    {
        // Statistics are flushed while the game references are still set.
        StatisticCollector.Flush();
        The.gameLogic = null;
        The.networkLogic = null;
        The.Graph = null;
        The.Cells = null;
        The.DeadCells = null;
        The.Players = null;
        The.AllGraph = null;
        The.ui = null;
    }

    public static void CreatePlayers()
    {

        Debug.Log("CreatePlayers1");
        The.Players = new Players();
        // Only this path detects the game type; CreateCustomPlayers leaves the new Players without
        // that step.
        The.Players.DetectGameType();
    }

    public static void CreateCustomPlayers()
    {
        Players = new Players();
    }
}
