// Stand-in for the game's server (not the real server): what it keeps (players, saves, wealth, friends, chat, duels,
// matchmaking, master-server hosts, statistics) and the answer to each request url, in the reply types the scripts
// decode (a "_t" tag where the script's class has a DeserializeJson, plain fields otherwise).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

public class Player {
    public long Id;
    public string Uid = "";
    public string? AuthType, AuthData, Email, Password, Nick, Photo, Gender, Lang, Ip, GameName, Version, ReferredBy;
    public int Age, Rating = Store.StartRating, Wins, Losses;
    public List<string> Tokens = new();
    public long LastSeen, LastGiftAt, LifeClock;
    public string? SaveData, SaveDesc, SaveHash;
    public int SaveFormat;
    public long SaveCreatedAt;
    public Dictionary<string, int> Wealth = new() { ["RUBIES"] = 0, ["PREMIUM_ACCOUNT"] = 0, ["LIVES"] = Store.MaxLives, ["BONUS_RUBIES"] = 0 };
    public List<string> Transactions = new(), Items = new();
    public Dictionary<string, BonusState> Bonuses = new();
    public List<Gift> PendingGifts = new();
    public List<Friend> Friends = new();
    public Dictionary<string, int> Campaigns = new();
    public List<Record> Records = new();
}
public record BonusReply(string _t, string bonusId, string bonusType, string rewardType, int amount, int day, bool completed);
public class BonusState { public long LastDay; public int Chain, Count; }
public class Gift { public string? Sender, Uid, Type; }
public class Friend { public string Uid = ""; public string? Name, LastName, Photo; }
public class Record { public string Kind = ""; public long At; public string Body = ""; }
public class Reward { public string Type = "GOLD"; public int Amount; }
public class BonusDef { public string Type = "PER_DAY"; public List<Reward> Rewards = new(); }
public class GiftCard { public string RewardType = "GOLD"; public int Amount; public long UsedBy; }
public class ChatLine { public int Id; public long Time, From; public string? Room, Text, Type; }
public class Duel { public long FromId; public string? FromUid, ToUid, Ip, State, GameId; public int Protocol, AcceptProtocol; public bool Notified, AcceptNotified; public long At; }
public class Game { public string Id = ""; public List<long> Players = new(), Started = new(); public string State = "MATCHED"; public Dictionary<long, bool> Results = new(); }
public class Stat { public string Source = ""; public long At; public string Text = ""; }
public class QueueEntry { public string Token = ""; public long PlayerId, OpponentId, QueuedAt, LastPoll; public string? GameType, Ip, GameId; public int Protocol; public string State = "WAITING"; public bool IsHost; }

public class Store {
    public const int MaxLives = 5, LifeToRubyRatio = 5, StartRating = 1200, DivisionSize = 20;
    static readonly string[] WealthTypes = { "RUBIES", "PREMIUM_ACCOUNT", "LIVES", "BONUS_RUBIES" };
    static readonly long LifeMillis = 1000L * (int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_LIFE_SECONDS"), out var s) && s > 0 ? s : 1800);
    static readonly JsonSerializerOptions Options = new() {
        IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };
    public record Raw(string Text, int Status = 200);

    // What is kept in the data file.
    public long NextId;
    public int NextChatId;
    public List<Player> Players = new();
    public List<ChatLine> Chat = new();
    public List<Duel> Duels = new();
    public List<Game> Games = new();
    public List<Stat> Stats = new();
    public Dictionary<string, GiftCard> GiftCards = new();
    // The bonus ids the scripts report (BonusSetup.cs) and what the server grants for each.
    public Dictionary<string, BonusDef> BonusCatalog = new() {
        ["chainedBonus"] = new BonusDef { Type = "PER_DAY_CHAINED", Rewards = new() {
            new() { Amount = 1000 }, new() { Amount = 2000 }, new() { Amount = 3000 }, new() { Amount = 4000 }, new() { Amount = 5000 },
            new() { Type = "RUBIES", Amount = 5 }, new() { Type = "RUBIES", Amount = 10 } } },
        ["registrationBonus"] = new BonusDef { Type = "ONE_TIME", Rewards = new() { new() { Type = "RUBIES", Amount = 10 } } },
        ["vipBonusGold"] = new BonusDef { Type = "VIP", Rewards = new() { new() { Amount = 10000 } } },
        ["vipBonusStars"] = new BonusDef { Type = "VIP", Rewards = new() { new() { Type = "STARS", Amount = 5 } } },
        ["vipBonusRubies"] = new BonusDef { Type = "VIP", Rewards = new() { new() { Type = "RUBIES", Amount = 10 } } },
    };
    // Kept only while the server runs.
    readonly List<QueueEntry> queue = new();
    readonly Dictionary<string, JsonObject> hosts = new();
    [JsonIgnore] public string? Path;

    static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    public static string ToJson(object value) => JsonSerializer.Serialize(value, value.GetType(), Options);
    public static object Err(string code, string? description = null) => new { _t = "Error", error = code, description };
    static object Ok => new { };

    public static Store Load(string? path) {
        Store store = !string.IsNullOrEmpty(path) && File.Exists(path)
            ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Options) ?? new Store() : new Store();
        store.Path = string.IsNullOrEmpty(path) ? null : System.IO.Path.GetFullPath(path);
        return store;
    }

