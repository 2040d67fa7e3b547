// Stand-in for the game's server (not the real server): a small web service on 127.0.0.1 that answers what the
// scripts send. GET /lobbies names this server as the one lobby; POST /rest/<request url> takes each Request's JSON
// (header loginToken) and answers from what it keeps (Store.cs); /master/* keeps the legacy networking's host list;
// statistics come as UDP datagrams (and /stats, /benchmark).
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
string env(string name, string fallback) => string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? fallback : Environment.GetEnvironmentVariable(name)!;
var urls = (builder.Configuration["urls"] ?? env("GAME_SERVER_URLS", "http://127.0.0.1:5080")).Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
// The engine's MasterServer is addressed by ip and port (Multiplayer.cs: GlobalSetup.MasterServerAddress, 23466).
urls.AddRange(env("GAME_MASTER_SERVER_URLS", "http://127.0.0.1:23466").Split(';', StringSplitOptions.RemoveEmptyEntries));
foreach (var u in urls) {
    if (!Uri.TryCreate(u, UriKind.Absolute, out var uri) || uri.Host != "127.0.0.1") {
        Console.Error.WriteLine("GameServer: only http://127.0.0.1:<port> addresses may be served, not " + u);
        return 1;
    }
}
builder.WebHost.UseUrls(urls.Distinct().ToArray());

var store = Store.Load(Environment.GetEnvironmentVariable("GAME_SERVER_DATA"));
var app = builder.Build();

IResult Reply(object body) => body is Store.Raw raw
    ? Results.Text(raw.Text, "text/plain; charset=utf-8", null, raw.Status)
    : Results.Text(Store.ToJson(body), "application/json; charset=utf-8");
async Task<JsonObject?> ReadJson(HttpRequest request) {
    string text = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
    if (string.IsNullOrWhiteSpace(text)) return new JsonObject();
    try { return JsonNode.Parse(text) as JsonObject; } catch (Exception) { return null; }
}

// The lobby list (LInfo): this server, as the client reached it; the client appends "/rest/".
IResult Lobbies(HttpContext c) => Reply(new { _t = "LInfo", s = new[] { new { _t = "HostInfo", url = $"{c.Request.Scheme}://{c.Request.Host}" } } });
app.MapGet("/lobbies", Lobbies);
app.MapPost("/lobbies", Lobbies);

app.MapPost("/rest/{**path}", async (HttpContext c, string path) => {
    var body = await ReadJson(c.Request);
    lock (store) {
        return Reply(body == null ? Store.Err("InvalidArguments", "the body is not a JSON object")
            : store.Handle(path.Trim('/'), body, c.Request.Headers["loginToken"].FirstOrDefault()));
    }
});

// Master server: register (or re-register) a host, list hosts of a game type, unregister.
app.MapPost("/master/register", async (HttpContext c) => {
    var body = await ReadJson(c.Request);
    lock (store) return Reply(body == null ? Store.Err("InvalidArguments", "the body is not a JSON object") : store.RegisterHost(body));
});
app.MapGet("/master/hosts", (string? gameType) => { lock (store) return Reply(store.ListHosts(gameType)); });
app.MapPost("/master/unregister", async (HttpContext c) => {
    var body = await ReadJson(c.Request);
    lock (store) return Reply(store.UnregisterHost(body?["id"]?.ToString()));
});

// Statistics: a posted batch, the benchmark scene's report (a GET with its query), and the UDP reporter below.
app.MapPost("/stats", async (HttpContext c) => {
    string text = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
    lock (store) store.AddStat("http", text);
    return Reply(new { });
});
app.MapGet("/benchmark", (HttpContext c) => {
    lock (store) store.AddStat("benchmark", c.Request.QueryString.Value ?? string.Empty);
    return Reply(new { });
});

// Gift cards are made by whoever runs the server (nothing in the game makes one): {serial, rewardType, amount}.
app.MapPost("/admin/giftCards", async (HttpContext c) => {
    var body = await ReadJson(c.Request);
    lock (store) return Reply(body == null ? Store.Err("InvalidArguments", "the body is not a JSON object") : store.AddGiftCard(body));
});

// The statistics reporter (AbstractStatisticReporter.cs) sends each batch as one UTF-8 datagram to its host, port 8044.
var statsEndpoint = IPEndPoint.Parse(env("GAME_STATS_UDP", "127.0.0.1:8044"));
if (!IPAddress.IsLoopback(statsEndpoint.Address)) {
    Console.Error.WriteLine("GameServer: GAME_STATS_UDP must be a loopback address");
    return 1;
}
try {
    var udp = new UdpClient(statsEndpoint);
    new Thread(() => {
        while (true) {
            IPEndPoint? from = null;
            byte[] datagram;
            try { datagram = udp.Receive(ref from); } catch (SocketException) { continue; } catch (ObjectDisposedException) { return; }
            lock (store) store.AddStat("udp", Encoding.UTF8.GetString(datagram));
        }
    }) { IsBackground = true, Name = "stats" }.Start();
} catch (SocketException e) {
    Console.Error.WriteLine("GameServer: statistics port " + statsEndpoint + " not available: " + e.Message);
}

Console.WriteLine("GameServer (stand-in) on " + string.Join(", ", urls.Distinct()) + ", statistics on udp " + statsEndpoint
    + (store.Path == null ? ", kept in memory" : ", kept in " + store.Path));
app.Run();
return 0;
