/*
 * Friend invitation popup. SetFriends creates one checkbox button per friend in a three-column
 * grid inside a scroll view. Every friend starts checked. Checkbox changes add or remove the
 * friend in checkedFriends, which never holds a friend twice. The send button passes that list to
 * inviteAction, when set, and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InviteFriendsPopup : IngamePopup
{
    public FriendButton extistingFriendButtonPrefab;
    public GameObject existingFriendsPanel;
    public UIButton sendGiftsButton;
    public UIScrollView scrollView;

    public Action<List<FriendInfo>> inviteAction;

    /// <summary>
    /// Replaced by the list given to SetFriends, not copied.
    /// </summary>
    private List<FriendInfo> friendList = new List<FriendInfo>();

    private List<FriendInfo> checkedFriends = new List<FriendInfo>();

    private List<FriendButton> friendButtonsList = new List<FriendButton>();

    private int spacing = 144;
    private int spacingY = 190;
    private int paddingX = -144;
    private int paddingY = 90;

    protected override void ManualStart()
    {
        UIEventListener.Get(sendGiftsButton.gameObject).onClick = delegate (GameObject a) { SendInvitation(); };
    }

    private void SendInvitation()
    {
        if (inviteAction != null)
        {
            inviteAction(this.checkedFriends);
        }
        this.Close();
    }

    internal void SetFriends(List<FriendInfo> newfriendList)
    {
        friendList = newfriendList;
        // The list is reset, but buttons created by an earlier call stay under the panel.
        friendButtonsList = new List<FriendButton>();
        int i = 0;
        foreach (var friend in friendList)
        {
            AddFriendButton(i, friend);
            i++;
        }
    }

    private void CheckboxCallback(FriendInfo friendInfo, bool Checked)
    {
        if (Checked)
        {
            if (!checkedFriends.Contains(friendInfo))
            {
                checkedFriends.Add(friendInfo);
            }
        }
        else
        {
            // List.Remove on an absent friend does nothing, so unchecking twice is harmless.
            checkedFriends.Remove(friendInfo);
        }
    }

    private void AddFriendButton(int x, FriendInfo friendInfo)
    {
        var friend = NGUITools.AddChild(this.existingFriendsPanel, this.extistingFriendButtonPrefab.gameObject).GetComponent<FriendButton>();
        this.SetPosition(friend, x);
        friend.CheckboxCallback(CheckboxCallback);
        friend.SetFriendInfo(friendInfo, MonsterKind.None, 100, 100);
        // Marks the friend as checked before the checkbox is synced, so every friend starts
        // selected.
        CheckboxCallback(friend.friendInfo, true);
        friend.CheckboxCheck(checkedFriends);
        // Lets drags on the button scroll the list instead of being swallowed by the button.
        var drag = friend.gameObject.AddComponent<UIDragScrollView>();
        drag.scrollView = scrollView;
        friendButtonsList.Add(friend);
    }

    private void SetPosition(FriendButton friend, int x)
    {
        // Three columns 144 apart from x = -144, rows 190 apart from y = 90: slot 4 sits in column
        // 1, row 1, at (0, -100).
        friend.transform.localPosition = new Vector3(paddingX + ((x % 3) * spacing), paddingY - (x / 3) * spacingY, -1);
        friend.slotNumber = x;
    }
}
