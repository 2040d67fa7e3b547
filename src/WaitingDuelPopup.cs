/*
 * Shows the challenged friend's photo and name while a duel waits for an answer. A cancel button
 * sends a cancel request and closes the popup. SetFriendUid resolves the uid through the
 * integration service and passes the result to SetFriendInfo.
 */
using UnityEngine;
using System;

public class WaitingDuelPopup : IngamePopup
{
    public UISprite Loading;
    public UITexture PhotoTexture;
    public UILabel FriendNameLabel;
    public UIButton CancelDuelButton;
    private FriendInfo friendInfo;

    protected override void ManualStart()
    {
        UIEventListener.Get(CancelDuelButton.gameObject).onClick = delegate (GameObject a)
        {
            Debug.Log("Cancel!?");
            Session.IntegrationService.DuelCancelRequest();
            Close();
        };
    }


    public void SetFriendInfo(FriendInfo newFriendInfo)
    {
        friendInfo = newFriendInfo;
        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, MonsterKind.None, 100, 100);
        // An empty last name leaves no trailing line break.
        FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
    }

    public void SetFriendUid(string uid)
    {
        FriendInfo friend = Session.IntegrationService.GetFriendInfo(uid);
        SetFriendInfo(friend);
    }
}
