// Stand-in for the Unity engine's legacy networking (not the engine): MasterServer's side of the master server, which
// the game-server stand-in keeps (stubs/GameServer: POST /master/register, GET /master/hosts?gameType=,
// POST /master/unregister) at http://MasterServer.ipAddress:MasterServer.port/. The calls run in order on one worker
// thread; their answers reach the scripts (OnMasterServerEvent, OnFailedToConnectToMasterServer) from the engine loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace UnityEngine {
    internal static class MasterServerClient {
        const float RequestInterval = 1f; // a host list asked for again and again (every frame) is fetched once a second

        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();
        static Thread worker;
        static string registeredId;       // worker thread: this server's entry on the master server
        static bool exitHooked;

        // main thread
        static HostData[] hosts = new HostData[0];
        static int listGeneration;
        static string pendingType;
        static float lastRequestAt = float.NegativeInfinity;
        static bool registered;

        static void Run(Action job) {
            lock (jobs) {
                if (worker == null) {
                    worker = new Thread(() => { foreach (Action a in jobs.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "master server" };
                    worker.Start();
                }
            }
            jobs.Add(job);
        }

        static string Url(string path) { return "http://" + MasterServer.ipAddress + ":" + MasterServer.port + "/master/" + path; }

        // Answers the reply's JSON, or null when the master server can't be reached.
        static JsonNode Call(HttpMethod method, string url, JsonObject body) {
            try {
                HttpRequestMessage req = new HttpRequestMessage(method, url);
                if (body != null) req.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
                using (HttpResponseMessage res = http.Send(req)) {
                    string text = res.Content.ReadAsStringAsync().Result;
                    return JsonNode.Parse(text) ?? new JsonObject();
                }
            } catch (Exception e) {
                Debug.LogWarning("Master server " + url + ": " + e.Message);
                return null;
            }
        }

        static bool IsError(JsonNode n) { return n is JsonObject && (string)n["_t"] == "Error"; }

        static void Event(MasterServerEvent e) { NetworkTransport.Later(() => NetworkTransport.Broadcast("OnMasterServerEvent", e)); }

        static void Unreachable() {
            NetworkTransport.Later(() => NetworkTransport.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed));
        }

        internal static void Register(string gameType, string gameName, string comment) {
            if (string.IsNullOrEmpty(gameType)) { Event(MasterServerEvent.RegistrationFailedGameType); return; }
            if (string.IsNullOrEmpty(gameName)) { Event(MasterServerEvent.RegistrationFailedGameName); return; }
            if (NetworkTransport.role != NetworkTransport.Role.Server) { Event(MasterServerEvent.RegistrationFailedNoServer); return; }
            registered = true;
            JsonObject body = new JsonObject {
                ["gameType"] = gameType, ["gameName"] = gameName, ["comment"] = comment ?? "",
                ["ip"] = NetworkTransport.IpOf(0), ["port"] = NetworkTransport.PortOf(0), ["useNat"] = NetworkTransport.serverUsesNat
            };
            string url = Url("register");
            Run(() => {
                if (registeredId != null) body["id"] = registeredId;
                JsonNode r = Call(HttpMethod.Post, url, body);
                if (r == null) { Unreachable(); return; }
                if (IsError(r)) {
                    Debug.LogWarning("Master server refused the host: " + r.ToJsonString());
                    Event(MasterServerEvent.RegistrationFailedGameType);
                    return;
                }
                if (!exitHooked) { exitHooked = true; AppDomain.CurrentDomain.ProcessExit += UnregisterAtExit; }
                registeredId = (string)r["id"];
                Event(MasterServerEvent.RegistrationSucceeded);
            });
        }

        internal static void Unregister() {
            if (!registered) return;
            registered = false;
            string url = Url("unregister");
            Run(() => {
                if (registeredId == null) return;
                JsonObject body = new JsonObject { ["id"] = registeredId };
                registeredId = null;
                Call(HttpMethod.Post, url, body);
            });
        }

        // A program that ends while its host is listed takes it off (the master server can't see it go).
        static void UnregisterAtExit(object sender, EventArgs e) {
            string id = registeredId;
            if (id != null) Call(HttpMethod.Post, Url("unregister"), new JsonObject { ["id"] = id });
        }

        // The server stopped: its host leaves the list.
        internal static void ServerStopped() { Unregister(); }

        internal static void RequestHosts(string gameType) {
            float now = Time.realtimeSinceStartup;
            if (gameType == pendingType && now - lastRequestAt < RequestInterval) return;
            pendingType = gameType;
            lastRequestAt = now;
            int generation = listGeneration;
            string url = Url("hosts?gameType=" + Uri.EscapeDataString(gameType ?? ""));
            Run(() => {
                JsonNode r = Call(HttpMethod.Get, url, null);
                if (r == null) { Unreachable(); return; }
                JsonArray list = r as JsonArray;
                if (list == null) { Debug.LogWarning("Master server: no host list: " + r.ToJsonString()); return; }
                NetworkTransport.Later(() => {
                    if (generation != listGeneration) return;
                    hosts = Merge(list);
                    NetworkTransport.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
                });
            });
        }

        // A host that has not changed stays the same object (GameListPopup compares the lists by reference).
        static HostData[] Merge(JsonArray list) {
            List<HostData> r = new List<HostData>();
            foreach (JsonNode n in list) {
                JsonObject o = n as JsonObject;
                if (o == null) continue;
                HostData h = new HostData {
                    guid = Text(o, "id"), gameName = Text(o, "gameName"), comment = Text(o, "comment"),
                    ip = new[] { Text(o, "ip") }, port = (int)Number(o, "port"), useNat = o["useNat"] is JsonValue v && v.TryGetValue(out bool b) && b
                };
                HostData old = Array.Find(hosts, x => x.guid == h.guid && x.gameName == h.gameName && x.comment == h.comment
                    && x.ip.Length == 1 && x.ip[0] == h.ip[0] && x.port == h.port && x.useNat == h.useNat);
                r.Add(old ?? h);
            }
            return r.ToArray();
        }

        static string Text(JsonObject o, string key) {
            JsonNode n = o[key];
            if (n == null) return "";
            return n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString();
        }

        static double Number(JsonObject o, string key) {
            double d;
            return double.TryParse(Text(o, key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        internal static HostData[] Hosts() { return (HostData[])hosts.Clone(); }

        internal static void ClearHosts() {
            hosts = new HostData[0];
            listGeneration++;
            pendingType = null;
        }

        internal static HostData HostByGuid(string guid) { return Array.Find(hosts, h => h.guid == guid); }
    }
}
