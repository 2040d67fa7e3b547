/*
 * Keeps one persistent multiplayer component that drives Unity's legacy networking for quick play,
 * direct hosting and direct joining. Quick play asks the integration service for a ranked game,
 * and the service calls back either OnRegisterGameServerMode, where this side hosts under the name
 * GameVersion/gameId with a 10-second wait, or OnRegisterConnectedClientMode, where JoinGame polls
 * the master server for that name and connects. A failed attempt may swap host and client roles
 * once before quick play is cancelled. Once connected, the client sends its protocol version and
 * player info, the host answers with the scene and a level prefix, and both call StartGame.
 * Callbacks are static so the static entry points StartServer and ConnectToIP share them with the
 * instance, and Update polls the NAT connection test that picks useNat for later servers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds a single token string; ToString prefixes it with a label for logging.
/// </summary>
internal class PlayerToken {
    public string playerToken = string.Empty;

    public override string ToString() {
        return string.Format("PlayerToken: {0}", this.playerToken);
    }
}

/// <summary>
/// A NetworkView is required because the RPC sends and the group assignment all fetch it with
/// GetComponent.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class Multiplayer : MultiplayerCallback {
    /// <summary>
    /// Set by both register modes and cleared by OnMultiplayerEnded; StopServer compares it against
    /// its own copy so a timer from an older game does nothing.
    /// </summary>
    internal string gameId;
    internal PlayerInfoResponse playerInfo;
    /// <summary>
    /// Fail and Log trim this from the front before adding, so it never holds more than five
    /// messages.
    /// </summary>
    private List<string> error_message = new List<string>();
    private static readonly string defaultServerIp = string.Empty;
    public static string serverIp = defaultServerIp;
    /// <summary>
    /// Used by Network.InitializeServer in StartServer and quoted in the blocked-port test message.
    /// </summary>
    public static int ServerPort = 7100;
    private string connecting_to;
    private bool escape = false;
    internal System.Action onClose;

    /// <summary>
    /// Refreshed each frame by Update until testing finishes, and copied into the server
    /// description so clients can see the host's connectivity.
    /// </summary>
    internal static ConnectionTesterStatus ConnectionTestResult = ConnectionTesterStatus.Undetermined;

    /// <summary>
    /// Game version for multiplayer,
    /// All game server are known by this prefix+protocol version
    /// So server won't try join client with another gameVersion
    /// </summary>
    public static string GameVersion {
        // Used as the master server game type for direct hosting and as the prefix of quick-play
        // game names built by GetGameName.
        get { return "Steam Defense v" + GlobalSetup.NetworkProtocolVersion; }
    }

    /// <summary>
    /// The first instance becomes The.Multiplayer and survives scene loads; any later copy destroys
    /// itself and returns before the master server settings below are touched.
    /// </summary>
    void Awake() {
        if (The.Multiplayer == null) {
            DontDestroyOnLoad(gameObject);
            The.Multiplayer = this;
            GetComponent<NetworkView>().group = 1;
        } else {
            Destroy(gameObject);
            return;
        }
        // Keeps the game running while its window is unfocused, so networking does not stall.
        Application.runInBackground = true;
        MasterServer.ipAddress = GlobalSetup.MasterServerAddress;
        MasterServer.port = 23466;
        Network.natFacilitatorIP = GlobalSetup.MasterServerAddress;
        Network.natFacilitatorPort = 50005;
    }

    /// <summary>
    /// Enabling the component also lets Update run the connection test; player info is then synced
    /// or requested.
    /// </summary>
    public void Enable() {
        AssetBundleLoader.SetHighPriority(Pack.Network);
        enabled = true;
        SetPlayerInfo();
    }

    /// <summary>
    /// With no cached playerInfo a request is sent; otherwise the cached value is pushed to the
    /// service and chat is joined at once.
    /// </summary>
    internal void SetPlayerInfo() {
        if (playerInfo == null) {
            RequestPlayerInfo();
        } else {
            Session.IntegrationService.SetPlayerInfo(playerInfo);
            Debug.Log("Joining chat with existing login from playerInfo:"+playerInfo);
            FriendList.GetInstance().JoinChat();
        }
    }

    /// <summary>
    /// Asynchronous: playerInfo stays null until the callback stores the response, so a
    /// SetPlayerInfo call before that requests again.
    /// </summary>
    public void RequestPlayerInfo() {
        Debug.Log("Sync my info: RequestPlayerInfo");
        Session.IntegrationService.RequestPlayerInfo(response => {
            Session.IntegrationService.SetPlayerInfo(response);
            playerInfo = response;
            FriendList.GetInstance().JoinChat();
        });
    }

    /// <summary>
    /// Same trimming as Log, but empty strings are kept and the message goes to the error log.
    /// </summary>
    void Fail(string error) {
        while (error_message.Count > 4)
            error_message.RemoveAt(0); // remove erorr records more than 4
        error_message.Add(error); // add most recent error
        Debug.LogError(error); // send error to system log
    }

    /// <summary>
    /// Empty messages are dropped, so they neither take a slot nor reach the console.
    /// </summary>
    void Log(string error) {
        if (error.Length == 0)
            return;
        while (error_message.Count > 4)
            error_message.RemoveAt(0); // remove erorr records more than 4
        error_message.Add(error); // add most recent error
        Debug.Log(error); // send error to system log
    }

    /// <summary>
    /// Returns false without starting when the service reports lives not OK. Otherwise it resets
    /// SwapCount so this attempt may swap roles once and marks the session as lobby driven, which
    /// changes how OnFailedToConnect and SwapClientAndServer behave; the service then answers
    /// through one of the register-mode callbacks.
    /// </summary>
    internal bool QuickPlayStart() {
        if (!Session.IntegrationService.IsLivesOk()) {
            return false;
        }
        SwapCount = 0;
        Session.UseLobby = true;
        Session.IntegrationService.PlayMultiplayerGame(MultiplayerGameType.Ranked, this);
        Debug.Log("QuickPlayStart");
        return true;
    }


    /// <summary>
    /// Cancels any pending matchmaking game on quit, only when an integration service exists.
    /// </summary>
    void OnApplicationQuit() {
        if (Session.IntegrationServiceExists()) {
            Session.IntegrationService.CancelGame();
        }
    }

    /// <summary>
    /// StopCoroutine by name only stops coroutines started by name, which is how
    /// OnRegisterConnectedClientMode starts JoinGame. Clearing quickPlayProgress makes a pending
    /// StopServer timer do nothing.
    /// </summary>
    void CancelAutoPlay() {
        StopCoroutine("JoinGame");
        Session.IntegrationService.CancelGame();
        quickPlayProgress = false;
        Network.Disconnect();
    }

    /// <summary>
    /// Role swaps used in the current quick-play attempt; QuickPlayStart resets it and
    /// SwapClientAndServer allows one.
    /// </summary>
    int SwapCount = 0;

    /// <summary>
    /// Retries the same lobby game with roles reversed: a client becomes host, a host becomes
    /// client. It is allowed once per quick play and only in lobby mode; otherwise it reports the
    /// failure and returns false so the caller cancels. Example: a client fails to join, SwapCount
    /// goes from 0 to 1 and it hosts; if nobody connects within 10 seconds, StopServer calls again,
    /// SwapCount is 1, and false is returned.
    /// </summary>
    bool SwapClientAndServer() {
        if (SwapCount > 0 || !Session.UseLobby) {
            Session.IntegrationService.FailedToConnect();
            return false;
        }
        SwapCount++;
        if (!Session.QuickPlayLobbyStatus.isHost) {
            OnRegisterGameServerMode(Session.QuickPlayLobbyStatus.gameId);
        } else {
            OnRegisterConnectedClientMode(Session.QuickPlayLobbyStatus.gameId);
        }
        return true;
    }

    /// <summary>
    /// Host and client both end up here; the prefix comes from lastLevelPrefix, which the host
    /// increments and sends in ReceiveLevelRPC, so both sides load with the same prefix and
    /// messages from an earlier level are not applied.
    /// </summary>
    void StartGame() {
        Session.GameType = GameType.Network;
        Network.SetLevelPrefix(lastLevelPrefix);
        Session.LoadScene(Session.CurrentLevel.Scene);
    }

    /// <summary>
    /// Host-side timeout. After the delay it acts only if the same game is still waiting, which
    /// means gameId is unchanged and quickPlayProgress has not been cleared by OnPlayerConnected or
    /// CancelAutoPlay. It then drops the server and tries a role swap, cancelling and notifying the
    /// UI if no swap is allowed.
    /// </summary>
    IEnumerator StopServer(string gameId, int delay) {
        yield return new WaitForSeconds(delay);
        if (this.gameId == gameId && quickPlayProgress) {
            Network.Disconnect();
            if (!SwapClientAndServer()) {
                CancelAutoPlay();
                OnStopQuickPlay.Invoke();
            }
        }
    }

    /// <summary>
    /// Called when the service makes this side host. StartServer gets a random quick-play scene and
    /// registerHost false, and the host is then registered under the game-specific name so only the
    /// matched client finds it. quickPlayProgress is set first so the 10-second StopServer check
    /// and OnPlayerConnected can see the wait.
    /// </summary>
    public override void OnRegisterGameServerMode(string gameId) {
        quickPlayProgress = true;
        this.gameId = gameId;
        Debug.Log("OnRegisterGameServerMode:"+gameId);
        if (!StartServer(quickPlayRace, MultiplayerSetup.GetRandomScene(MultiplayerKind.QuickPlay), quickPlayName, "server", null, false)) {
            Debug.LogWarning("Starting server failed!");
        }
        String gameName = GetGameName(gameId);
        MasterServer.RegisterHost(gameName, gameId);
        StatisticCollector.NetworkEvent("register_server", gameName);
        StartCoroutine(StopServer(gameId, 10));
    }

    /// <summary>
    /// Client side: creates local network players, clears any stale host list, requests hosts under
    /// the game-specific name, and starts JoinGame by name so CancelAutoPlay and the connection
    /// callbacks can stop it.
    /// </summary>
    public override void OnRegisterConnectedClientMode(string gameId) {
        Debug.Log("OnRegisterConnectedClientMode:"+gameId);
        Session.GameType = GameType.Network;
        The.CreateCustomPlayers();
        The.Players.CreateNetworkPlayers(quickPlayRace, quickPlayName, false);
        this.gameId = gameId;
        MasterServer.ClearHostList();
        MasterServer.RequestHostList(GetGameName(gameId));
        StartCoroutine("JoinGame");
    }

    /// <summary>
    /// Example: protocol version 5 and gameId "abc" give "Steam Defense v5/abc"; a null gameId
    /// gives a name ending in the slash.
    /// </summary>
    private static string GetGameName(string gameId) {
        return GameVersion + "/" + gameId;
    }

    /// <summary>
    /// Runs up to three polling rounds of five polls each, re-requesting the host list after an
    /// empty round. It then makes four connection attempts one second apart to the first host. A
    /// successful connection triggers OnConnectedToServer, which stops this coroutine, so reaching
    /// the end means every attempt failed.
    /// </summary>
    IEnumerator JoinGame() {
        String gameTypeName = GetGameName(gameId);
        HostData[] pollHostList = null;
        for (int iAttempt = 0; iAttempt < 3; iAttempt++) {
            bool hostFound = false;
            StatisticCollector.NetworkEvent("connect_poll", "" + iAttempt+";"+gameTypeName);
            // The wait before each poll equals the round index: round 0 waits zero seconds, which
            // is one frame per poll, and rounds 1 and 2 wait 1 and 2 seconds per poll.
            for (int i = 1; i <= 5; i++) {
                yield return new WaitForSeconds(iAttempt);
                pollHostList = MasterServer.PollHostList();
                if (pollHostList.Length != 0) {
                    hostFound = true;
                    break;
                }
            }
            if (!hostFound) {
                MasterServer.RequestHostList(gameTypeName);
            } else {
                break;
            }
        }
        // pollHostList is not null here because the first round always polls at least once.
        if (pollHostList.Length == 0) {
            Log("Failed to retrieve game list with " + GetGameName(gameId));
            Session.IntegrationService.FailedToConnectMultiplayerGame();
            OnMultiplayerCancel();
            yield break;
        }
        Log("Hosts received:" + pollHostList.Length);
        // Collects every host's details for the connect_failed statistic sent if all attempts
        // fail.
        StringBuilder dataBuilder = new StringBuilder();
        foreach (HostData element in pollHostList) {
            Log("gameid:" + element.gameName);
            dataBuilder.Append(element.gameName + "=");
            String hostInfo = element.gameName + " " + String.Join(" ", element.ip) + ":" + 
                element.port + "(" + element.guid+", useNat:"+element.useNat+");" ;
            dataBuilder.Append(hostInfo);
            Log(hostInfo);
        }
        // Only the first host and its first IP are tried. A NAT host is reached by GUID through
        // the facilitator, and any other host through its address data.
        for (int i = 0; i < 4; i++) {
            connecting_to = pollHostList[0].ip[0] + ":" + pollHostList[0].port;
            Log("Connecting to " + connecting_to + "...");
            NetworkConnectionError error;
            if (pollHostList[0].useNat) {
              error = Network.Connect(pollHostList[0].guid);
            } else {
              error = Network.Connect(pollHostList[0]);
            }
            Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!! Connect");
            if (error != NetworkConnectionError.NoError) {
                Log("Network.Connect error = " + error);
                StatisticCollector.NetworkEvent("connect_error", error.ToString());
            }
            yield return new WaitForSeconds(1);
        }
        // Reported failure is followed by one role swap; without a swap the quick play is
        // cancelled and the UI told.
        StatisticCollector.NetworkEvent("connect_failed", dataBuilder.ToString());
        Session.IntegrationService.FailedToConnectMultiplayerGame();
        if (!SwapClientAndServer()) {
            CancelAutoPlay();
            OnMultiplayerCancel();
        }
    }

    /// <summary>
    /// Notifies the UI that quick play stopped, when a stop callback was given to StartQuickPlay.
    /// </summary>
    public override void OnMultiplayerCancel() {
        if (OnStopQuickPlay != null) {
            OnStopQuickPlay();
        }
    }

    /// <summary>
    /// Clearing gameId makes any pending StopServer timer find a mismatch and do nothing.
    /// </summary>
    public override void OnMultiplayerEnded() {
        gameId = null;
    }

    /// <summary>
    /// Forwards to the timeout delegate from StartQuickPlay and returns false when none is set.
    /// </summary>
    public override bool OnTimeoutCallback() {
        if (OnTimeout != null) {
            return OnTimeout();
        }
        return false;
    }

    /// <summary>
    /// The popup text is looked up by a key made of the prefix plus the error's enum name. Any
    /// running JoinGame is stopped, since polling the master server cannot succeed.
    /// </summary>
    void OnFailedToConnectToMasterServer(NetworkConnectionError info) {
        if (info != NetworkConnectionError.NoError) {
            GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError" + info), string.Empty);
        }
        StatisticCollector.NetworkEvent("OnFailedToConnectToMasterServer", info.ToString());
        Log("Could not connect to master server: " + info);
        StopCoroutine("JoinGame");
    }

    /// <summary>
    /// Every event other than a successful registration or a received host list shows a popup keyed
    /// by "MasterServer" plus the event name.
    /// </summary>
    void OnMasterServerEvent(MasterServerEvent msEvent) {
        StatisticCollector.NetworkEvent("OnMasterServerEvent", msEvent.ToString());
        if (msEvent != MasterServerEvent.RegistrationSucceeded && msEvent != MasterServerEvent.HostListReceived) {
            GuiBase.ConfirmPopup(Localization.Get("MasterServer" + msEvent), string.Empty);
            Log("Server not registered");
        }
    }

    /// <summary>
    /// The host's own player, Network1, is bound to this machine's NetworkPlayer.
    /// </summary>
    void OnServerInitialized() {
        String gameName = GetGameName(gameId);
        StatisticCollector.NetworkEvent("ServerCreated", gameName);
        Log(Localization.Get("ServerCreated"));
        The.Players.Network1.SetNetworkPlayer(Network.player);
    }

    /// <summary>
    /// Client handshake start: stops JoinGame retries, binds Network2 (the client player) to this
    /// machine, and sends version, name, race, rank and photo to the server, with a null photo sent
    /// as an empty string.
    /// </summary>
    void OnConnectedToServer() {
        StopCoroutine("JoinGame");
        Log("OnConnectedToServer");
        The.Players.Network2.SetNetworkPlayer(Network.player);
        StatisticCollector.NetworkEvent("OnConnectedToServer", string.Empty);
        StatisticCollector.NetworkEvent("ConnectClientRPC", string.Empty);
        GetComponent<NetworkView>().RPC("ReceiveClientInfoRPC", RPCMode.Server, GlobalSetup.NetworkProtocolVersion,
            The.Players.Network2.Name, (int)The.Players.Network2.Race, Session.IntegrationService.GetMyRank(), Session.IntegrationService.GetMyPhoto()??string.Empty);
        Session.IntegrationService.ConnectedToServer();
    }

    [RPC]
    void ReceiveClientInfoRPC(int clientProtocolVersion, string clientName1, int clientRace1, int clientPlayerRank, string clientPlayerPhoto) {
        StatisticCollector.NetworkEvent("ReceiveClientInfoRPC", clientProtocolVersion+" "+clientName1+" "+clientRace1);
        if (clientProtocolVersion != GlobalSetup.NetworkProtocolVersion) {
            GetComponent<NetworkView>().RPC("WrongProtocolRPC", The.Players.Network2.NetworkPlayer,
                GlobalSetup.NetworkProtocolVersion);
            Network.CloseConnection(The.Players.Network2.NetworkPlayer, true);
            Log("Wrong protocol " + GlobalSetup.NetworkProtocolVersion + " vs " + clientProtocolVersion);

            if (OnClientFailedToConnect != null) {
                OnClientFailedToConnect();
            }
            return;
        }
        The.Players.Network2.SetNetworkRace((Race)clientRace1);
        The.Players.Network2.SetInfo(clientName1, clientPlayerRank, clientPlayerPhoto);
        
        Debug.Log("Current level: " + Session.CurrentLevel.Scene);
        lastLevelPrefix++;
        GetComponent<NetworkView>().RPC("ReceiveLevelRPC", The.Players.Network2.NetworkPlayer,
            Session.CurrentLevel.Scene, Network.player,
            The.Players.Network1.Name, (int)The.Players.Network1.Race, lastLevelPrefix,
            Session.IntegrationService.GetMyRank(), Session.IntegrationService.GetMyPhoto()??string.Empty);
        StartGame();
    }


    [RPC]
    void ReceiveLevelRPC(string scene, NetworkPlayer server, string serverPlayerName1, int serverRace1, int lastLevelPrefix1, 
        int serverPlayerRank, string serverPlayerPhoto) {
        StatisticCollector.NetworkEvent("ReceiveLevelRPC", server.ipAddress);
        Log("ReceiveLevelRPC");
        The.Players.Network1.SetNetworkPlayer(server);
        The.Players.Network1.SetNetworkRace((Race)serverRace1);
        The.Players.Network1.SetInfo(serverPlayerName1, serverPlayerRank, serverPlayerPhoto);
        lastLevelPrefix = lastLevelPrefix1;
        Session.CurrentLevel = new LevelConfig { Scene = scene, Name = scene };
        StartGame();
    }

    [RPC]
    void WrongProtocolRPC(int serverProtocol) {
        StatisticCollector.NetworkEvent("WrongProtocolRPC", ""+serverProtocol+" vs "+GlobalSetup.NetworkProtocolVersion);
        string error = String.Format("Disconnected from server: server use protocol version {0}, but you - {1}", serverProtocol, GlobalSetup.NetworkProtocolVersion);
        Log(error);
        if (OnFailedToConnectCallback != null) {
            OnFailedToConnectCallback(NetworkConnectionError.NoError, error);
            OnFailedToConnectCallback = null;
        } else {
            Debug.LogWarning("Failed connect callback not found");
        }
    }

    /// <summary>
    /// Removes the leaving player's network-instantiated objects and buffered RPCs so they are not
    /// replayed to later connections.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player) {
        StatisticCollector.NetworkEvent("OnPlayerDisconnected", string.Empty);
        Log("Player disconnected");
        Network.DestroyPlayerObjects(player);
        Network.RemoveRPCs(player);
        if (OnPlayerDisconnectedCallback != null) {
            OnPlayerDisconnectedCallback();
        } else {
            Debug.LogWarning("OnPlayerDisconnectedCallback not set");
        }
    }

    /// <summary>
    /// In lobby mode JoinGame's retries and role swap handle failure, so the one-shot
    /// failed-connect callback is only called for direct connections.
    /// </summary>
    void OnFailedToConnect(NetworkConnectionError error) {
        StatisticCollector.NetworkEvent("OnFailedToConnect", error.ToString());
        Fail("OnFailedToConnect " + error);
        if (!Session.UseLobby) {
            if (OnFailedToConnectCallback != null) {
                OnFailedToConnectCallback(error, string.Empty);
                OnFailedToConnectCallback = null;
            } else {
                Debug.LogWarning("Failed connect callback not found");
            }
        }
    }

    /// <summary>
    /// Host side. The server accepts a single connection, so the master server entry is removed
    /// once a player joins. Network2 is bound to the newcomer, and clearing quickPlayProgress makes
    /// the StopServer timeout do nothing before the StartServer callback runs.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player) {
        Log("Player connected from " + player.ipAddress + ":" + player.port);
        if (lastServerName != string.Empty) {
            MasterServer.RegisterHost(GameVersion, lastServerName, string.Empty);
        }
        MasterServer.UnregisterHost();
        Debug.Log("MasterServer.UnregisterHost() " + player);
        The.Players.Network2.SetNetworkPlayer(player);
        Session.IntegrationService.PlayerConnected();
        StatisticCollector.NetworkEvent("OnPlayerConnected", player.ipAddress);
        quickPlayProgress = false;
        if (onPlayerConnectedCallback != null) {
            onPlayerConnectedCallback();
        }
    }

    /// <summary>
    /// An empty player name is replaced by a generated one, Race.All by a random race, and an empty
    /// server name by the player name. On success it builds the server description, registers under
    /// GameVersion when registerHost is set, and stores the connect callback. On failure it shows a
    /// localized popup and returns false, with the session level and game type already changed.
    /// </summary>
    internal static bool StartServer(Race playerRace, string scene, string localPlayerName, string serverName, System.Action onPlayerConnectedNewCallback, bool registerHost) {
        if (localPlayerName == string.Empty) { // if no name given - use "number"
            localPlayerName = SdUtils.GenerateMyName();
        }
        if (playerRace == Race.All) { // if random race wanted
            playerRace = MultiplayerSetup.GetRandomRace();
        }
        if (serverName == string.Empty) { // if no server name - use local player name
            serverName = localPlayerName;
        }
        Debug.Log("Start server "+scene+" "+serverName);
        Session.CurrentLevel = new LevelConfig { Scene = scene, Name = scene };
        Session.GameType = GameType.Network;
        The.CreateCustomPlayers();
        The.Players.CreateNetworkPlayers(playerRace, localPlayerName, true);
        // The server allows one connection; useNat is whatever Update's test has decided so far,
        // and stays false until a NAT result is found.
        NetworkConnectionError error = Network.InitializeServer(1, ServerPort, useNat);
        if (error == NetworkConnectionError.NoError) {
            GameServerDescription serverDescription = new GameServerDescription {
                MultiplayerKind = Session.MultiplayerKind,
                Scene = scene,
                ServerPlayerRace = playerRace,
                ServerPlayerName = localPlayerName,
                ServerPlayerRank = Session.IntegrationService.GetMyRank(),
                ServerPlayerPhoto = Session.IntegrationService.GetMyPhoto(),
                ServerConnection = ConnectionTestResult
            };
            String serverDesciptionString = serverDescription.Serialize();
            if (registerHost) {
                lastServerName = serverName;
                MasterServer.RegisterHost(GameVersion, serverName, serverDesciptionString);
            }
            onPlayerConnectedCallback = onPlayerConnectedNewCallback;
            return true;
        }
        GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError"+error), string.Empty);
        return false;
    }

    /// <summary>
    /// Players are created only when Connect returns NoError; the connection itself finishes later
    /// in OnConnectedToServer or OnFailedToConnect.
    /// </summary>
    public static bool ConnectToGame(HostData element, string clientName, Race clientRace) {
        if (clientRace == Race.All) { // if random race wanted
            clientRace = MultiplayerSetup.GetRandomRace();
        }
        NetworkConnectionError error = Network.Connect(element);
        if (error != NetworkConnectionError.NoError) {
            return false;
        }
        The.CreateCustomPlayers();
        The.Players.CreateNetworkPlayers(clientRace, clientName, false);
        return true;
    }

    public static void ClearOnFailedToConnectCallback() {
        OnFailedToConnectCallback = null;
    }

    public static void SetOnFailedToConnectCallback(Action<NetworkConnectionError, string> failedCallBack = null) {
        OnFailedToConnectCallback = failedCallBack;
    }

    /// <summary>
    /// The failure callback is set before connecting so OnFailedToConnect or WrongProtocolRPC can
    /// reach it; an immediate Connect error does not clear it.
    /// </summary>
    public static bool ConnectToIP(string ip, int port, string clientName, Race clientRace, Action<NetworkConnectionError, string> failedCallBack = null) {
        SetOnFailedToConnectCallback(failedCallBack);
        if (clientRace == Race.All) { // if random race wanted
            clientRace = MultiplayerSetup.GetRandomRace();
        }
        NetworkConnectionError error = Network.Connect(ip, port);
        if (error != NetworkConnectionError.NoError) {
            return false;
        }
        The.CreateCustomPlayers();
        The.Players.CreateNetworkPlayers(clientRace, clientName, false);
        return true;
    }

    /// <summary>
    /// Clears game and session player state before disconnecting.
    /// </summary>
    public static void StopListenServer() {
        DropPlayers();
        StatisticCollector.NetworkEvent("CancelListenMenu", string.Empty);
        Network.Disconnect();
    }

    private static void DropPlayers() {
        The.OnGameEnd();
        Session.sessionPlayer = null;
        Session.GameType = GameType.None;
    }

    /// <summary>
    /// Its return value is passed back by OnTimeoutCallback.
    /// </summary>
    public delegate bool OnTimeoutDelegate();

    /// <summary>
    /// Static callbacks shared by the instance and the static entry points; each setter replaces
    /// the previous value.
    /// </summary>
    private static Action onPlayerConnectedCallback;
    private static Action OnClientFailedToConnect;
    private static Action<NetworkConnectionError,string> OnFailedToConnectCallback;
    private static Action OnPlayerDisconnectedCallback;

    internal Race quickPlayRace;
    internal String quickPlayName;
    private static Action OnStopQuickPlay;
    private static OnTimeoutDelegate OnTimeout;

    /// <summary>
    /// Set only when StartServer registers a host; OnPlayerConnected checks it against empty.
    /// </summary>
    private static string lastServerName = string.Empty;
    /// <summary>
    /// Incremented by the host per handshake and copied by the client from ReceiveLevelRPC.
    /// </summary>
    private int lastLevelPrefix = 0;
    /// <summary>
    /// True while the host waits for a quick-play client.
    /// </summary>
    private bool quickPlayProgress = false;

    /// <summary>
    /// Race and name are stored for both register modes; the delegates are kept for later stop and
    /// timeout notices.
    /// </summary>
    public void StartQuickPlay(Race userRace, string userName, Action onStopQuickPlay, OnTimeoutDelegate onTimeout) {
        quickPlayRace = userRace;
        quickPlayName = userName;
        OnStopQuickPlay = onStopQuickPlay;
        OnTimeout = onTimeout;
        QuickPlayStart();
    }

    internal void CancelQuickPlayConnecting() {
        StatisticCollector.NetworkEvent("QuickPlayConnectingCancel", string.Empty);
        CancelAutoPlay();
    }

    /// <summary>
    /// Asks the server to mark this client as ready.
    /// </summary>
    public void SendClientReady() {
        GetComponent<NetworkView>().RPC("OnClientReady", RPCMode.Server);
    }

    [RPC]
    void OnClientReady(NetworkMessageInfo info) {
        The.Players.GetPlayer(info.sender).Ready = true;
        if (The.networkLogic != null) {
            The.networkLogic.CheckReady();
        }
    }

    /// <summary>
    /// NAT test state shared by all instances; doneTesting stops polling once a final result is
    /// reached.
    /// </summary>
    private static bool doneTesting = false;
    static String testMessage = "";
    static bool useNat = false;
    static string testStatus = "";
    static RealTimer probingPublicIpTtimer;
    // Runs the appropriate connection test based on current state
    void Update() {
        if (!doneTesting) {
            ConnectionTestResult = Network.TestConnection();
            switch (ConnectionTestResult) {
                case ConnectionTesterStatus.Error:
                    testMessage = "Problem determining NAT capabilities";
                    Debug.Log(testMessage);
                    doneTesting = true;
                    break;
                case ConnectionTesterStatus.Undetermined:
                    testMessage = "Undetermined NAT capabilities";
                    doneTesting = false;
                    break;
                case ConnectionTesterStatus.PublicIPIsConnectable:
                    testMessage = "Directly connectable public IP address.";
                    Debug.Log(testMessage);
                    useNat = false;
                    doneTesting = true;
                    break;
                    // This case is a bit special as we now need to check if we can 
                    // circumvent the blocking by using NAT punchthrough
                case ConnectionTesterStatus.PublicIPPortBlocked:
                    testMessage = "Non-connectable public IP address (port "+ServerPort+" blocked), running a server is impossible.";
                    useNat = false;
                    // If no NAT punchthrough test has been performed for this public 
                    // IP, force a test
                    if (probingPublicIpTtimer == null) {
                        // The NAT result is overwritten by the next frame's TestConnection call.
                        ConnectionTestResult = Network.TestConnectionNAT();
                        testStatus = "Testing if blocked public IP can be circumvented";
                        Debug.Log(testMessage);
                        // While this timer runs, blocked results keep polling; once it has ended
                        // and the IP is still blocked, NAT is enabled and testing stops.
                        probingPublicIpTtimer = new RealTimer(10);
                    } else // NAT punchthrough test was performed but we still get blocked
                    if (probingPublicIpTtimer.IsEnded()) {
                        testMessage = "NAT punchthrough test was performed but we still get blocked";
                        Debug.Log(testMessage);
                        useNat = true;
                        doneTesting = true;                       
                    }
                    break;
                case ConnectionTesterStatus.PublicIPNoServerStarted:
                    testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.";
                    break;
                case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
                    testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
                    Debug.Log(testMessage);
                    useNat = true;
                    doneTesting = true;
                    break;
                case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
                    testMessage = "Limited NAT punchthrough capabilities. Cannot connect to all types of NAT servers. Running a server is ill advised as not everyone can connect.";
                    Debug.Log(testMessage);
                    useNat = true;
                    doneTesting = true;
                    break;
                case ConnectionTesterStatus.NATpunchthroughFullCone:
                case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
                    testMessage = "NAT punchthrough capable. Can connect to all servers and receive connections from all clients. Enabling NAT punchthrough functionality.";
                    Debug.Log(testMessage);
                    useNat = true;
                    doneTesting = true;
                    break;
                default:
                    testMessage = "Error in test routine, got " + ConnectionTestResult;
                    break;
            }
        }
    }
}
