using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends and chat panel of the menus: a row per friend (FriendButton) and the chat input.
/// Only one exists at a time. Minimized it shows just its title strip.
/// </summary>
public class FriendList : MonoBehaviour {
    static FriendList instance;

    public FriendButton friendButtonPrefab;
    public GameObject friendsPanel;
    public GameObject chatPanel;
    public CustomChatInput chatInput;
    public int rowHeight = 60;
    public float minimizedOffset = -300f;

    readonly List<FriendButton> rows = new List<FriendButton>();
    bool friendsEnabled;
    bool maximized = true;
    Vector3 maximizedPosition;

    public static FriendList GetInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
        maximizedPosition = transform.localPosition;
    }

    /// <summary>
    /// A panel made after the friends arrived (back in the menu) shows them at once.
    /// </summary>
    void Start() {
        if (Session.IntegrationServiceExists() && Session.IntegrationService.GetFriendsCount() > 0) EnableFriends();
    }

    void OnDestroy() {
        if (instance == this) instance = null;
    }

    /// <summary>
    /// Before the friends arrive only the chat shows.
    /// </summary>
    public void SetPreChat() {
        friendsEnabled = false;
        if (friendsPanel != null) NGUITools.SetActive(friendsPanel, false);
        if (chatPanel != null) NGUITools.SetActive(chatPanel, true);
    }

    public void EnableFriends() {
        friendsEnabled = true;
        UpdateFriendSupported();
        UpdateFriendList();
    }

    /// <summary>
    /// The friends part shows only when the social network in use has friends.
    /// </summary>
    public void UpdateFriendSupported() {
        bool supported = friendsEnabled && Session.IntegrationServiceExists() && Session.IntegrationService.IsFriendsSupported();
        if (friendsPanel != null) NGUITools.SetActive(friendsPanel, supported);
    }

    /// <summary>
    /// One row per friend of the integration service, top to bottom.
    /// </summary>
    public void UpdateFriendList() {
        foreach (FriendButton row in rows) {
            if (row != null) NGUITools.Destroy(row.gameObject);
        }
        rows.Clear();
        if (!Session.IntegrationServiceExists()) return;
        GameObject parent = friendsPanel != null ? friendsPanel : gameObject;
        int slot = 0;
        foreach (FriendInfo friend in Session.IntegrationService.GetFriends()) {
            FriendButton row = NGUITools.AddChild(parent, friendButtonPrefab.gameObject).GetComponent<FriendButton>();
            row.friendList = this;
            row.slotNumber = slot;
            row.SetFriendInfo(friend);
            row.transform.localPosition = new Vector3(0f, -rowHeight * slot, 0f);
            rows.Add(row);
            slot++;
        }
    }

    /// <summary>
    /// Slides the panel open, or down to its title strip.
    /// </summary>
    public void Maximize(bool maximize) {
        if (maximized == maximize) return;
        maximized = maximize;
        Vector3 target = maximize ? maximizedPosition : maximizedPosition + new Vector3(0f, minimizedOffset, 0f);
        TweenPosition.Begin(gameObject, 0.3f, target).method = UITweener.Method.EaseOut;
    }

    public void JoinChat() {
        if (chatInput != null) chatInput.Join();
    }
}
