/*
 * Defines statistics events that the client reports as JSON: game start with device details, the
 * domain the game runs on, save-state hashes, a signature mismatch and a wealth transaction. Each
 * class derives from GameStat and has an empty constructor plus one that fills its fields and
 * hands a value to the base constructor. Each also overrides Serialize and SerializeJson.
 * SerializeJson writes a "_t" tag with the class name, then the class's own fields, then the
 * inherited gold, evnt, levelName, levelIndex, time, date, sceneTime and partner. Null strings,
 * zero numbers and false flags are left out, and none of these classes reads JSON back.
 */
using Boomlagoon.JSON;
using UnityEngine;


/// <summary>
/// Game start statistics, sent to the server when the game starts.
/// </summary>
public class GameInit:GameStat
{

    /// <summary>
    /// Security token.
    /// </summary>
    public string token;

    /// <summary>
    /// Hash of the local save.
    /// </summary>
    public string localSaveHash;

    /// <summary>
    /// Hash of save on the server we assume to be present before the process start.
    /// </summary>
    public string remoteSaveHash;

    /// <summary>
    /// How many diamonds player owns at the moment of game start.
    /// </summary>
    public int diamonds;

    /// <summary>
    /// Device identifier.
    /// </summary>
    public string id;

    /// <summary>
    /// ClientSystemUid of the player.
    /// </summary>
    public string uid;

    /// <summary>
    /// CPU model of this device.
    /// </summary>
    public string processor;

    /// <summary>
    /// Device name.
    /// </summary>
    public string device;

    /// <summary>
    /// GPU model of this device.
    /// </summary>
    public string gpu;

    /// <summary>
    /// Ingame language.
    /// </summary>
    public string language;

    /// <summary>
    /// Platform from what game has been started.
    /// </summary>
    public string platform;

    /// <summary>
    /// Game version.
    /// </summary>
    public string version;

    /// <summary>
    /// Device identifier.
    /// </summary>
    public string deviceId;

    /// <summary>
    /// True if  session operates through WWW and not through HttpWebRequest.
    /// </summary>
    public bool wwwFallback;

    /// <summary>
    /// The empty constructor leaves every GameInit field at its default. SerializeJson of a bare
    /// instance then emits only the tag and whatever non-default values the inherited fields hold.
    /// </summary>
    public GameInit()
    {
    }

    /// <summary>
    /// Gathers the remaining values from global state at construction time: device ID, processor,
    /// device name and GPU from SystemInfo, the transport flag and the game version. These reflect
    /// the moment the object is built.
    /// </summary>
    public GameInit(string token, string localSaveHash, string remoteSaveHash, int diamonds, string language, string platform): base(0)
	{
        // The base call here receives 0 rather than an event name, so the event is set explicitly.
        evnt = "game_start";

        id = GlobalSetup.DeviceID;
        // Without an integration service, uid stays null and SerializeJson leaves the key out.
        if (Session.IntegrationServiceExists())
        {
            uid = Session.IntegrationService.GetClientSystemUid();
        }
        processor = SystemInfo.processorType;
        device = SystemInfo.deviceName;
        gpu = SystemInfo.graphicsDeviceName;
        this.language = language;
        this.platform = platform;
        // deviceId is read from the same GlobalSetup.DeviceID as id, so both keys carry the same
        // value.
        deviceId = GlobalSetup.DeviceID;
        // Copies the static flag once; later changes to HTTP.Request.wwwGlobalFallback do not
        // reach this object.
        wwwFallback = HTTP.Request.wwwGlobalFallback;
        this.token = token;
        this.localSaveHash = localSaveHash;
        this.remoteSaveHash = remoteSaveHash;
        this.diamonds = diamonds;
        version = GlobalSetup.GameVersion;
    }

    public override string Serialize()
    {
        return SerializeJson().ToString();
    }

