/*
 * Collects a server IP, port, player name and race from selectors that are tied to preference
 * keys, then asks Multiplayer to connect. Play puts the popup into a loading state, which disables
 * the play button and shows the loading object. FailedToConnect is handed to Multiplayer as the
 * failure callback. It ends that state and reports any error code or text. Closing the popup
 * clears that callback in Multiplayer.
 */
using UnityEngine;
using System.Net.Sockets;

public class ConnectIpPopup : IngamePopup
{
    public RaceSelector myRace;
    public NameSelector nameSelector;
    public StringValueSelector serverIp;
    public StringValueSelector serverPort;
    public UIButton playButton;
    public GameObject loadingObject;

    protected override void ManualStart()
    {
        nameSelector.SetPrefsKey("PlayerName");
        myRace.SetPrefsKey("SelectedRace", true);
        serverIp.SetPrefsKey("SelectedIp", Multiplayer.serverIp);
        serverPort.SetPrefsKey("SelectedPort", Multiplayer.ServerPort.ToString());
        // The popup starts idle, with the button enabled and the loading object hidden.
        StopLoading();
        // Closing the popup clears the failure callback, so Multiplayer is left holding no
        // callback that points at this popup.
        onClose = ClearCallbacks;
    }

    void ClearCallbacks()
    {
        Multiplayer.ClearOnFailedToConnectCallback();
    }

    /// <summary>
    /// The loading state stays on until FailedToConnect runs, including after a synchronous failure;
    /// a bad port ends it at once.
    /// </summary>
    public void Play()
    {       
        StartLoading();

        int port;
        // A port that does not parse as an int, such as "80a", skips the connection attempt
        // entirely.
        if (int.TryParse(serverPort.GetValue(), out port))
        {
            // A false result counts as an immediate failure. Failures that come later arrive
            // through FailedToConnect.
            if (!Multiplayer.ConnectToIP(serverIp.GetValue(), port, nameSelector.GetName(), myRace.GetRace(), FailedToConnect))
            {
                Debug.LogError("Cannot connect");
                GuiBase.ConfirmPopup("Cannot connect", string.Empty, null);
            }
        }
        else
        {
            Debug.LogError("Wrong port " + serverPort.GetValue());
            StopLoading();
            GuiBase.ConfirmPopup("Wrong port " + serverPort.GetValue(), string.Empty, null);
        }
    }

    void StopLoading()
    {
        UIUtils.SetEnabled(playButton, true);
        NGUITools.SetActive(loadingObject, false);
    }

    void StartLoading()
    {
        UIUtils.SetEnabled(playButton, false);
        NGUITools.SetActive(loadingObject, true);
    }

    void FailedToConnect(NetworkConnectionError info, string errorText)
    {
        // Under Unity's equality rules, a destroyed popup compares equal to null. A callback that
        // arrives after the popup is gone therefore returns before touching its widgets.
        if (this == null)
        {
            Debug.LogWarning("Callback is null!");
            return;
        }
        StopLoading();
        if (info != NetworkConnectionError.NoError)
        {
            // The localization key is the enum member's name after a fixed prefix, e.g.
            // "NetworkConnectionErrorConnectionFailed".
            GuiBase.ConfirmPopup(Localization.Get("NetworkConnectionError" + info), string.Empty, null);
        }

        // When both an error code and a text arrive, two confirm popups are shown.
        if (!string.IsNullOrEmpty(errorText))
        {
            GuiBase.ConfirmPopup(errorText, string.Empty, null);
        }
    }
}
