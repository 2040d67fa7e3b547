// Stand-in for the Unity engine's legacy networking (not the engine): for now plain holders that compile and
// answer "not connected"; no message leaves this program.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkConnectionError {
        InternalDirectConnectFailed = -5, EmptyConnectTarget = -4, IncorrectParameters = -3, CreateSocketOrThreadFailure = -2,
        AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        RSAPublicKeyMismatch = 21, ConnectionBanned = 22, InvalidPassword = 23, NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
    }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }
    public enum ConnectionTesterStatus {
        Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public struct NetworkPlayer : IEquatable<NetworkPlayer> {
        internal int index;
        internal NetworkPlayer(int index) { this.index = index; }
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return 0; } }
        public bool Equals(NetworkPlayer o) { return index == o.index; }
        public override bool Equals(object o) { return o is NetworkPlayer && Equals((NetworkPlayer)o); }
        public override int GetHashCode() { return index; }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override string ToString() { return index.ToString(); }
    }

    public struct NetworkViewID : IEquatable<NetworkViewID> {
        internal int id;
        public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
        public bool Equals(NetworkViewID o) { return id == o.id; }
        public override bool Equals(object o) { return o is NetworkViewID && Equals((NetworkViewID)o); }
        public override int GetHashCode() { return id; }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
        public override string ToString() { return "ViewID " + id; }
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
        static int lastId;
        public NetworkViewID viewID { get; set; } = new NetworkViewID { id = ++lastId };
        public int group { get; set; }
        public bool isMine { get { return true; } }
        public void RPC(string name, RPCMode mode, params object[] args) { }
        public void RPC(string name, NetworkPlayer target, params object[] args) { }
        public static NetworkView Find(NetworkViewID viewID) {
            foreach (Object o in EngineLoop.FindObjects(typeof(NetworkView), false)) if (((NetworkView)o).viewID == viewID) return (NetworkView)o;
            return null;
        }
    }

    public static class Network {
        public static NetworkPlayer player { get { return new NetworkPlayer(0); } }
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        public static bool isServer { get; private set; }
        public static bool isClient { get; private set; }
        public static string natFacilitatorIP { get; set; } = "127.0.0.1";
        public static int natFacilitatorPort { get; set; } = 50005;
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
        public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
        public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.ConnectionFailed; }
        public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
        public static void Disconnect() { isServer = isClient = false; }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
        public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static void SetLevelPrefix(int prefix) { }
        public static void RemoveRPCs(NetworkPlayer playerToRemove) { }
        public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) { }
    }

    public static class MasterServer {
        static readonly List<HostData> hosts = new List<HostData>();
        public static string ipAddress { get; set; } = "127.0.0.1";
        public static int port { get; set; } = 23466;
        public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }
        public static void RegisterHost(string gameTypeName, string gameName, string comment) { }
        public static void UnregisterHost() { }
        public static void RequestHostList(string gameTypeName) { }
        public static HostData[] PollHostList() { return hosts.ToArray(); }
        public static void ClearHostList() { hosts.Clear(); }
    }
}