    /// <summary>
    /// Key order follows the statements: tag, then GameInit's own fields, then the inherited
    /// fields.
    /// </summary>
    public override JsonObject SerializeJson()
    {
        JsonObject jsonGameInit = new JsonObject();

        jsonGameInit.Add("_t", "GameInit");
        if (token != null)
        {
            jsonGameInit.Add("token", token);
        }
        if (localSaveHash != null)
        {
            jsonGameInit.Add("localSaveHash", localSaveHash);
        }
        if (remoteSaveHash != null)
        {
            jsonGameInit.Add("remoteSaveHash", remoteSaveHash);
        }
        // A player with 0 diamonds sends no diamonds key, so the receiver sees the same body as
        // when the value was never set.
        if (diamonds != 0)
        {
            jsonGameInit.Add("diamonds", diamonds);
        }
        if (id != null)
        {
            jsonGameInit.Add("id", id);
        }
        if (uid != null)
        {
            jsonGameInit.Add("uid", uid);
        }
        if (processor != null)
        {
            jsonGameInit.Add("processor", processor);
        }
        if (device != null)
        {
            jsonGameInit.Add("device", device);
        }
        if (gpu != null)
        {
            jsonGameInit.Add("gpu", gpu);
        }
        if (language != null)
        {
            jsonGameInit.Add("language", language);
        }
        if (platform != null)
        {
            jsonGameInit.Add("platform", platform);
        }
        if (version != null)
        {
            jsonGameInit.Add("version", version);
        }
        if (deviceId != null)
        {
            jsonGameInit.Add("deviceId", deviceId);
        }
        // Only a true flag is written; false is omitted.
        if (wwwFallback != default(bool))
        {
            jsonGameInit.Add("wwwFallback", wwwFallback);
        }
        // This block of inherited fields is repeated in every SerializeJson here. A field added to
        // GameStat is only sent once each subclass's method is extended.
        if (gold != 0)
        {
            jsonGameInit.Add("gold", gold);
        }
        if (evnt != null)
        {
            jsonGameInit.Add("evnt", evnt);
        }
        if (levelName != null)
        {
            jsonGameInit.Add("levelName", levelName);
        }
        if (levelIndex != 0)
        {
            jsonGameInit.Add("levelIndex", levelIndex);
        }
        if (time != 0)
        {
            // The inherited numbers levelIndex, time and sceneTime follow the same rule: 0 means
            // the key is absent.
            jsonGameInit.Add("time", time);
        }
        if (date != null)
        {
            jsonGameInit.Add("date", date);
        }
        if (sceneTime != 0)
        {
            jsonGameInit.Add("sceneTime", sceneTime);
        }
        if (partner != null)
        {
            jsonGameInit.Add("partner", partner);
        }
        return jsonGameInit;
    }
}
/// <summary>
/// Reports the domain the game is running on.
/// </summary>
public class GameStolen : GameStat {

    /// <summary>
    /// Site domain.
    /// </summary>
    public string domain;

    public GameStolen()
    {
    }

    /// <summary>
    /// Only the domain is specific to this report; the event name goes to the GameStat constructor.
    /// </summary>
    public GameStolen(string domain): base("game_stolen")
	{
        this.domain = domain;
    }

    public override string Serialize()
    {
        return SerializeJson().ToString();
    }

    public override JsonObject SerializeJson()
    {
        JsonObject jsonGameStolen = new JsonObject();

        jsonGameStolen.Add("_t", "GameStolen");
        // With a null domain, only the tag and any non-default inherited fields are sent.
        if (domain != null)
        {
            jsonGameStolen.Add("domain", domain);
        }
        if (gold != 0)
        {
            jsonGameStolen.Add("gold", gold);
        }
        if (evnt != null)
        {
            jsonGameStolen.Add("evnt", evnt);
        }
        if (levelName != null)
        {
            jsonGameStolen.Add("levelName", levelName);
        }
        if (levelIndex != 0)
        {
            jsonGameStolen.Add("levelIndex", levelIndex);
        }
        if (time != 0)
        {
            jsonGameStolen.Add("time", time);
        }
        if (date != null)
        {
            jsonGameStolen.Add("date", date);
        }
        if (sceneTime != 0)
        {
            jsonGameStolen.Add("sceneTime", sceneTime);
        }
        if (partner != null)
        {
            jsonGameStolen.Add("partner", partner);
        }
        return jsonGameStolen;
    }
    
}

/// <summary>
/// Shares information about game state save in this client.
/// </summary>
public class SaveInfo : GameStat
{
    /// <summary>
    /// Save hash generated on the client.
    /// </summary>
    public string localHash;

    /// <summary>
    /// Last server save hash known to this client.
    /// </summary>
    public string lastKnownServerHash;

    /// <summary>
    /// Current save hash on the server.
    /// </summary>
    public string serverHash;

