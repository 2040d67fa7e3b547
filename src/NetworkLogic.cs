using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The network side of a level, on the level's GameLogic object: objects made and removed by one
/// peer are mirrored on the other, the server starts the game once both peers have loaded the level,
/// and a lost game is told to the other peer. Outside a network game it only instantiates and
/// destroys locally.
/// </summary>
public class NetworkLogic : MonoBehaviour
{
    /// <summary>
    /// Prefabs by name, so a peer can make the object the other peer asked for.
    /// </summary>
    private static readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

    private bool gameStartSent;

    public static bool IsNetworkGame()
    {
        return Session.GameType == GameType.Network;
    }

    /// <summary>
    /// The client always plays Network2 (Players.CreateNetworkPlayers).
    /// </summary>
    public static bool IsClient()
    {
        return IsNetworkGame() && The.Players != null && The.Players.Local != null && The.Players.Local.player == Player.Network2;
    }

    public static Transform NetworkInstantiate(Transform prefab)
    {
        return NetworkInstantiate(prefab, prefab.position, prefab.rotation);
    }

    public static Transform NetworkInstantiate(Transform prefab, Vector3 position, Quaternion rotation)
    {
        var instance = Object.Instantiate(prefab, position, rotation) as Transform;
        if (IsNetworkGame() && instance != null && The.networkLogic != null)
        {
            prefabs[prefab.name] = prefab;
            var view = instance.GetComponent<NetworkView>();
            if (view != null)
            {
                The.networkLogic.GetComponent<NetworkView>().RPC("NetworkInstantiateRPC", RPCMode.Others, prefab.name, position, rotation, view.viewID);
            }
        }
        return instance;
    }

    public static void NetworkDestroy(GameObject gameObject)
    {
        if (gameObject == null) return;
        if (IsNetworkGame() && The.networkLogic != null)
        {
            var view = gameObject.GetComponent<NetworkView>();
            if (view != null)
            {
                The.networkLogic.GetComponent<NetworkView>().RPC("NetworkDestroyRPC", RPCMode.Others, view.viewID);
            }
        }
        Object.Destroy(gameObject);
    }

    [RPC]
    private void NetworkInstantiateRPC(string prefabName, Vector3 position, Quaternion rotation, NetworkViewID viewID)
    {
        Transform prefab;
        if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
        {
            prefab = PrefabLibrary.FindPrefab(prefabName) ?? Resources.Load(prefabName, typeof(Transform)) as Transform;
        }
        if (prefab == null)
        {
            Debug.LogError("Cannot make network object " + prefabName);
            return;
        }
        var instance = Object.Instantiate(prefab, position, rotation) as Transform;
        var view = instance.GetComponent<NetworkView>();
        if (view != null)
        {
            view.viewID = viewID;
        }
    }

    [RPC]
    private void NetworkDestroyRPC(NetworkViewID viewID)
    {
        var view = NetworkView.Find(viewID);
        if (view != null)
        {
            Object.Destroy(view.gameObject);
        }
    }

    private void Start()
    {
        if (!IsNetworkGame() || The.Players == null || The.Players.Local == null) return;
        // This peer has loaded the level.
        The.Players.Local.Ready = true;
        if (IsClient())
        {
            if (The.Multiplayer != null) The.Multiplayer.SendClientReady();
        }
        else
        {
            CheckReady();
        }
        if (Ping.PingSingleton != null)
        {
            Ping.PingSingleton.StartSendRequiests(OnPingTimeout);
        }
    }

    /// <summary>
    /// The ping loop ends with the level it reads the players of, and so does the connection, so
    /// that the next network game can connect or listen.
    /// </summary>
    private void OnDestroy()
    {
        Ping.StopSendRequests();
        Network.Disconnect();
    }

    /// <summary>
    /// On the server: once every side of the game is ready, the game starts on both peers.
    /// </summary>
    public void CheckReady()
    {
        if (gameStartSent || !IsNetworkGame() || IsClient() || The.Players == null) return;
        foreach (var pair in The.Players.players)
        {
            if (!pair.Value.Ready) return;
        }
        gameStartSent = true;
        GetComponent<NetworkView>().RPC("StartGameRPC", RPCMode.Others);
        StartGameRPC();
    }

    [RPC]
    private void StartGameRPC()
    {
        if (The.gameLogic != null)
        {
            The.gameLogic.StartGame();
        }
    }

    /// <summary>
    /// Ends the game on both peers with the given side as the loser.
    /// </summary>
    public void SetLoser(PlayerClass loser)
    {
        GetComponent<NetworkView>().RPC("SetLoserRPC", RPCMode.Others, (int)loser.player);
        SetLoserRPC((int)loser.player);
    }

    [RPC]
    private void SetLoserRPC(int loser)
    {
        if (The.gameLogic == null || The.gameLogic.GameEnded) return;
        Session.FinishLevel((Player)loser == The.Players.Local.player ? FinishState.Lose : FinishState.Win);
    }

    /// <summary>
    /// A peer that stopped answering pings has left: the game ends for the one still here.
    /// </summary>
    private void OnPingTimeout(PlayerClass silent)
    {
        if (The.gameLogic == null || The.gameLogic.GameEnded || silent == The.Players.Local) return;
        Debug.LogWarning("No answer from " + silent);
        Session.FinishLevel(FinishState.Disconnected);
    }
}
