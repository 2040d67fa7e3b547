/*
 * Keeps a heartbeat between networked peers and relays loading progress. SendRequests broadcasts a
 * numbered ping every 20 seconds, each peer echoes the serial back, and ReplyRPC stores the latest
 * serial per sender. After each wait, any network-controlled player whose stored serial is below
 * the current one is passed to onTimeout. Loading progress is broadcast to others and stored on
 * the sender's player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ping : SingletonScript {
    private int currentSerial = 0;
    private Dictionary<NetworkPlayer, int> replies = new Dictionary<NetworkPlayer, int>();
    public static Ping PingSingleton;
    private const int Timeout = 20;

    void Awake() {
        if (RegisterSingleton()) {
            PingSingleton = this;
            GetComponent<NetworkView>().group = 1;
        }
    }

    /// <summary>
    /// Stops any earlier ping loop first so only one runs; the new loop continues until stopped.
    /// </summary>
    public void StartSendRequiests(System.Action<PlayerClass> onTimeout) {
        StopAllCoroutines();
        StartCoroutine(SendRequests(onTimeout));
    }

    public static void StopSendRequests() {
        if (PingSingleton != null) {
            PingSingleton.StopAllCoroutines();
        }
    }

    public static void SetLoadingProgress(float progress) {
        if (PingSingleton != null) {
            PingSingleton.SetLoadingProgressInternal(progress);
        }
    }

    private void SetLoadingProgressInternal(float progress) {
        if (NetworkLogic.IsNetworkGame()) {
            GetComponent<NetworkView>().RPC("ReveiveLoadingProgressRPC", RPCMode.Others, Network.player, progress);
        }
    }


    [RPC]
    void ReveiveLoadingProgressRPC(NetworkPlayer sender, float progress) {
        The.Players.GetPlayer(sender).LoadingProgress = progress;
    }
    IEnumerator SendRequests(System.Action<PlayerClass> onTimeout) {
        while (true) {
            currentSerial++;
            GetComponent<NetworkView>().RPC("ReveivePingRPC", RPCMode.Others, Network.player, currentSerial);
            yield return new WaitForSeconds(Timeout);
            foreach (KeyValuePair<Player, PlayerClass> p_pair in The.Players.players) {
                if (p_pair.Value.Control == PlayerControl.Network && p_pair.Value.NetworkPlayerSet &&
                    (!replies.ContainsKey(p_pair.Value.NetworkPlayer) || replies[p_pair.Value.NetworkPlayer] < currentSerial)) {
                    onTimeout(p_pair.Value);
                }
            }
        }
    }

    [RPC]
    void ReveivePingRPC(NetworkPlayer sender, int serial) {
        GetComponent<NetworkView>().RPC("ReplyRPC", sender, Network.player, serial);
    }

    [RPC]
    void ReplyRPC(NetworkPlayer sender, int serial) {
        replies[sender] = serial;
    }

}
