using UnityEngine;

/// <summary>
/// One game of the multiplayer game list: its name and description, and a join button that
/// connects with the popup's player name and race. A disabled row stays listed but can't be
/// joined.
/// </summary>
public class GameListTableRow : MonoBehaviour {
    public UILabel gameName;
    public UILabel comment;
    public UIButton joinButton;

    HostData host;
    GameListPopup popup;
    bool rowEnabled;

    public void SetHostData(HostData newHost, GameListPopup newPopup) {
        host = newHost;
        popup = newPopup;
        if (gameName != null) gameName.text = host.gameName;
        if (comment != null) comment.text = host.comment;
        GameObject button = joinButton != null ? joinButton.gameObject : gameObject;
        UIEventListener.Get(button).onClick = go => Join();
    }

    void Join() {
        if (!rowEnabled || host == null || popup == null) return;
        Multiplayer.ConnectToGame(host, popup.nameSelector.GetName(), popup.myRace.GetRace());
    }

    public void Enable() {
        rowEnabled = true;
        UIUtils.SetEnabled(transform, true);
    }

    public void Disable() {
        rowEnabled = false;
        UIUtils.SetEnabled(transform, false);
    }

    public bool IsEnabled() {
        return rowEnabled;
    }
}