    /// <summary>
    /// Human readable description - why save happened.
    /// </summary>
    public string description;

    /// <summary>
    /// Type of this save.
    /// </summary>
    public string type;


    /// <summary>
    /// Left empty so an instance can be built and then filled field by field.
    /// </summary>
    public SaveInfo()
	{
    }

    /// <summary>
    /// All five values are stored as given, with no check for null or empty, and "save_info" goes
    /// to the base constructor.
    /// </summary>
    public SaveInfo(string localHash, string lastKnownServerHash, string serverHash, string description, string type): base("save_info")
	{
        this.localHash = localHash;
        this.lastKnownServerHash = lastKnownServerHash;
        this.serverHash = serverHash;
        this.description = description;
        this.type = type;
    }

    public override string Serialize()
    {
        return SerializeJson().ToString();
    }

    /// <summary>
    /// Each of the three hashes may be absent from the output when null, so a receiver has to
    /// handle every hash key independently.
    /// </summary>
    public override JsonObject SerializeJson()
    {
        JsonObject jsonSaveInfo = new JsonObject();

        jsonSaveInfo.Add("_t", "SaveInfo");
        if (localHash != null)
        {
            jsonSaveInfo.Add("localHash", localHash);
        }
        if (lastKnownServerHash != null)
        {
            jsonSaveInfo.Add("lastKnownServerHash", lastKnownServerHash);
        }
        if (serverHash != null)
        {
            jsonSaveInfo.Add("serverHash", serverHash);
        }
        if (description != null)
        {
            jsonSaveInfo.Add("description", description);
        }
        if (type != null)
        {
            jsonSaveInfo.Add("type", type);
        }
        if (gold != 0)
        {
            jsonSaveInfo.Add("gold", gold);
        }
        if (evnt != null)
        {
            jsonSaveInfo.Add("evnt", evnt);
        }
        if (levelName != null)
        {
            jsonSaveInfo.Add("levelName", levelName);
        }
        if (levelIndex != 0)
        {
            jsonSaveInfo.Add("levelIndex", levelIndex);
        }
        if (time != 0)
        {
            jsonSaveInfo.Add("time", time);
        }
        if (date != null)
        {
            jsonSaveInfo.Add("date", date);
        }
        if (sceneTime != 0)
        {
            jsonSaveInfo.Add("sceneTime", sceneTime);
        }
        if (partner != null)
        {
            jsonSaveInfo.Add("partner", partner);
        }
        return jsonSaveInfo;
    }

    /// <summary>
    /// Builds on base.ToString() and appends the five fields. string.Format prints a null field as
    /// an empty string, e.g. "ServerHash: , Description: ...".
    /// </summary>
    public override string ToString() {
        return string.Format("{0}, LocalHash: {1}, LastKnownServerHash: {2}, ServerHash: {3}, Description: {4}, Type: {5}", base.ToString(), localHash, lastKnownServerHash, serverHash, description, type);
    }
}

/// <summary>
/// Reports a signature mismatch: the received signature, the request URL, the signed text, the
/// client-side hex signature and the response header.
/// </summary>
public class SignatureWrong : GameStat {
    /// <summary>
    /// Signature received from the server.
    /// </summary>
    public string outsig;

    /// <summary>
    /// Full server request URI.
    /// </summary>
    public string requestUrl;

    /// <summary>
    /// Signed text.
    /// </summary>
    public string text;

    /// <summary>
    /// Signature computed on the client, as hex string.
    /// </summary>
    public string byteArrayToHexString;

    /// <summary>
    /// Response header.
    /// </summary>
    public string responseHeader;

    public SignatureWrong()
	{
    }


    /// <summary>
    /// Stores the five strings as given under the event name "signature_wrong"; a null argument
    /// simply drops that key from the JSON.
    /// </summary>
    public SignatureWrong(string outsig, string requestUrl, string text, string byteArrayToHexString, string responseHeader): base("signature_wrong") {
        this.outsig = outsig;
        this.requestUrl = requestUrl;
        this.text = text;
        this.byteArrayToHexString = byteArrayToHexString;
        this.responseHeader = responseHeader;
    }

    public override string Serialize()
    {
        return SerializeJson().ToString();
    }

