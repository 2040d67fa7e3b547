/*
 * Hosts a game and waits for a second player, showing the host's address in the meantime.
 * SetPlayer has to run before ManualStart, which starts the server with the stored race, map, name
 * and server name. Closing the popup stops the listen server. If the server fails to start, the
 * popup closes straight away.
 */
using UnityEngine;

public class WaitingForServerPlayerPopup : IngamePopup
{
    public UITexture LeftUnit;
    public UITexture RightUnit;
    public UILabel serverIp;
    private string playerName;
    private Race playerRace;
    private string playerMap;
    private string playerServerName;
    private bool listening;

    protected override void ManualUpdate()
    {
        if (listening)
        {
            // Read every frame while listening, so the label follows the network player's current
            // address and port.
            string ip = Network.player.ipAddress;
            string port = Network.player.port.ToString();

            // The localized string takes the IP as {0} and the port as {1}.
            serverIp.text = string.Format(Localization.Get("ServerAddress"), ip, port);
        }
    }

    protected override void ManualStart()
    {
        onClose = StopListening;
        StartListening();
    }

    public void SetPlayer(string getName, Race getRace, string getMap, string serverName)
    {
        playerName = getName;
        playerRace = getRace;
        playerMap = getMap;
        playerServerName = serverName;

        // Only the host's portrait on the left is set here.
        MonsterKind monster = SdUtils.RaceMonster(playerRace);
        RaceSelector.SetUnitTexture(LeftUnit, monster);
    }

    void StopListening()
    {
        listening = false;
        Multiplayer.StopListenServer();
    }

    void StartListening()
    {
        listening = true;
        if (!Multiplayer.StartServer(playerRace, playerMap, playerName, playerServerName, OnPlayerConnectedCallback, true))
        {
            Debug.LogError("Start error failed");
            Close();
        }
    }

    void StartSkirmish()
    {
        Debug.LogError("Start Skirmish!");
        MainMenu.StartSkirmish(playerRace, Race.None, DifficultyLevel.Normal, playerMap, playerName);
        Close();
    }

    /// <summary>
    /// This callback only logs. StartServer receives it as the callback for a connecting player.
    /// </summary>
    void OnPlayerConnectedCallback()
    {
        Debug.LogWarning("OnClientConnected");
    }
}
