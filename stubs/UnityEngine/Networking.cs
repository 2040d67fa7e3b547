// Stand-in for the Unity engine's legacy networking (not the engine): Network, NetworkView with [RPC] calls, the
// players and view ids, and MasterServer. Copies of the program on this machine really connect (NetworkTransport:
// TCP over loopback); the master server is the game-server stand-in (MasterServerClient: HTTP).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Mirrors the public types of Unity's legacy networking, and almost every member simply
    /// forwards to NetworkTransport or MasterServerClient. NetworkView is the one with its own
    /// logic: it gets its id on the first read of viewID. A view whose constructor hash differs
    /// from its current hash takes a fresh allocated id, while a view made any other way has its
    /// scene views resolved.
    /// </summary>
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkConnectionError {
        InternalDirectConnectFailed = -5, EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2,
        AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        RSAPublicKeyMismatch = 21, ConnectionBanned = 22, InvalidPassword = 23, NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
    }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }
    public enum ConnectionTesterStatus {
        Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    // A peer: the server is 0, clients 1, 2, ...; -1 is this program while it is not connected.
    public struct NetworkPlayer : IEquatable<NetworkPlayer> {
        internal int index;
        internal NetworkPlayer(int index) { this.index = index; }
        public string ipAddress { get { return NetworkTransport.IpOf(index); } }
        public int port { get { return NetworkTransport.PortOf(index); } }
        public bool Equals(NetworkPlayer o) { return index == o.index; }
        public override bool Equals(object o) { return o is NetworkPlayer && Equals((NetworkPlayer)o); }
        public override int GetHashCode() { return index; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override string ToString() { return index.ToString(); }
    }

    // 0 is unassigned; scene views have ids < 0, allocated ids carry their owner (NetworkTransport.AllocateViewId).
    public struct NetworkViewID : IEquatable<NetworkViewID> {
        internal int id;
        public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
        public bool Equals(NetworkViewID o) { return id == o.id; }
        public override bool Equals(object o) { return o is NetworkViewID && Equals((NetworkViewID)o); }
        public override int GetHashCode() { return id; }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
        public override string ToString() {
            if (id == 0) return "Unassigned ViewID";
            return id < 0 ? "SceneID: " + (-id) : "AllocatedID: " + (id & ((1 << 22) - 1)) + " owner " + NetworkTransport.OwnerOf(id);
        }
    }

    public struct NetworkMessageInfo {
        public NetworkPlayer sender { get; internal set; }
        public double timestamp { get; internal set; }
        public NetworkView networkView { get; internal set; }
    }

    public sealed class HostData {
        public bool useNat { get; set; }
        public string gameName { get; set; } = "";
        public string[] ip { get; set; } = new string[0];
        public int port { get; set; }
        public string comment { get; set; } = "";
        public string guid { get; set; } = "";
    }

    public class NetworkView : Behaviour {
        // Set by the constructor and copied by Instantiate: a copy finds a number not its own and takes an allocated
        // id; a view made any other way is a scene view, with the id every copy of the program gives it.
        int bornAs;
        [NonSerialized] internal int id;

        public NetworkView() { bornAs = GetHashCode(); }

        public NetworkViewID viewID {
            get {
                if (id == 0 && owner != null && !NetworkTransport.IsAsset(owner)) {
                    if (IsCopy) id = NetworkTransport.AllocateViewId(); else NetworkTransport.ResolveSceneViews();
                }
                return new NetworkViewID { id = id };
            }
            set { id = value.id; }
        }
        internal bool IsCopy { get { return bornAs != GetHashCode(); } }
        internal bool HasId(int value) { return id == value; }
        public int group { get; set; }
        public bool isMine {
            get { return NetworkTransport.role == NetworkTransport.Role.None || NetworkTransport.OwnerOf(viewID.id) == NetworkTransport.playerIndex; }
        }
        public void RPC(string name, RPCMode mode, params object[] args) { NetworkTransport.Send(this, name, (int)mode, 0, args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { NetworkTransport.Send(this, name, -1, target.index, args); }
        public static NetworkView Find(NetworkViewID viewID) { return NetworkTransport.FindView(viewID); }
    }

    public static class Network {
        public static NetworkPlayer player { get { return new NetworkPlayer(NetworkTransport.playerIndex); } }
        public static NetworkPlayer[] connections { get { return Array.ConvertAll(NetworkTransport.Connections(), i => new NetworkPlayer(i)); } }
        public static bool isServer { get { return NetworkTransport.role == NetworkTransport.Role.Server; } }
        public static bool isClient { get { return NetworkTransport.role == NetworkTransport.Role.Client; } }
        public static NetworkPeerType peerType {
            get {
                switch (NetworkTransport.role) {
                    case NetworkTransport.Role.Server: return NetworkPeerType.Server;
                    case NetworkTransport.Role.Client: return NetworkPeerType.Client;
                    case NetworkTransport.Role.Connecting: return NetworkPeerType.Connecting;
                    default: return NetworkPeerType.Disconnected;
                }
            }
        }
        public static string natFacilitatorIP { get; set; } = "127.0.0.1";
        public static int natFacilitatorPort { get; set; } = 50005;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
            return NetworkTransport.StartServer(connections, listenPort, useNat);
        }
        public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkTransport.StartClient(IP, remotePort); }
        // By a host's GUID: the address comes from the master server's host list (no NAT on loopback).
        public static NetworkConnectionError Connect(string GUID) {
            HostData h = MasterServerClient.HostByGuid(GUID);
            if (h == null || h.ip.Length == 0) return NetworkConnectionError.NATTargetNotConnected;
            return NetworkTransport.StartClient(h.ip[0], h.port);
        }
        public static NetworkConnectionError Connect(HostData hostData) {
            if (hostData == null) return NetworkConnectionError.IncorrectParameters;
            if (hostData.useNat) return Connect(hostData.guid);
            return NetworkTransport.StartClient(hostData.ip.Length > 0 ? hostData.ip[0] : "", hostData.port);
        }
        public static void Disconnect() { NetworkTransport.Disconnect(); }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) {
            NetworkTransport.CloseConnection(target.index, sendDisconnectionNotification);
        }
        // This machine talks over loopback, where every port it listens on can be reached.
        public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        /// <summary>
        /// Like TestConnection above, this always returns PublicIPIsConnectable in this stub,
        /// unlike Unity, which runs a real test and returns Undetermined until that test finishes.
        /// </summary>
        public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static void SetLevelPrefix(int prefix) { NetworkTransport.levelPrefix = prefix; }
        public static void RemoveRPCs(NetworkPlayer playerToRemove) { NetworkTransport.RemoveRPCs(playerToRemove.index); }
        public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { NetworkTransport.DestroyPlayerObjects(playerToDestroy.index); }
        public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = NetworkTransport.AllocateViewId() }; }
    }

    public static class MasterServer {
        public static string ipAddress { get; set; } = "127.0.0.1";
        public static int port { get; set; } = 23466;
        public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }
        public static void RegisterHost(string gameTypeName, string gameName, string comment) { MasterServerClient.Register(gameTypeName, gameName, comment); }
        public static void UnregisterHost() { MasterServerClient.Unregister(); }
        public static void RequestHostList(string gameTypeName) { MasterServerClient.RequestHosts(gameTypeName); }
        public static HostData[] PollHostList() { return MasterServerClient.Hosts(); }
        public static void ClearHostList() { MasterServerClient.ClearHosts(); }
    }
}
