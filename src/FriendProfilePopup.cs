/*
 * Friend profile popup with photo, name and a stats dump, plus duel and send-gift buttons.
 * SetFriendInfo stores the friend and starts the photo load. It then calls SetText twice: once
 * right away with no response, to show the basic fields, and once more as the callback of
 * GetAdditionalData. On that second call the server fields are appended.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FriendProfilePopup : IngamePopup
{
    public UISprite Loading;
    public UITexture PhotoTexture;
    public UILabel FriendNameLabel;
    public UILabel StatsLabel;
    public UIButton SendGiftButton;
    public UIButton DuelButton;

    private FriendInfo friendInfo;

    protected override void ManualStart()
    {
        // The handlers read the friendInfo field at click time, so they use whatever friend
        // SetFriendInfo stored last.
        UIEventListener.Get(DuelButton.gameObject).onClick = (GameObject a) => { GuiBase.CreateDuelPopup(friendInfo, null); };
        UIEventListener.Get(SendGiftButton.gameObject).onClick = (GameObject a) => { GuiBase.SendGiftPopup(null, friendInfo); };
    }

    public void SetFriendInfo(FriendInfo newFriendInfo)
    {
        friendInfo = newFriendInfo;
        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, MonsterKind.None, 100, 100);
        // Trim drops the dangling newline when the last name is empty.
        FriendNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
        SetText(null, newFriendInfo);
        friendInfo.GetAdditionalData(SetText, false);
    }

    /// <summary>
    /// Builds the text from the stored friendInfo field, not from the thisFriendInfo parameter; a
    /// null response shows only name, last name and uid.
    /// </summary>
    private void SetText(FriendInfoResponse response, FriendInfo thisFriendInfo)
    {
        StringBuilder statsString = new StringBuilder(256);
        statsString.AppendLine(friendInfo.name);
        statsString.AppendLine(friendInfo.lastName);
        statsString.AppendLine(friendInfo.uid);
        if (response != null)
        {
            Debug.Log(response.ToString());
            if (response.campaigns != null)
            {
                foreach (KeyValuePair<string, int> c in response.campaigns)
                {
                    statsString.AppendLine(c.Key + "=>" + c.Value);
                }
            }
            statsString.AppendLine(response.livesAmount.ToString());
            statsString.AppendLine(response.lastName);
            statsString.AppendLine(response.name);
            statsString.AppendLine(response.rating.ToString());
        }
        StatsLabel.text = statsString.ToString();
    }
}
