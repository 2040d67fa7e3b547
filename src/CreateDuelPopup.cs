/*
 * Shows a friend's photo and name while a duel challenge to that friend is pending. The duel is
 * created as soon as the popup starts. SetFriendInfo has to run before ManualStart, because
 * StartDuel reads the friend's uid. The only button sends a cancel request and closes the popup.
 */
using UnityEngine;
using System;

public class CreateDuelPopup : IngamePopup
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
        // The popup stands for the challenge being made: it has only a cancel button.
        StartDuel();
    }


    public void SetFriendInfo(FriendInfo newFriendInfo)
    {
        friendInfo = newFriendInfo;
        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, MonsterKind.None, 100, 100);
        // Trim drops the newline when the last name is empty: "Ann" and "" give "Ann".
        FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
    }

    public void StartDuel()
    {
        Session.IntegrationService.CreateDuel(friendInfo.uid);
    }
}
