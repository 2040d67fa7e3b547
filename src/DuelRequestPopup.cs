/*
 * Shows an incoming duel challenge with the challenger's photo and name. The accept and decline
 * buttons each send their answer to the integration service and close the popup. SetFriendUid
 * looks the friend up by uid and passes the result to SetFriendInfo, which loads the photo and
 * fills the name label.
 */
using UnityEngine;
using System;

public class DuelRequestPopup : IngamePopup
{
    public UISprite Loading;
    public UITexture PhotoTexture;
    public UILabel FriendNameLabel;
    public UIButton AcceptDuelButton;
    public UIButton DeclineDuelButton;
    private FriendInfo friendInfo;

    protected override void ManualStart()
    {
        UIEventListener.Get(DeclineDuelButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.DuelDenyRequest();
            Close();
        };

        UIEventListener.Get(AcceptDuelButton.gameObject).onClick = delegate (GameObject a)
        {
            Session.IntegrationService.AcceptDuelRequest();
            Close();
        };

        
    }


    public void SetFriendInfo(FriendInfo newFriendInfo)
    {
        friendInfo = newFriendInfo;
        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, MonsterKind.None, 100, 100);
        // Trim removes the line break when there is no last name.
        FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
    }

    public void SetFriendUid(string uid)
    {
        FriendInfo friend = Session.IntegrationService.GetFriendInfo(uid);
        SetFriendInfo(friend);
    }    
}
