/*
 * Drives one level button on the campaign world map, including the friend avatars shown above it.
 * Two static dictionaries, keyed by friend uid, record which FriendButton belongs to a friend and
 * which level button currently hosts it. AddFriend uses them to move an existing avatar from its
 * old level to this one, and RepositionAllButtons lays out each level's avatars in a grid.
 * SetLevelIndex picks the icon, stars, dialog and dots from the session's campaign progress at
 * runtime. Because the class runs in edit mode, it shows a fixed preview in the editor outside
 * play mode instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LevelButtonNew : MonoBehaviour
{
    private enum LevelSprite
    {
        LevelMapDone,
        LevelMapBossCurrent,
        LevelMapCurrent,
        LevelMapLocked
    }

    public int levelIndex;
    public bool bossLevel;
    public bool endlessLevel;
    string levelName;
    public GameObject textureOnCompleted;
    public GameObject textureOnActive;

    internal UISprite icon;
    UISprite dialogWindow;

    UILabel label;
    UISprite starsUndone;
    UISprite starsDone;

    Transform dialog;
    Transform stars;
    Transform dots;

    UIButton uiButton;
    LevelConfig currentLevel;

    private List<FriendInfo> friendsOnThisLevel = new List<FriendInfo>();
    private List<FriendButton> friendButtonsOnThisLevel = new List<FriendButton>();
    /// <summary>
    /// Shared across every level button, so a friend has a single avatar instance on the map.
    /// Entries stay until ClearFriendsOnMap is called.
    /// </summary>
    private static readonly Dictionary<string, FriendButton> friendsOnLevelsButtons = new Dictionary<string, FriendButton>();
    /// <summary>
    /// Maps a friend uid to the level button that currently lists that friend; AddFriend overwrites
    /// the entry when the friend moves.
    /// </summary>
    private static readonly Dictionary<string, LevelButtonNew> friendsOnLevels = new Dictionary<string, LevelButtonNew>();

    /// <summary>
    /// Returns the avatar already created for this friend's uid, or null if none has been
    /// registered yet.
    /// </summary>
    internal static FriendButton GetFriendButton(FriendInfo friendInfo)
    {
        if (friendsOnLevelsButtons.ContainsKey(friendInfo.uid))
        {
            return friendsOnLevelsButtons[friendInfo.uid];
        }
        return null;
    }

    internal static LevelButtonNew GetLevelButton(FriendInfo friendInfo)
    {
        if (friendsOnLevels.ContainsKey(friendInfo.uid))
        {
            return friendsOnLevels[friendInfo.uid];
        }
        return null;
    }

    /// <summary>
    /// Clears only the static maps; each button's own friend lists are left as they are.
    /// </summary>
    public static void ClearFriendsOnMap()
    {
        friendsOnLevelsButtons.Clear();
        friendsOnLevels.Clear();
    }

    /// <summary>
    /// If the friend is already on this level, nothing is added, but the trailing call still
    /// re-tweens all avatars here. A new avatar starts at zero scale at the icon's origin, so the
    /// first animated reposition grows it into place. An existing avatar is taken off its previous
    /// level, which is then re-laid out, and is reparented under this icon.
    /// </summary>
    internal void AddFriend(FriendButton friendButtonPrefab, FriendInfo friendInfo, bool instant, bool thisIsMe)
    {
        if (!friendsOnThisLevel.Contains(friendInfo))
        {
            FriendButton childFriendButton = GetFriendButton(friendInfo);
            if (childFriendButton == null)
            {
                childFriendButton = NGUITools.AddChild(icon.gameObject, friendButtonPrefab.gameObject).GetComponent<FriendButton>();
                friendsOnLevelsButtons.Add(friendInfo.uid, childFriendButton);
                childFriendButton.SetFriendInfo(friendInfo, MonsterKind.None, 48, 48);
                childFriendButton.transform.localScale = Vector3.zero;
                childFriendButton.transform.localPosition = Vector3.zero;
            }
            else
            {
                // The scale is saved before reparenting and written back afterwards, so the avatar
                // keeps its current size while it tweens to the new level.
                Vector3 realScale = childFriendButton.transform.localScale;
                LevelButtonNew levelButton = GetLevelButton(friendInfo);
                if (levelButton != this)
                {
                    levelButton.RemoveFriend(friendInfo, childFriendButton);
                    levelButton.RepositionAllButtons(false);
                }

                childFriendButton.transform.parent = icon.transform;
                childFriendButton.transform.localScale = realScale;
            }

            // Removing and then adding makes the uid point at this button, whether or not it was
            // registered before.
            if (friendsOnLevels.ContainsKey(friendInfo.uid))
            {
                friendsOnLevels.Remove(friendInfo.uid);
            }
            friendsOnLevels.Add(friendInfo.uid, this);

            friendsOnThisLevel.Add(friendInfo);
            friendButtonsOnThisLevel.Add(childFriendButton);

            if (instant)
            {
                RepositionAllButtons(true);
            }
        }

        RepositionAllButtons(false);
    }

    /// <summary>
    /// Lays the avatars out in rows of four above the icon, centring each row's first four columns.
    /// The layout shrinks them once there are more than four. Example: 6 avatars give scale 4/6 ≈
    /// 0.667, hOffset ≈ 42.7, vOffset ≈ 49.3 and leftMost = 3 × 42.7 / 2 = 64. Row 0 then sits at x
    /// = -64, -21.3, 21.3, 64 and y = 96, and avatars 4 and 5 sit at x = -64 and -21.3 and y ≈
    /// 145.3.
    /// </summary>
    internal void RepositionAllButtons(bool instant, string instantUid = "")
    {
        if (friendButtonsOnThisLevel != null && friendButtonsOnThisLevel.Count > 0)
        {
            int counter = 0;
            int fc = friendButtonsOnThisLevel.Count;
            float scale = Math.Min(1, 4.0f / fc);
            float hOffset = 64 * scale;
            float vOffset = 74 * scale;
            float leftMost = (Math.Min(4, fc) - 1) * hOffset / 2;
            foreach (FriendButton fb in friendButtonsOnThisLevel)
            {
                float duration = 0.5f;
                // The local player's own avatar glides over 3.5 seconds instead of 0.5.
                if (fb.friendInfo.uid == Session.IntegrationService.GetMyInfo().uid)
                {
                    duration = 3.5f;
                }
                // counter / 4 is integer division, so the row index steps once every four avatars
                // before it is scaled by vOffset.
                float row = counter / 4 * vOffset;
                int horizontalPos = counter % 4;
                Vector2 expected = new Vector2(hOffset * horizontalPos - leftMost, 96f + row);

                // With the default empty instantUid, an instant call snaps every avatar. With a
                // uid, only that friend snaps and the rest still tween.
                if (instant && (fb.friendInfo.uid == instantUid || instantUid == string.Empty))
                {
                    TweenPosition tp = fb.GetComponent<TweenPosition>();
                    if (tp)
                    {
                        // Running tweens are disabled so they do not pull the avatar away from the
                        // snapped position on later frames.
                        tp.enabled = false;
                    }
                    TweenScale ts = fb.GetComponent<TweenScale>();
                    if (ts)
                    {
                        ts.enabled = false;
                    }
                    fb.transform.localPosition = expected;
                    fb.transform.localScale = scale * Vector3.one;
                }
                else
                {
                    TweenPosition tp = TweenPosition.Begin(fb.gameObject, duration, expected);
                    tp.method = UITweener.Method.EaseInOut;
                    TweenScale.Begin(fb.gameObject, 0.5f, scale * Vector3.one);
                }

                counter++;
            }
        }
    }

    private void RemoveFriend(FriendInfo friendInfo, FriendButton friendButton)
    {
        if (friendsOnThisLevel.Contains(friendInfo))
        {
            friendsOnThisLevel.Remove(friendInfo);
            friendButtonsOnThisLevel.Remove(friendButton);
        }
    }

    void Awake()
    {
        // Requires child objects named Icon, Dialog, Stars and Dots, with Label and DialogWindow
        // under Dialog and StarsDone and StarsUndone under Stars. The serialized levelIndex is
        // then applied.
        icon = transform.FindChild("Icon").GetComponent<UISprite>();
        uiButton = GetComponent<UIButton>();

        dialog = transform.FindChild("Dialog");
        stars = transform.FindChild("Stars");
        dots = transform.FindChild("Dots");

        label = dialog.FindChild("Label").GetComponent<UILabel>();
        dialogWindow = dialog.FindChild("DialogWindow").GetComponent<UISprite>();

        starsDone = stars.FindChild("StarsDone").GetComponent<UISprite>();
        starsUndone = stars.FindChild("StarsUndone").GetComponent<UISprite>();

        SetLevelIndex(levelIndex);
    }

    void Start()
    {
        if (WorldMap.GetInstance() != null)
        {
            UIScrollView panel = WorldMap.GetInstance().draggablePanel;
            if (panel != null)
            {
                // Lets a drag that starts on the button scroll the world map panel.
                UIDragScrollView drag = gameObject.AddComponent<UIDragScrollView>();
                drag.scrollView = panel;
            }
        }
    }

    internal void SetPosition(int j, int i) {}

    public void OnHover(bool isOver)
    {
        if (null == WorldMapOver.GetInstance())
        {
            Debug.LogWarning("world map Over not found!");
            return;
        }
        if (isOver)
        {
            if (endlessLevel)
            {
                // Endless levels, and leaving the button, both pass 0 instead of a level index.
                WorldMapOver.GetInstance().SetWorldMapDescription(0);
            }
            else
            {
                WorldMapOver.GetInstance().SetWorldMapDescription(levelIndex);
            }
        }
        else
        {
            WorldMapOver.GetInstance().SetWorldMapDescription(0);
        }
    }

    public void OnClick()
    {
        // Endless levels fetch their level from the session at click time. Other levels use the
        // config stored by SetLevelIndex.
        if (endlessLevel)
        {
            Session.ChooseEndlessLevel();
            currentLevel = Session.CurrentLevel;
        }


        GuiBase.ShowDifficultySelectorOrLoadLevel(currentLevel);
    }

    public void ResetLevelIndex()
    {
        SetLevelIndex(levelIndex);
    }

    internal void SetLevelIndex(int index)
    {
        // The runtime branch runs in builds and in play mode. The editor outside play mode gets
        // the preview branch below.
        if ((!Application.isEditor || Application.isPlaying))
        {
            if (Session.CurrentCampaignConfig == null)
            {
                // Without a campaign config, no visuals or stored level are changed.
                return;
            }

            // Both overlay textures are hidden first, so at most the one matching the chosen state
            // is shown afterwards.
            if (textureOnActive != null)
            {
                NGUITools.SetActive(textureOnActive, false);
            }
            if (textureOnCompleted != null)
            {
                NGUITools.SetActive(textureOnCompleted, false);
            }

            levelName = Session.CurrentCampaignConfig.GetLevelName(index);

            currentLevel = Session.CurrentCampaignConfig.GetLevelByIndex(index);
            levelIndex = index;

            label.text = String.Format(Localization.Get("MapLevel"), index);

            int completeStarsCount = 0;
            if (Session.sessionPlayer != null && Session.sessionPlayer.IsLevelCompleted(levelName))
            {
                completeStarsCount = Session.ToStars(Session.sessionPlayer.CompletedLevels[levelName]);
            }

            if (completeStarsCount > 0)
            {
                // Four star slots of 20 pixels each are split between the done and undone sprites.
                // Example: 3 stars give a done width of 60 and an undone width of 20. At 4 stars
                // the undone sprite is hidden.
                starsDone.width = 20 * completeStarsCount;
                NGUITools.SetActive(starsDone.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(starsDone.gameObject, false);
            }

            if (completeStarsCount < 4)
            {
                starsUndone.width = 20 * (4 - completeStarsCount);
                NGUITools.SetActive(starsUndone.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(starsUndone.gameObject, false);
            }

            label.enabled = true;


            // State is chosen in this order: completed, then unlocked, then the endless button
            // once all levels are done and the campaign enables endless, then locked.
            if (Session.sessionPlayer != null && Session.sessionPlayer.IsLevelCompleted(levelName))
            {
                if (textureOnCompleted != null)
                {
                    NGUITools.SetActive(textureOnCompleted, true);
                }
                NGUITools.SetActive(stars.gameObject, true);
                NGUITools.SetActive(dialog.gameObject, true);
                SetSprite(LevelSprite.LevelMapDone);
                uiButton.hover = new Color(0, 0.8f, 1);
                uiButton.pressed = new Color(0, 0.2f, 0.5f);
                dialogWindow.spriteName = "blue-map-dialog";

                UISprite[] sprites = dots.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    UISprite dot = sprites[i];
                    dot.spriteName = "blue-map-dot";
                }
                EnableButton();
            }
            else if (Session.sessionPlayer != null && Session.sessionPlayer.IsLevelUnlocked(levelName))
            {
                if (bossLevel)
                {
                    SetSprite(LevelSprite.LevelMapBossCurrent);
                }
                else
                {
                    SetSprite(LevelSprite.LevelMapCurrent);
                }

                NGUITools.SetActive(stars.gameObject, false);
                NGUITools.SetActive(dialog.gameObject, true);

                if (textureOnActive != null)
                {
                    NGUITools.SetActive(textureOnActive, true);
                }

                dialogWindow.spriteName = "red-map-dialog";

                // A ping-pong tween keeps bobbing the dialog by 20 units while the icon pulses to
                // 1.1 scale, marking the current level.
                TweenPosition tp = TweenPosition.Begin(dialog.gameObject, 1, new Vector2(0, 20));
                tp.style = UITweener.Style.PingPong;
                tp.method = UITweener.Method.EaseInOut;

                TweenScale ts = TweenScale.Begin(icon.gameObject, 1, new Vector2(1.1f, 1.1f));
                ts.style = UITweener.Style.PingPong;
                ts.method = UITweener.Method.EaseInOut;

                UISprite[] sprites = dots.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    UISprite dot = sprites[i];
                    dot.spriteName = "red-map-dot";
                }
                EnableButton();

            }
            else if (Session.sessionPlayer != null && Session.sessionPlayer.AllLevelsCompleted() && endlessLevel && Session.CurrentCampaignConfig.IsEndlessEnabled())
            {
                // The endless button replaces the level number with the next endless level and
                // pulses slightly larger, to 1.2.
                label.text = String.Format(Localization.Get("EndlessLevelIndexSmall"), Session.sessionPlayer.GetNextEndlessLevel());

                SetSprite(LevelSprite.LevelMapBossCurrent);

                NGUITools.SetActive(stars.gameObject, false);
                NGUITools.SetActive(dialog.gameObject, true);

                dialogWindow.spriteName = "red-map-dialog";

                TweenPosition tp = TweenPosition.Begin(dialog.gameObject, 1, new Vector2(0, 20));
                tp.style = UITweener.Style.PingPong;
                tp.method = UITweener.Method.EaseInOut;

                TweenScale ts = TweenScale.Begin(icon.gameObject, 1, new Vector2(1.2f, 1.2f));
                ts.style = UITweener.Style.PingPong;
                ts.method = UITweener.Method.EaseInOut;

                UISprite[] sprites = dots.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    UISprite dot = sprites[i];
                    dot.spriteName = "red-map-dot";
                }
                EnableButton();
            }
            else
            {
                SetSprite(LevelSprite.LevelMapLocked);
                NGUITools.SetActive(stars.gameObject, false);
                NGUITools.SetActive(dialog.gameObject, false);

                UISprite[] sprites = dots.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    UISprite dot = sprites[i];
                    dot.spriteName = "red-map-dot";
                    // Locked levels show their dots at half opacity, and the button is disabled
                    // along with its dialog, dots and stars.
                    dot.color = new Color(1f, 1f, 1f, 0.5f);
                }

                DisableButton();
            }
        }
        else
        {
            NGUITools.SetActive(stars.gameObject, true);

            // The editor preview always shows 2 of 4 stars. It also names the object and sizes its
            // collider by type, with a larger 130 by 120 box for boss and endless buttons.
            int tempCompleteStarsCount = 2;
            starsDone.width = 20 * tempCompleteStarsCount;
            NGUITools.SetActive(starsDone.gameObject, true);
            starsUndone.width = 20 * (4 - tempCompleteStarsCount);
            NGUITools.SetActive(starsUndone.gameObject, true);

            if (bossLevel || endlessLevel)
            {
                SetSprite(LevelSprite.LevelMapBossCurrent);
            }
            else
            {
                SetSprite(LevelSprite.LevelMapCurrent);
            }

            NGUITools.SetActive(dialog.gameObject, true);

            dialogWindow.spriteName = "red-map-dialog";

            if (bossLevel)
            {
                transform.name = "LevelButton" + levelIndex + "Boss";
                transform.GetComponent<BoxCollider>().center = new Vector2(0, 10);
                transform.GetComponent<BoxCollider>().size = new Vector2(130, 120);
            }
            else if (endlessLevel)
            {
                transform.name = "LevelButtonEndless";
                transform.GetComponent<BoxCollider>().center = new Vector2(0, 10);
                transform.GetComponent<BoxCollider>().size = new Vector2(130, 120);
            }
            else
            {
                transform.name = "LevelButton" + levelIndex;
                transform.GetComponent<BoxCollider>().center = new Vector2(0, 20);
                transform.GetComponent<BoxCollider>().size = new Vector2(90, 100);
            }

            EnableButton();
        }
    }

    private void EnableButton()
    {
        NGUITools.SetActive(dots.gameObject, true);
        UIUtils.SetEnabled(transform, true);
        icon.enabled = true;
    }

    private void DisableButton()
    {
        NGUITools.SetActive(dialog.gameObject, false);
        NGUITools.SetActive(dots.gameObject, false);
        NGUITools.SetActive(stars.gameObject, false);
        UIUtils.SetEnabled(transform, false);
        icon.enabled = false;
    }

    /// <summary>
    /// Boss art uses a larger 126 by 100 icon, and the other states use 70 by 56.
    /// </summary>
    private void SetSprite(LevelSprite levelMapDone)
    {
        switch (levelMapDone)
        {
            case LevelSprite.LevelMapDone:
                icon.spriteName = "level-map-done";
                icon.width = 70;
                icon.height = 56;
                break;
            case LevelSprite.LevelMapBossCurrent:
                icon.spriteName = "level-map-boss-current";
                icon.width = 126;
                icon.height = 100;
                break;
            case LevelSprite.LevelMapCurrent:
                icon.spriteName = "level-map-current";
                icon.width = 70;
                icon.height = 56;
                break;
            case LevelSprite.LevelMapLocked:
                icon.spriteName = "level-map-locked";
                icon.width = 70;
                icon.height = 56;
                break;
        }

        // The chosen icon is copied to the button's normal sprite so the button keeps showing it.
        uiButton.normalSprite = icon.spriteName;
    }
}
