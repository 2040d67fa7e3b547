/*
 * Lets both sides of a duel pick a human or a nature match. SetHost and SetGameId supply the role
 * and the game id. The host picks a random scene of the chosen duel kind and registers a game
 * server for that id. The other side registers in client mode for the same id. Declining sends a
 * deny request and closes the popup.
 */
using UnityEngine;

public class DuelPickRacePopup : IngamePopup
{
    public FriendSmallButton myFriendButton;
    public FriendSmallButton enemyFriendButton;
    public UIButton DeclineDuelButton;
    private string gameId;
    /// <summary>
    /// This stays false until SetHost runs, so a popup that is never given its role acts as the
    /// client.
    /// </summary>
    private bool isHost;
    private FriendInfo enemyFriendInfo;

    protected override void ManualStart()
    {
    }


    /// <summary>
    /// Fills both portrait buttons: one with the local player's own info, the other with the
    /// opponent looked up by uid.
    /// </summary>
    public void SetEnemyFriendUid(string friendUid)
    {
        myFriendButton.SetFriendInfo(Session.IntegrationService.GetMyInfo(), MonsterKind.None);
        enemyFriendInfo = Session.IntegrationService.GetFriendInfo(friendUid);
        enemyFriendButton.SetFriendInfo(enemyFriendInfo, MonsterKind.None);
    }

    public void SetGameId(string newGameId)
    {
        gameId = newGameId;
    }

    public void StartGameHuman()
    {
        if (isHost)
        {
            // The scene is set on the session's current level before the server is registered for
            // gameId.
            Session.CurrentLevel.Scene = MultiplayerSetup.GetRandomScene(MultiplayerKind.DuelHuman);
            Session.IntegrationService.RegisterMultiplayerGameServer(gameId);
        }
        else
        {
            // On the client side, both start methods make this same call, so which button is
            // pressed makes no difference.
            Session.IntegrationService.RegisterConnectClientMode(gameId);

        }
    }

    public void StartGameNature()
    {
        if (isHost)
        {
            Session.CurrentLevel.Scene = MultiplayerSetup.GetRandomScene(MultiplayerKind.DuelNature);
            Session.IntegrationService.RegisterMultiplayerGameServer(gameId);
        }
        else
        {
            Session.IntegrationService.RegisterConnectClientMode(gameId);
        }
    }

    public void DeclineDuel()
    {
        Session.IntegrationService.DuelDenyRequest();
        Close();
    }

    public void SetHost(bool newIsHost)
    {
        isHost = newIsHost;
    }
}
