// Stand-in for the Unity engine's legacy networking (not the engine): the link between copies of the program on this
// machine. TCP over loopback with length-prefixed messages; socket threads only queue, and Pump (run by the engine
// loop's frame, on the main thread) dispatches the network messages to the scripts and the RPCs to the NetworkViews.
// The RPCs a frame sends to a peer go at the frame's end as one message, so the peer handles them in one frame.
// Players: the server is 0, clients 1, 2, ...; -1 when not connected.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine {
    internal static class NetworkTransport {
        internal enum Role { None, Server, Connecting, Client }
        const byte Welcome = 1, Refuse = 2, Rpc = 3, Bye = 4, Batch = 5;
        const int ToPlayer = -1;      // the "mode" of an RPC sent to one player
        const int OwnerShift = 22;    // allocated view ids: (owner + 1) << OwnerShift | counter; scene view ids are < 0
        const float HoldSeconds = 10f; // an RPC for a view not (yet) here waits this long, e.g. while a level loads

        sealed class Peer {
            internal TcpClient tcp;
            internal NetworkStream stream;
            internal int index;
            internal bool closed;
            internal readonly object writeLock = new object();
            internal readonly MemoryStream pending = new MemoryStream();
        }
        sealed class Held { internal Peer from; internal byte[] data; internal float until; }

        internal static Role role;
        internal static int playerIndex = -1;
        internal static int levelPrefix;
        internal static bool serverUsesNat;
        static int session;
        static TcpListener listener;
        static int maxConnections, lastIndex, lastViewId;
        static Peer server;
        static readonly List<Peer> clients = new List<Peer>();
        static readonly List<KeyValuePair<int, byte[]>> buffered = new List<KeyValuePair<int, byte[]>>();
        static readonly Dictionary<int, IPEndPoint> addresses = new Dictionary<int, IPEndPoint>();
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static readonly List<Held> held = new List<Held>();
        static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        static readonly Dictionary<(Type, string), MethodInfo> rpcMethods = new Dictionary<(Type, string), MethodInfo>();

        // ---- players ----
        internal static int[] Connections() {
            if (role == Role.Client) return new[] { 0 };
            if (role != Role.Server) return new int[0];
            List<int> r = new List<int>();
            foreach (Peer p in clients) r.Add(p.index);
            return r.ToArray();
        }
        internal static string IpOf(int index) {
            IPEndPoint ep;
            return addresses.TryGetValue(index, out ep) ? ep.Address.ToString() : IPAddress.Loopback.ToString();
        }
        internal static int PortOf(int index) {
            IPEndPoint ep;
            return addresses.TryGetValue(index, out ep) ? ep.Port : 0;
        }

        // ---- server ----
        internal static NetworkConnectionError StartServer(int connections, int port, bool useNat) {
            if (role != Role.None) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (connections < 0 || port < 0 || port > 65535) return NetworkConnectionError.IncorrectParameters;
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            try {
                l.Start();
            } catch (SocketException e) {
                Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            Begin(Role.Server, 0);
            listener = l;
            maxConnections = connections;
            // useNat is only stored and passed on to the master server, so no NAT punchthrough is
            // tried here, while Unity's NAT server works with a facilitator.
            serverUsesNat = useNat;
            addresses[0] = (IPEndPoint)l.LocalEndpoint;
            int s = session;
            StartThread(() => AcceptLoop(l, s), "network accept");
            Later(s, () => Broadcast("OnServerInitialized", null));
            return NetworkConnectionError.NoError;
        }

        static void AcceptLoop(TcpListener l, int s) {
            while (true) {
                TcpClient c;
                try { c = l.AcceptTcpClient(); } catch (Exception) { return; }
                c.NoDelay = true;
                inbox.Enqueue(() => { if (s == session) Accept(c); else c.Dispose(); });
            }
        }

        static void Accept(TcpClient c) {
            Peer p = new Peer { tcp = c, stream = c.GetStream() };
            if (clients.Count >= maxConnections) {
                Write(p, Msg(Refuse, w => w.Write((int)NetworkConnectionError.TooManyConnectedPlayers)));
                Close(p);
                return;
            }
            p.index = ++lastIndex;
            clients.Add(p);
            addresses[p.index] = (IPEndPoint)c.Client.RemoteEndPoint;
            Write(p, Msg(Welcome, w => { w.Write(p.index); w.Write(levelPrefix); }));
            foreach (KeyValuePair<int, byte[]> b in buffered) Write(p, b.Value);
            StartReader(p, session);
            Broadcast("OnPlayerConnected", new NetworkPlayer(p.index));
        }

        // ---- client ----
        internal static NetworkConnectionError StartClient(string ip, int port) {
            if (role != Role.None) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (string.IsNullOrEmpty(ip)) return NetworkConnectionError.EmptyConnectTarget;
            if (port <= 0 || port > 65535) return NetworkConnectionError.IncorrectParameters;
            Begin(Role.Connecting, -1);
            int s = session;
            StartThread(() => {
                TcpClient c = new TcpClient { NoDelay = true };
                try {
                    c.Connect(ip, port);
                } catch (Exception e) {
                    c.Dispose();
                    Later(s, () => Failed(NetworkConnectionError.ConnectionFailed, ip + ":" + port + ": " + e.Message));
                    return;
                }
                inbox.Enqueue(() => {
                    if (s != session) { c.Dispose(); return; }
                    server = new Peer { tcp = c, stream = c.GetStream(), index = 0 };
                    addresses[0] = (IPEndPoint)c.Client.RemoteEndPoint;
                    StartReader(server, s);
                });
            }, "network connect");
            return NetworkConnectionError.NoError;
        }

        static void Failed(NetworkConnectionError error, string why) {
            Debug.Log("Failed to connect: " + why);
            if (server != null) Close(server);
            End();
            Broadcast("OnFailedToConnect", error);
        }

        // ---- closing ----
        internal static void Disconnect() {
            if (role == Role.None) return;
            Flush();
            bool wasConnected = role != Role.Connecting;
            foreach (Peer p in clients) { Write(p, Msg(Bye, null)); Close(p); }
            if (server != null) { Write(server, Msg(Bye, null)); Close(server); }
            End();
            int s = session;
            if (wasConnected) Later(s, () => Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }

        internal static void CloseConnection(int index, bool notify) {
            Peer p = role == Role.Server ? clients.Find(c => c.index == index) : (index == 0 ? server : null);
            if (p == null) return;
            if (role == Role.Client) { Disconnect(); return; }
            Flush();
            if (notify) Write(p, Msg(Bye, null));
            Close(p);
            if (clients.Remove(p)) Later(session, () => Broadcast("OnPlayerDisconnected", new NetworkPlayer(p.index)));
        }

        static void PlayerGone(Peer p) {
            if (!clients.Remove(p)) return;
            Broadcast("OnPlayerDisconnected", new NetworkPlayer(p.index));
        }

        static void Lost(Peer p, bool bye) {
            if (p.closed && !bye) { if (role == Role.Server) PlayerGone(p); return; }
            Close(p);
            if (role == Role.Server) { PlayerGone(p); return; }
            if (p != server) return;
            if (role == Role.Connecting) { Failed(NetworkConnectionError.ConnectionFailed, "the server closed the connection"); return; }
            End();
            Broadcast("OnDisconnectedFromServer", bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
        }

        // Shuts the sending side first, so what was written still reaches the other side before the close.
        static void Close(Peer p) {
            if (p.closed) return;
            p.closed = true;
            try { p.tcp.Client.Shutdown(SocketShutdown.Send); } catch (Exception) { }
            Peer q = p;
            StartThread(() => { Thread.Sleep(2000); q.tcp.Dispose(); }, "network close");
        }

        static void Begin(Role r, int index) {
            session++;
            role = r;
            playerIndex = index;
            lastIndex = 0;
            clients.Clear(); buffered.Clear(); addresses.Clear(); held.Clear();
            server = null;
        }

        static void End() {
            session++;
            role = Role.None;
            playerIndex = -1;
            if (listener != null) { listener.Stop(); listener = null; }
            clients.Clear(); buffered.Clear(); held.Clear(); views.Clear();
            server = null;
            MasterServerClient.ServerStopped();
        }

        // EngineLoop.Reset: drop every link without telling the scripts.
        internal static void Shutdown() {
            foreach (Peer p in clients) Close(p);
            if (server != null) Close(server);
            End();
            MasterServerClient.ClearHosts();
            Action a;
            while (inbox.TryDequeue(out a)) { }
        }

        // ---- threads and the queue ----
        static void StartThread(ThreadStart body, string name) { new Thread(body) { IsBackground = true, Name = name }.Start(); }

        static void Later(int s, Action a) { inbox.Enqueue(() => { if (s == session) a(); }); }
        internal static void Later(Action a) { inbox.Enqueue(a); }

        static void StartReader(Peer p, int s) {
            StartThread(() => {
                byte[] len = new byte[4];
                try {
                    while (true) {
                        if (!ReadFull(p.stream, len)) break;
                        int n = BitConverter.ToInt32(len, 0);
                        if (n <= 0 || n > 64 << 20) break;
                        byte[] data = new byte[n];
                        if (!ReadFull(p.stream, data)) break;
                        Later(s, () => Receive(p, data));
                    }
                } catch (Exception) { }
                Later(s, () => Lost(p, false));
            }, "network read");
        }

        static bool ReadFull(Stream s, byte[] buf) {
            for (int at = 0; at < buf.Length;) {
                int r = s.Read(buf, at, buf.Length - at);
                if (r <= 0) return false;
                at += r;
            }
            return true;
        }

        // The engine loop calls this once a frame: RPCs still waiting for their view first, then what has arrived.
        internal static void Pump() {
            if (held.Count > 0) {
                Held[] waiting = held.ToArray();
                held.Clear();
                int s = session;
                foreach (Held h in waiting) {
                    if (s != session) break;
                    bool expired = Time.realtimeSinceStartup >= h.until;
                    if (!Invoke(h.from, h.data, expired) && !expired) held.Add(h);
                }
            }
            Action a;
            while (inbox.TryDequeue(out a)) {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // The engine loop calls this at the end of a frame: the frame's RPCs to each peer go as one message.
        internal static void Flush() {
            foreach (Peer p in role == Role.Client ? new[] { server } : clients.ToArray()) {
                if (p == null || p.pending.Length == 0) continue;
                byte[] rpcs = p.pending.ToArray();
                p.pending.SetLength(0);
                Write(p, Msg(Batch, w => w.Write(rpcs)));
            }
        }

        // ---- messages ----
        static byte[] Msg(byte kind, Action<BinaryWriter> body) {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m, Encoding.UTF8);
            w.Write(0);
            w.Write(kind);
            if (body != null) body(w);
            w.Flush();
            byte[] r = m.ToArray();
            BitConverter.GetBytes(r.Length - 4).CopyTo(r, 0);
            return r;
        }

        static void Write(Peer p, byte[] msg) {
            if (p == null || p.closed) return;
            try {
                lock (p.writeLock) p.stream.Write(msg, 0, msg.Length);
            } catch (Exception) {
                Peer q = p;
                Later(session, () => Lost(q, false));
            }
        }

        static void Receive(Peer p, byte[] data) {
            if (p.closed) return;
            BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            switch (r.ReadByte()) {
                case Welcome:
                    if (role != Role.Connecting || p != server) return;
                    role = Role.Client;
                    playerIndex = r.ReadInt32();
                    levelPrefix = r.ReadInt32();
                    addresses[playerIndex] = (IPEndPoint)p.tcp.Client.LocalEndPoint;
                    Broadcast("OnConnectedToServer", null);
                    break;
                case Refuse:
                    if (role == Role.Connecting) Failed((NetworkConnectionError)r.ReadInt32(), "refused by the server");
                    break;
                case Bye:
                    Lost(p, true);
                    break;
                case Rpc:
                    Route(p, data);
                    break;
                case Batch:
                    for (int at = 1; at < data.Length; at += 4 + BitConverter.ToInt32(data, at)) {
                        Receive(p, new ArraySegment<byte>(data, at + 4, BitConverter.ToInt32(data, at)).ToArray());
                    }
                    break;
            }
        }

        // ---- RPCs ----
        // mode: an RPCMode, or ToPlayer with the target player's index.
        internal static void Send(NetworkView view, string name, int mode, int target, object[] args) {
            args = args ?? new object[0];
            int viewId = view.viewID.id;
            if (viewId == 0) {
                Debug.LogError("Can't send RPC '" + name + "': the NetworkView of '" + view.name + "' has no view id");
                return;
            }
            byte[] msg;
            try {
                msg = Msg(Rpc, w => {
                    w.Write(playerIndex); w.Write(mode); w.Write(target); w.Write(viewId); w.Write(name);
                    // The timestamp is the sender's own realtimeSinceStartup, not a clock shared
                    // by the peers as Unity's Network.time is.
                    w.Write((double)Time.realtimeSinceStartup);
                    w.Write(args.Length);
                    foreach (object a in args) WriteValue(w, a);
                });
            } catch (ArgumentException e) {
                Debug.LogError("Failed to send RPC '" + name + "': " + e.Message);
                return;
            }
            bool self = mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered || (mode == ToPlayer && target == playerIndex)
                || (mode == (int)RPCMode.Server && role == Role.Server);
            if (role == Role.Server) {
                if (mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.OthersBuffered) buffered.Add(new KeyValuePair<int, byte[]>(0, msg));
                foreach (Peer p in clients.ToArray()) {
                    if (mode == ToPlayer ? p.index == target : mode != (int)RPCMode.Server) p.pending.Write(msg, 0, msg.Length);
                }
            } else if (role == Role.Client && !(mode == ToPlayer && target == playerIndex)) {
                server.pending.Write(msg, 0, msg.Length);
            }
            if (self) Invoke(null, msg, true);
        }

        // On the server a client's RPC for others is passed on to the other clients too.
        static void Route(Peer from, byte[] data) {
            BinaryReader r = new BinaryReader(new MemoryStream(data, 1, data.Length - 1));
            int sender = r.ReadInt32(), mode = r.ReadInt32(), target = r.ReadInt32();
            bool mine = true;
            if (role == Role.Server) {
                if (mode == (int)RPCMode.AllBuffered || mode == (int)RPCMode.OthersBuffered) buffered.Add(new KeyValuePair<int, byte[]>(sender, Framed(data)));
                foreach (Peer p in clients.ToArray()) {
                    if (p == from) continue;
                    if (mode == ToPlayer ? p.index == target : mode != (int)RPCMode.Server) Write(p, Framed(data));
                }
                mine = mode != ToPlayer || target == 0;
            }
            if (mine && !Invoke(from, data, false)) held.Add(new Held { from = from, data = data, until = Time.realtimeSinceStartup + HoldSeconds });
        }

        static byte[] Framed(byte[] data) {
            byte[] r = new byte[data.Length + 4];
            BitConverter.GetBytes(data.Length).CopyTo(r, 0);
            data.CopyTo(r, 4);
            return r;
        }

        // Calls the [RPC] method on the scripts of the view's GameObject; answers false when the view is not here
        // (unless final, when that is logged and the call dropped).
        static bool Invoke(Peer from, byte[] msg, bool final) {
            int skip = from == null ? 5 : 1;
            BinaryReader r = new BinaryReader(new MemoryStream(msg, skip, msg.Length - skip), Encoding.UTF8);
            int sender = r.ReadInt32();
            r.ReadInt32(); r.ReadInt32();
            NetworkViewID id = new NetworkViewID { id = r.ReadInt32() };
            string name = r.ReadString();
            double timestamp = r.ReadDouble();
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++) args[i] = ReadValue(r);
            NetworkView view = FindView(id);
            if (view == null) {
                if (final) Debug.LogWarning("View " + id + " does not exist: RPC '" + name + "' dropped");
                return false;
            }
            NetworkMessageInfo info = new NetworkMessageInfo { sender = new NetworkPlayer(sender), timestamp = timestamp, networkView = view };
            bool any = false;
            foreach (Component c in view.gameObject.components.ToArray()) {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                MethodInfo m = RpcMethod(b.GetType(), name);
                if (m == null) continue;
                any = true;
                ParameterInfo[] ps = m.GetParameters();
                bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
                if (ps.Length != args.Length && !withInfo) {
                    Debug.LogError("RPC '" + name + "' on " + view.gameObject.name + " takes " + ps.Length + " arguments, got " + args.Length);
                    continue;
                }
                object[] call = new object[ps.Length];
                try {
                    for (int i = 0; i < args.Length; i++) call[i] = Convert(args[i], ps[i].ParameterType);
                } catch (Exception e) {
                    Debug.LogError("RPC '" + name + "' on " + view.gameObject.name + ": wrong arguments: " + e.Message);
                    continue;
                }
                if (withInfo) call[ps.Length - 1] = info;
                try {
                    System.Collections.IEnumerator routine = m.Invoke(b, call) as System.Collections.IEnumerator;
                    if (routine != null && !b.destroyed && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
                } catch (TargetInvocationException e) {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            if (!any) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
            return true;
        }

        static MethodInfo RpcMethod(Type type, string name) {
            MethodInfo found;
            lock (rpcMethods) if (rpcMethods.TryGetValue((type, name), out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(flags)) {
                    if (m.Name == name && m.IsDefined(typeof(RPC), true)) { found = m; break; }
                }
            }
            lock (rpcMethods) rpcMethods[(type, name)] = found;
            return found;
        }

        static object Convert(object v, Type to) {
            if (v == null || to.IsInstanceOfType(v)) return v;
            if (to.IsEnum) return Enum.ToObject(to, v);
            return System.Convert.ChangeType(v, to, System.Globalization.CultureInfo.InvariantCulture);
        }

        enum Tag : byte { Null, Int, Float, String, Bool, Vector3, Quaternion, Player, ViewId, Double }

        static void WriteValue(BinaryWriter w, object v) {
            if (v == null) { w.Write((byte)Tag.Null); return; }
            if (v is Enum) v = System.Convert.ToInt32(v);
            switch (v) {
                case int i: w.Write((byte)Tag.Int); w.Write(i); break;
                case float f: w.Write((byte)Tag.Float); w.Write(f); break;
                case double d: w.Write((byte)Tag.Double); w.Write(d); break;
                case string s: w.Write((byte)Tag.String); w.Write(s); break;
                case bool b: w.Write((byte)Tag.Bool); w.Write(b); break;
                case Vector3 p: w.Write((byte)Tag.Vector3); w.Write(p.x); w.Write(p.y); w.Write(p.z); break;
                case Quaternion q: w.Write((byte)Tag.Quaternion); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case NetworkPlayer n: w.Write((byte)Tag.Player); w.Write(n.index); break;
                case NetworkViewID n: w.Write((byte)Tag.ViewId); w.Write(n.id); break;
                default: throw new ArgumentException("an argument of type " + v.GetType().Name + " can't be sent");
            }
        }

        static object ReadValue(BinaryReader r) {
            switch ((Tag)r.ReadByte()) {
                case Tag.Int: return r.ReadInt32();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return r.ReadString();
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Vector3: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Tag.Quaternion: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Tag.Player: return new NetworkPlayer(r.ReadInt32());
                case Tag.ViewId: return new NetworkViewID { id = r.ReadInt32() };
                default: return null;
            }
        }

        // ---- view ids ----
        // An instantiated view takes an id owned by this player; a scene view's id comes from its place in the scene
        // (names from the root, its index among the views of its GameObject), the same in every copy of the program,
        // moved on past ids that live views already hold. Scene views get theirs all together, in the order they were
        // made, so the order in which the scripts ask does not matter.
        internal static int AllocateViewId() { return (playerIndex + 1) << OwnerShift | ++lastViewId; }

        internal static int OwnerOf(int viewId) { return viewId > 0 ? (viewId >> OwnerShift) - 1 : 0; }

        internal static void ResolveSceneViews() {
            List<NetworkView> live = LiveViews();
            foreach (NetworkView v in live) if (v.id == 0 && !v.IsCopy) v.id = SceneViewId(v, live);
        }

        static int SceneViewId(NetworkView view, List<NetworkView> live) {
            GameObject go = view.gameObject;
            StringBuilder path = new StringBuilder();
            for (Transform t = go.transform; t != null; t = t.parent) path.Insert(0, "/" + t.gameObject.name);
            path.Append('#').Append(go.components.FindAll(c => c is NetworkView).IndexOf(view));
            uint h = 2166136261;
            foreach (char ch in path.ToString()) h = (h ^ ch) * 16777619;
            int id = -1 - (int)(h & 0x3FFFFFFF);
            while (live.Exists(v => v != view && v.HasId(id))) id--;
            return id;
        }

        static List<NetworkView> LiveViews() {
            List<NetworkView> r = new List<NetworkView>();
            foreach (GameObject go in EngineLoop.SceneObjects()) {
                if (go.destroyQueued || IsAsset(go)) continue;
                foreach (Component c in go.components) if (c is NetworkView && !c.destroyed && !c.destroyQueued) r.Add((NetworkView)c);
            }
            return r;
        }

        internal static bool IsAsset(GameObject go) {
            for (Transform t = go.transform; t != null; t = t.parent) if (t.gameObject.isAsset) return true;
            return false;
        }

        internal static NetworkView FindView(NetworkViewID id) {
            if (id == NetworkViewID.unassigned) return null;
            NetworkView found;
            if (views.TryGetValue(id.id, out found) && Live(found) && found.HasId(id.id)) return found;
            views.Clear();
            found = null;
            foreach (NetworkView v in LiveViews()) {
                int n = v.viewID.id;
                if (!views.ContainsKey(n)) views[n] = v;
                if (n == id.id && found == null) found = v;
            }
            return found;
        }

        static bool Live(NetworkView v) {
            return !v.destroyed && !v.destroyQueued && v.owner != null && !v.owner.destroyed && !v.owner.destroyQueued;
        }

        // Destroys the objects whose views the player made (scene views stay).
        internal static void DestroyPlayerObjects(int player) {
            foreach (NetworkView v in LiveViews()) {
                int id = v.viewID.id;
                if (id > 0 && OwnerOf(id) == player) Object.Destroy(v.gameObject);
            }
        }

        internal static void RemoveRPCs(int player) { buffered.RemoveAll(b => b.Key == player); }

        // ---- messages to the scripts ----
        internal static void Broadcast(string message, object value) {
            foreach (Object o in EngineLoop.FindObjects(typeof(GameObject), false)) ScriptMessages.Send((GameObject)o, message, value);
        }
    }
}