    /// <summary>
    /// Layout matches the other reports: tag, own fields, then inherited fields, each skipped when
    /// null or 0.
    /// </summary>
    public override JsonObject SerializeJson()
    {
        JsonObject jsonSignatureWrong = new JsonObject();

        jsonSignatureWrong.Add("_t", "SignatureWrong");
        if (outsig != null)
        {
            jsonSignatureWrong.Add("outsig", outsig);
        }
        if (requestUrl != null)
        {
            jsonSignatureWrong.Add("requestUrl", requestUrl);
        }
        if (text != null)
        {
            jsonSignatureWrong.Add("text", text);
        }
        if (byteArrayToHexString != null)
        {
            jsonSignatureWrong.Add("byteArrayToHexString", byteArrayToHexString);
        }
        if (responseHeader != null)
        {
            jsonSignatureWrong.Add("responseHeader", responseHeader);
        }
        if (gold != 0)
        {
            jsonSignatureWrong.Add("gold", gold);
        }
        if (evnt != null)
        {
            jsonSignatureWrong.Add("evnt", evnt);
        }
        if (levelName != null)
        {
            jsonSignatureWrong.Add("levelName", levelName);
        }
        if (levelIndex != 0)
        {
            jsonSignatureWrong.Add("levelIndex", levelIndex);
        }
        if (time != 0)
        {
            jsonSignatureWrong.Add("time", time);
        }
        if (date != null)
        {
            jsonSignatureWrong.Add("date", date);
        }
        if (sceneTime != 0)
        {
            jsonSignatureWrong.Add("sceneTime", sceneTime);
        }
        if (partner != null)
        {
            jsonSignatureWrong.Add("partner", partner);
        }
        return jsonSignatureWrong;
    }
    
}

/// <summary>
/// Report about a wealth transaction.
/// </summary>
public class TransactionReport : GameStat
{
	/// <summary>
	/// Type value.
	/// </summary>
	public string wealthType;

	/// <summary>
	/// How much value delta was in this transaction.
	/// </summary>
	public int delta;

	/// <summary>
	/// Wealth balance after the transaction.
	/// </summary>
	public int balance;

	/// <summary>
	/// Description.
	/// </summary>
	public string txDesc;

    public TransactionReport()
	{
    }

    /// <summary>
    /// The wealth type is stored as the text of its enum name, so the JSON carries the name rather
    /// than the number.
    /// </summary>
    public TransactionReport(WealthType wType, int delta, int balance, string txDesc): base("transaction")
	{
        wealthType = wType.ToString();
        this.delta = delta;
        this.balance = balance;
        this.txDesc = txDesc;
    }


    public override string Serialize()
    {
        return SerializeJson().ToString();
    }

    /// <summary>
    /// Key order is tag, the four transaction fields, then the inherited fields, matching the other
    /// reports here.
    /// </summary>
    public override JsonObject SerializeJson()
    {
        JsonObject jsonTransactionReport = new JsonObject();

        jsonTransactionReport.Add("_t", "TransactionReport");
        if (wealthType != null)
        {
            jsonTransactionReport.Add("wealthType", wealthType);
        }
        // delta and balance are left out when 0. A transaction with delta -5 that ends at a
        // balance of 0 therefore sends "delta": -5 but no balance key.
        if (delta != 0)
        {
            jsonTransactionReport.Add("delta", delta);
        }
        if (balance != 0)
        {
            jsonTransactionReport.Add("balance", balance);
        }
        if (txDesc != null)
        {
            jsonTransactionReport.Add("txDesc", txDesc);
        }
        if (gold != 0)
        {
            jsonTransactionReport.Add("gold", gold);
        }
        if (evnt != null)
        {
            jsonTransactionReport.Add("evnt", evnt);
        }
        if (levelName != null)
        {
            jsonTransactionReport.Add("levelName", levelName);
        }
        if (levelIndex != 0)
        {
            jsonTransactionReport.Add("levelIndex", levelIndex);
        }
        if (time != 0)
        {
            jsonTransactionReport.Add("time", time);
        }
        if (date != null)
        {
            jsonTransactionReport.Add("date", date);
        }
        if (sceneTime != 0)
        {
            jsonTransactionReport.Add("sceneTime", sceneTime);
        }
        if (partner != null)
        {
            jsonTransactionReport.Add("partner", partner);
        }
        return jsonTransactionReport;
    }
    
}