    void Save() {
        if (Path == null) return;
        File.WriteAllText(Path + ".tmp", ToJson(this));
        File.Move(Path + ".tmp", Path, true);
    }

    static string? S(JsonObject q, string key) => q[key] switch {
        null => null, JsonValue v when v.GetValueKind() == JsonValueKind.String => v.GetValue<string>(), var n => n.ToJsonString()
    };
    static long L(JsonObject q, string key) => long.TryParse(S(q, key), out var n) ? n : (long)(double.TryParse(S(q, key), out var d) ? d : 0);
    static bool B(JsonObject q, string key) => q[key] is JsonValue v && v.GetValueKind() == JsonValueKind.True;
    static IEnumerable<JsonObject> Objects(JsonObject q, string key) => (q[key] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    static IEnumerable<string> Strings(JsonObject q, string key) => (q[key] as JsonArray)?.OfType<JsonValue>().Select(v => v.ToString()) ?? Enumerable.Empty<string>();

    Player? ByUid(string? uid) => string.IsNullOrEmpty(uid) ? null : Players.Find(p => p.Uid == uid);
    Player? ById(long id) => Players.Find(p => p.Id == id);
    static bool Online(Player p) => Now - p.LastSeen < 60_000;
    static void Note(Player p, string kind, JsonObject body) {
        p.Records.Add(new Record { Kind = kind, At = Now, Body = body.ToJsonString() });
        if (p.Records.Count > 500) p.Records.RemoveAt(0);
    }

    public object Handle(string path, JsonObject q, string? loginToken) {
        object reply = path == "init" || path == "auth/login" ? LogIn(q, path == "init") : HandleAuthorized(path, q, loginToken);
        Save();
        return reply;
    }

    object HandleAuthorized(string path, JsonObject q, string? loginToken) {
        var p = string.IsNullOrEmpty(loginToken) ? null : Players.Find(x => x.Tokens.Contains(loginToken));
        if (p == null) return Err("AuthenticationException", "unknown login token");
        p.LastSeen = Now;
        if (path.StartsWith("game/player/")) {
            string rest = path.Substring("game/player/".Length);
            return rest.EndsWith("/cancel") ? CancelGame(p, rest[..^"/cancel".Length]) : CheckGame(p, rest);
        }
        switch (path) {
            case "account/register": return Register(p, q);
            case "account/changeUid": return ChangeUid(p, q);
            case "account/playerInfo": return PlayerInfo(p);
            case "save/info": return p.SaveData == null ? Err("NoSavesFound") : SaveLogInfo(p);
            case "save/load": return p.SaveData == null ? Err("NoSavesFound") : new Raw(p.SaveData);
            case "save": return SaveProgress(p, q);
            case "wealth/info": return WealthReply(p);
            case "wealth/report": return ReportTransactions(p, q);
            case "wealth/addItem": p.Items.Add(S(q, "itemId") ?? ""); Note(p, "item", q); return Ok;
            case "bonus/report": return ReportBonus(p, q);
            case "integration/activateGiftCard": return ActivateGiftCard(p, q);
            case "payment": return Err("PaymentUnavailable", "billing is not part of the server stand-in; nothing is paid");
            case "ping": return Ping(p);
            case "integration/getFriends": return FriendsReply(p);
            case "integration/syncFriends": return SyncFriends(p, q);
            case "integration/isFriendsRegistered":
                return new { _t = "IsFriendsRegisteredResponse", uids = Strings(q, "uids").Where(u => ByUid(u) != null).ToList() };
            case "integration/isFriendsOnline":
                return new { _t = "IsFriendsRegisteredResponse", uids = p.Friends.Where(f => ByUid(f.Uid) is Player o && Online(o)).Select(f => f.Uid).ToList() };
            case "integration/friendInfo": return ByUid(S(q, "uid")) is Player o ? FriendInfoResponse(o) : Err("PlayerNotFound", S(q, "uid"));
            case "integration/gift": return SendGifts(p, q);
            case "integration/referral":
                if (p.ReferredBy == null && S(q, "uid") != p.Uid) p.ReferredBy = S(q, "uid");
                Note(p, "referral", q);
                return Ok;
            case "integration/syncMyInfo":
                p.Nick = S(q, "name") ?? p.Nick; p.Photo = S(q, "photo") ?? p.Photo; p.Gender = S(q, "gender") ?? p.Gender;
                p.Age = (int)L(q, "age"); p.Lang = S(q, "lang") ?? p.Lang;
                return Ok;
            case "integration/shareLevel": Note(p, "shareLevel", q); return Ok;
            case "integration/unlock": Note(p, "shareUnlock", q); return Ok;
            case "integration/achievement": Note(p, "achievement", q); return Ok;
            case "game/lvlDone":
                Note(p, "levelDone", q);
                string campaign = S(q, "campaign") ?? "None";
                if (B(q, "win")) p.Campaigns[campaign] = Math.Max(p.Campaigns.GetValueOrDefault(campaign), (int)L(q, "level"));
                return Ok;
            case "game/divisionMembers": return DivisionMembers(p);
            case "game/play": return AskForGame(p, q);
            case "game/started":
            case "game/finished": return GameStatus(p, q, path == "game/finished");
            case "integration/duel": return CreateDuel(p, q);
            case "integration/duel/invite":
                var invite = Duels.LastOrDefault(d => d.ToUid == p.Uid && d.State == "INVITED");
                return invite == null ? new { _t = "DuelInvite" } : new { _t = "DuelInvite", uid = invite.FromUid, ip = invite.Ip, protocolVersion = invite.Protocol };
            case "integration/duel/accept": return MoveDuel(p, false, "ACCEPTED", (int)L(q, "protocol"), "INVITED");
            // A deny ends the player's duel in play (a race pick's Decline), else the invitation he was sent.
            case "integration/duel/deny": return Duels.Any(d => InPlay(d, p)) ? MoveDuel(p, null, "DENIED", 0, "ACCEPTED", "STARTED") : MoveDuel(p, false, "DENIED", 0, "INVITED");
            case "integration/duel/start": return StartDuel(p);
            case "integration/duel/finish": return MoveDuel(p, null, "FINISHED", 0, "ACCEPTED", "STARTED");
            case "integration/duel/cancel": return MoveDuel(p, true, "CANCELLED", 0, "INVITED", "ACCEPTED");
            case "chat/send": return SendChat(p, q);
            case "chat/get": return ChatAfter((int)L(q, "pos"), S(q, "rmNm"));
        }
        return Err("UnknownRequest", path);
    }

    // A device (or social) uid logs in as its player, made on first sight; an e-mail and password log in as the
    // player registered with them. A client logs in by uid only without e-mail credentials, so a uid whose player
    // was registered with an e-mail has logged out of that account: the account keeps its progress under a uid of
    // its own, and the uid gets a new player holding the save the device had (which the log-out replaces with a new
    // one). Every log-in gets a new token.
    object LogIn(JsonObject q, bool init) {
        string? uid = S(q, "uid"), email = S(q, "email"), password = S(q, "password");
        Player? p;
        if (!string.IsNullOrEmpty(email)) {
            p = Players.Find(x => x.Email == email);
            if (p == null || p.Password != password) return Err("LoginCredentialsWrong", "no player with this e-mail and password");
        } else {
            if (string.IsNullOrEmpty(uid)) return Err("InvalidArguments", "uid is missing");
            p = ByUid(uid);
            if (p?.Email != null) {
                p.Uid = "account-" + p.Id;
                Players.Add(p = new Player { Id = ++NextId, Uid = uid, SaveData = p.SaveData, SaveDesc = p.SaveDesc, SaveHash = p.SaveHash,
                    SaveFormat = p.SaveFormat, SaveCreatedAt = p.SaveCreatedAt });
            }
            if (p == null) Players.Add(p = new Player { Id = ++NextId, Uid = uid });
        }
        p.AuthType = S(q, "authType") ?? p.AuthType;
        if (!string.IsNullOrEmpty(S(q, "data"))) p.AuthData = S(q, "data");
        if (init) {
            p.Nick = S(q, "nick") ?? p.Nick; p.GameName = S(q, "gameName") ?? p.GameName;
            p.Version = S(q, "version") ?? p.Version; p.Ip = S(q, "ip") ?? p.Ip;
        }
        p.LastSeen = Now;
        // The daily bonus of the day comes with the first log-in of that day.
        var daily = ReportBonus(p, new JsonObject { ["bonusId"] = "chainedBonus" }) as BonusReply;
        return NewToken(p, init, daily != null && daily.completed ? new List<BonusReply> { daily } : null);
    }

    object NewToken(Player p, bool withUserId = false, List<BonusReply>? bonuses = null) {
        string token = Guid.NewGuid().ToString("N");
        p.Tokens.Add(token);
        if (p.Tokens.Count > 5) p.Tokens.RemoveAt(0);
        double giftAfter = Math.Max(0, p.LastGiftAt + 24 * 3600_000L - Now) / 1000.0;
        return new { _t = "LoginToken", loginToken = token, bonuses, giftAfter = p.LastGiftAt == 0 || giftAfter == 0 ? (double?)null : giftAfter, userId = withUserId ? p.Id : (long?)null };
    }

    object Register(Player p, JsonObject q) {
        string? email = S(q, "email"), password = S(q, "password");
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Err("InvalidArguments", "e-mail and password are needed");
        if (Players.Any(x => x.Email == email && x != p)) return Err("EmailAlreadyRegistered", email);
        p.Email = email;
        p.Password = password;
        return NewToken(p);
    }

    object ChangeUid(Player p, JsonObject q) {
        string? uid = S(q, "uid");
        if (string.IsNullOrEmpty(uid)) return Err("InvalidArguments", "uid is missing");
        var other = ByUid(uid);
        if (other != null && other != p) return new { _t = "ChangeUidResponse", success = false };
        p.Uid = uid;
        if (S(q, "data") != null) p.AuthData = S(q, "data");
        return new { _t = "ChangeUidResponse", success = true };
    }

    static object SaveLogInfo(Player p) => new { _t = "SaveLogInfo", description = p.SaveDesc, saveHash = p.SaveHash, createdAt = p.SaveCreatedAt, format = p.SaveFormat };

    // A save must name the server's current save as the one it follows, or it is refused (the client then asks
    // save/info and retries); the first save is taken as it comes.
    object SaveProgress(Player p, JsonObject q) {
        string? data = S(q, "data");
        if (string.IsNullOrEmpty(data)) return Err("InvalidArguments", "no save data");
        if (p.SaveHash != null && S(q, "lastSaveHash") != p.SaveHash) return Err("NewerSaveExists", "the server's save is " + p.SaveHash);
        p.SaveData = data;
        p.SaveDesc = S(q, "desc");
        p.SaveHash = S(q, "currentSaveHash");
        p.SaveFormat = (int)L(q, "format");
        p.SaveCreatedAt = Now;
        return SaveLogInfo(p);
    }

    // Lives come back one per GAME_SERVER_LIFE_SECONDS (default 1800) while below the maximum.
    static void RegainLives(Player p) {
        int lives = p.Wealth.GetValueOrDefault("LIVES");
        if (lives >= MaxLives) { p.LifeClock = 0; return; }
        if (p.LifeClock == 0) { p.LifeClock = Now; return; }
        long gained = (Now - p.LifeClock) / LifeMillis;
        if (gained <= 0) return;
        p.Wealth["LIVES"] = (int)Math.Min(MaxLives, lives + gained);
        p.LifeClock = p.Wealth["LIVES"] >= MaxLives ? 0 : p.LifeClock + gained * LifeMillis;
    }

    static object WealthReply(Player p) {
        RegainLives(p);
        return WealthTypes.Select(t => new {
            _t = "W", type = t, balance = p.Wealth.GetValueOrDefault(t),
            secondsTillNext = t == "LIVES" && p.LifeClock != 0 ? Math.Max(1, (p.LifeClock + LifeMillis - Now + 999) / 1000) : 0
        }).ToList();
    }

    // Transactions (in "items") change the balances by their delta; one already applied (same type, delta, kind and
    // time, as when the client resends after a lost answer) is not applied again.
    object ReportTransactions(Player p, JsonObject q) {
        RegainLives(p);
        foreach (var t in Objects(q, "items")) {
            string? type = S(t, "type");
            string key = $"{type}|{L(t, "delta")}|{S(t, "txType")}|{S(t, "time")}";
            if (type == null || !WealthTypes.Contains(type) || p.Transactions.Contains(key)) continue;
            p.Transactions.Add(key);
            if (p.Transactions.Count > 200) p.Transactions.RemoveAt(0);
            p.Wealth[type] = (int)Math.Max(0, p.Wealth.GetValueOrDefault(type) + L(t, "delta"));
            // Lives bought with rubies come as the rubies' transaction only (the client adds the lives locally).
            if (type == "RUBIES" && S(t, "txType") == "PurchaseLives") p.Wealth["LIVES"] = (int)Math.Min(MaxLives, Lives(p) - L(t, "delta") / LifeToRubyRatio);
        }
        if (p.LifeClock == 0 && p.Wealth["LIVES"] < MaxLives) p.LifeClock = Now;
        return WealthReply(p);
    }

    // Rubies are credited here (the client leaves ruby rewards to the server); other rewards the client applies.
    static void Credit(Player p, string rewardType, int amount) {
        if (rewardType == "RUBIES") p.Wealth["RUBIES"] = p.Wealth.GetValueOrDefault("RUBIES") + amount;
    }

    // A daily bonus is granted once a UTC day (a chained one counts the days in a row), a one-time bonus once.
    object ReportBonus(Player p, JsonObject q) {
        string? id = S(q, "bonusId");
        if (id == null || !BonusCatalog.TryGetValue(id, out var def) || def.Rewards.Count == 0) return Err("UnknownBonus", id);
        long today = Now / 86_400_000;
        var state = p.Bonuses.TryGetValue(id, out var known) ? known : p.Bonuses[id] = new BonusState { LastDay = -2 };
        bool grant = def.Type == "ONE_TIME" || def.Type == "REFERRAL" ? state.Count == 0 : state.LastDay != today;
        if (grant) {
            state.Chain = state.LastDay == today - 1 ? state.Chain + 1 : 0;
            state.LastDay = today;
            state.Count++;
        }
        var reward = def.Rewards[state.Chain % def.Rewards.Count];
        if (grant) Credit(p, reward.Type, reward.Amount);
        return new BonusReply("BonusResponse", id, def.Type, reward.Type, reward.Amount, state.Chain, grant);
    }

    public object AddGiftCard(JsonObject q) {
        string? serial = S(q, "serial");
        if (string.IsNullOrEmpty(serial) || L(q, "amount") <= 0) return Err("InvalidArguments", "serial and amount are needed");
        GiftCards[serial] = new GiftCard { RewardType = S(q, "rewardType") ?? "GOLD", Amount = (int)L(q, "amount") };
        Save();
        return Ok;
    }

    object ActivateGiftCard(Player p, JsonObject q) {
        string? serial = S(q, "serial");
        // An unknown or used code gets an empty 404: the script shows "InvalidCardNumber" for an empty reply.
        if (serial == null || !GiftCards.TryGetValue(serial, out var card) || card.UsedBy != 0) return new Raw("", 404);
        card.UsedBy = p.Id;
        Credit(p, card.RewardType, card.Amount);
        return new { _t = "ActivateGiftResponse", amount = card.Amount, rewardType = card.RewardType };
    }

    // Ping: gifts sent to this player since the last ping, and a DuelCommand when a duel invitation waits or the
    // inviter's duel was accepted, whether or not the invited has asked for its game yet (with both pending, the
    // acceptance comes with the next ping).
    object Ping(Player p) {
        var gifts = p.PendingGifts.Select(g => new { _t = "GiftResponse", sender = g.Sender, uid = g.Uid, type = g.Type }).ToList();
        p.PendingGifts.Clear();
        var duel = Duels.LastOrDefault(d => d.ToUid == p.Uid && d.State == "INVITED" && !d.Notified);
        if (duel != null) duel.Notified = true;
        var accepted = Duels.LastOrDefault(d => d.FromId == p.Id && InPlay(d, p) && !d.AcceptNotified);
        if (accepted != null && duel == null) accepted.AcceptNotified = true;
        return new { _t = "P", gifts = gifts.Count > 0 ? gifts : null,
            command = duel != null || accepted != null ? new { _t = "DuelCommand", accepted = duel == null } : null };
    }

    object SendGifts(Player p, JsonObject q) {
        int sent = 0;
        foreach (var uid in Strings(q, "uids")) {
            if (ByUid(uid) is not Player to || to == p) continue;
            string type = S(q, "giftType") ?? "LIFE";
            to.PendingGifts.Add(new Gift { Sender = p.Nick ?? p.Uid, Uid = p.Uid, Type = type });
            // The receiver's client only shows the gift; the life it brings is credited here.
            if (type == "LIFE") to.Wealth["LIVES"] = Math.Min(MaxLives, Lives(to) + 1);
            sent++;
        }
        p.LastGiftAt = Now;
        Note(p, "gift", q);
        return new { sent };
    }

    object FriendInfoResponse(Player o) => new {
        _t = "FriendInfoResponse", uid = o.Uid, name = o.Nick, rating = o.Rating, livesAmount = Lives(o), online = Online(o), campaigns = o.Campaigns
    };
    static int Lives(Player o) { RegainLives(o); return o.Wealth.GetValueOrDefault("LIVES"); }

    object FriendsReply(Player p) => new {
        _t = "GetFriendsResponse",
        friends = p.Friends.Select(f => ByUid(f.Uid) is Player o
            ? new { _t = "FriendInfo", uid = f.Uid, name = f.Name ?? o.Nick, lastName = f.LastName, photo = f.Photo ?? o.Photo, online = Online(o), info = FriendInfoResponse(o) }
            : (object)new { _t = "FriendInfo", uid = f.Uid, name = f.Name, lastName = f.LastName, photo = f.Photo, online = false }).ToList()
    };

    // The friend list as the social network gave it: SyncFriend items (in "items") and/or a "friends" array.
    object SyncFriends(Player p, JsonObject q) {
        p.Friends = Objects(q, "friends").Concat(Objects(q, "items")).Where(f => !string.IsNullOrEmpty(S(f, "uid")))
            .GroupBy(f => S(f, "uid")!).Select(g => g.First())
            .Select(f => new Friend { Uid = S(f, "uid")!, Name = S(f, "name"), LastName = S(f, "lastName"), Photo = S(f, "photo") }).ToList();
        return FriendsReply(p);
    }

    // Leagues are 200 rating points wide from 1000 (as IntegrationService.ConvertRankToLeague); a league's players
    // are split into divisions of DivisionSize in the order they joined.
    static int League(int rating) => Math.Min(5, Math.Max(0, (rating - 1000) / 200));
    List<Player> LeagueOf(Player p) => Players.Where(x => League(x.Rating) == League(p.Rating)).OrderBy(x => x.Id).ToList();
    int Division(Player p) => LeagueOf(p).IndexOf(p) / DivisionSize + 1;

    object PlayerInfo(Player p) => new { _t = "PlayerInfoResponse", rating = p.Rating, leagueId = League(p.Rating), division = Division(p), nick = p.Nick, photo = p.Photo };

    object DivisionMembers(Player p) {
        int division = Division(p);
        var league = LeagueOf(p);
        return new {
            players = league.Where(x => league.IndexOf(x) / DivisionSize + 1 == division).OrderByDescending(x => x.Rating)
                .Select(x => new { name = x.Nick, photo = x.Photo, rating = x.Rating }).ToList()
        };
    }

    object CreateDuel(Player p, JsonObject q) {
        var to = ByUid(S(q, "uid"));
        if (to == null || to == p) return new { _t = "DuelCreateResponse", success = false };
        foreach (var old in Duels.Where(d => d.FromId == p.Id && (d.State == "INVITED" || d.State == "ACCEPTED"))) old.State = "CANCELLED";
        Duels.Add(new Duel { FromId = p.Id, FromUid = p.Uid, ToUid = to.Uid, Ip = S(q, "ip"), Protocol = (int)L(q, "protocolVersion"), State = "INVITED", At = Now });
        if (Duels.Count > 1000) Duels.RemoveAt(0);
        return new { _t = "DuelCreateResponse", success = true };
    }

    // Moves this player's latest duel (as the inviter, the invited, or either when mine is null) from one of the
    // given states to the next.
    object MoveDuel(Player p, bool? mine, string next, int protocol, params string[] from) {
        var duel = Duels.LastOrDefault(d => from.Contains(d.State)
            && (mine != false && d.FromId == p.Id || mine != true && d.ToUid == p.Uid));
        if (duel == null) return Err("NoDuel", "no duel to move to " + next);
        duel.State = next;
        if (protocol != 0) duel.AcceptProtocol = protocol;
        return new { state = next };
    }

    // A duel of this player's that was accepted, its game asked for or not.
    static bool InPlay(Duel d, Player p) => (d.State == "ACCEPTED" || d.State == "STARTED") && (d.FromId == p.Id || d.ToUid == p.Uid);

    // Both sides of an accepted duel get its game, which the inviter hosts.
    object StartDuel(Player p) {
        var duel = Duels.LastOrDefault(d => InPlay(d, p));
        var opponent = duel == null ? null : duel.FromId == p.Id ? ByUid(duel.ToUid) : ById(duel.FromId);
        if (duel == null || opponent == null) return Err("NoDuel", "no duel to start");
        if (duel.GameId == null) {
            var game = new Game { Id = Guid.NewGuid().ToString("N"), Players = { p.Id, opponent.Id } };
            Games.Add(game);
            duel.GameId = game.Id;
        }
        duel.State = "STARTED";
        return new { _t = "LobbyStatus", state = "MATCHED_READY", gameId = duel.GameId, isHost = duel.FromId == p.Id,
            opponentInfo = new { name = opponent.Nick, photo = opponent.Photo, rating = opponent.Rating } };
    }

    object SendChat(Player p, JsonObject q) {
        string? text = S(q, "msg");
        if (!string.IsNullOrEmpty(text)) {
            Chat.Add(new ChatLine { Id = ++NextChatId, Room = S(q, "rmNm"), Text = text, Type = S(q, "type") ?? "Msg", Time = Now, From = p.Id });
            if (Chat.Count > 2000) Chat.RemoveAt(0);
        }
        return ChatAfter((int)L(q, "pos"), S(q, "rmNm"));
    }

    object ChatAfter(int pos, string? room) =>
        Chat.Where(m => m.Room == room && m.Id > pos).TakeLast(50).Select(m => new { _t = "ChatMsg", id = m.Id, text = m.Text, time = m.Time, type = m.Type }).ToList();

    // Matchmaking: each ask gets a player token; the first two waiting players of the same game type and protocol
    // are matched into a game, the one who waited longer hosting it. A waiting player who stops polling is dropped.
    object AskForGame(Player p, JsonObject q) {
        queue.RemoveAll(e => e.PlayerId == p.Id && e.State == "WAITING" || e.State == "WAITING" && Now - e.LastPoll > 30_000 || Now - e.QueuedAt > 3600_000);
        var me = new QueueEntry { Token = Guid.NewGuid().ToString("N"), PlayerId = p.Id, GameType = S(q, "gameType"), Ip = S(q, "ip"),
            Protocol = (int)L(q, "protocolVersion"), QueuedAt = Now, LastPoll = Now };
        var other = queue.FirstOrDefault(e => e.State == "WAITING" && e.GameType == me.GameType && e.Protocol == me.Protocol);
        queue.Add(me);
        if (other != null) {
            var game = new Game { Id = Guid.NewGuid().ToString("N"), Players = { other.PlayerId, p.Id } };
            Games.Add(game);
            if (Games.Count > 1000) Games.RemoveAt(0);
            other.State = me.State = "MATCHED_READY";
            other.GameId = me.GameId = game.Id;
            other.IsHost = true;
            other.OpponentId = p.Id;
            me.OpponentId = other.PlayerId;
        }
        return new { _t = "PlayerToken", playerToken = me.Token };
    }

    object CheckGame(Player p, string token) {
        var e = queue.Find(x => x.Token == token && x.PlayerId == p.Id);
        if (e == null) return Err("UnknownPlayerToken", token);
        e.LastPoll = Now;
        var opponent = ById(e.OpponentId);
        return new {
            queuedAt = e.QueuedAt, state = e.State, gameId = e.GameId, isHost = e.IsHost,
            queueSize = queue.Count(x => x.State == "WAITING" && x.GameType == e.GameType),
            opponentInfo = opponent == null ? null : new { name = opponent.Nick, photo = opponent.Photo, rating = opponent.Rating }
        };
    }

    object CancelGame(Player p, string token) {
        var e = queue.Find(x => x.Token == token && x.PlayerId == p.Id);
        if (e == null) return Err("UnknownPlayerToken", token);
        queue.Remove(e);
        return new { state = "CANCELLED" };
    }

    // A matched game's players report it started, failed, or finished with a winner; each finished report moves
    // that player's rating by 25.
    object GameStatus(Player p, JsonObject q, bool finished) {
        var game = Games.Find(g => g.Id == S(q, "gameId"));
        if (game == null || !game.Players.Contains(p.Id)) return Err("UnknownGame", S(q, "gameId"));
        string status = S(q, "status") ?? (finished ? "COMPLETE" : "STARTED");
        if (!finished) {
            if (!game.Started.Contains(p.Id)) game.Started.Add(p.Id);
            game.State = "STARTED";
        } else if (status != "COMPLETE") {
            game.State = status;
        } else if (!game.Results.ContainsKey(p.Id)) {
            bool won = B(q, "isWinner");
            game.Results[p.Id] = won;
            p.Rating = Math.Max(0, p.Rating + (won ? 25 : -25));
            if (won) p.Wins++; else p.Losses++;
            game.State = game.Results.Count == game.Players.Count ? "FINISHED" : "COMPLETE";
        }
        return new { state = game.State };
    }

    // Master server: a host is kept by its id (given back on register; the same ip and port re-registering replace it).
    public object RegisterHost(JsonObject q) {
        if (string.IsNullOrEmpty(S(q, "gameType")) || L(q, "port") <= 0) return Err("InvalidArguments", "gameType and port are needed");
        string id = S(q, "id") is string given && hosts.ContainsKey(given) ? given
            : hosts.FirstOrDefault(h => S(h.Value, "ip") == S(q, "ip") && L(h.Value, "port") == L(q, "port")).Key ?? Guid.NewGuid().ToString("N");
        var host = (JsonObject)q.DeepClone();
        host["id"] = id;
        hosts[id] = host;
        return new { id };
    }

    public object ListHosts(string? gameType) => hosts.Values.Where(h => gameType == null || S(h, "gameType") == gameType).ToList();

    public object UnregisterHost(string? id) => id != null && hosts.Remove(id) ? Ok : Err("UnknownHost", id);

    public void AddStat(string source, string text) {
        Stats.Add(new Stat { Source = source, At = Now, Text = text });
        if (Stats.Count > 1000) Stats.RemoveAt(0);
        Save();
    }
}
