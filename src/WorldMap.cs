/*
 * Builds and drives the campaign world map. Awake registers the component as the shared instance
 * and spawns the human or nature map under the scroll panel. It then collects that map's level
 * buttons and sizes the map to the screen. ManualStart, called later, picks the current level,
 * scrolls to the highest unlocked one and places player and friend markers. Friend markers go
 * through a static per-campaign record of each friend's last level, which outlives any single map
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour
{
    private static WorldMap instance;
    public static void SetInstance(WorldMap newInstance)
    {
        instance = newInstance;
    }

    public static WorldMap GetInstance()
    {
        return instance;
    }

    private void OnDestroy()
    {
        // Clears the shared reference only if it still points here, so a newer map that registered
        // itself is not wiped.
        if (GetInstance() == this)
        {
            SetInstance(null);
        }
    }
    
    private void Awake()
    {
        SetInstance(this);
		
        // Falls back to the human map when no campaign config is set.
        if (Session.CurrentCampaignConfig != null && Session.CurrentCampaignConfig.Campaign == Campaign.NatureCampaign)
		    currentMap = NGUITools.AddChild(draggablePanel.gameObject, NatureMap).transform;
		else        
		    currentMap = NGUITools.AddChild(draggablePanel.gameObject, HumanMap).transform;

		levelButtons = currentMap.FindChild("LevelButtons");

		// Called before the buttons are gathered; what it clears is handled inside LevelButtonNew.
		LevelButtonNew.ClearFriendsOnMap();
		// Passing true includes inactive buttons, so hidden levels can still be found by
		// GetLevelButton.
		foreach (LevelButtonNew i in currentMap.GetComponentsInChildren<LevelButtonNew>(true)) 
		{
		    levelButtonsList.Add(i);
		}
        	
		currentMapTexture = currentMap.FindChild("Texture").GetComponent<UITexture>();
                
        // The scroll bar is normally unset here, so the panel reset inside ResizeWorldMap is
        // skipped on this first pass.
        ResizeWorldMap();
    }

	public UIScrollView draggablePanel;
	public UIDragScrollView draggableCollider;
	private UIScrollBar uiScrollBar;

	private UITexture currentMapTexture;

    public Transform TopAnchor;
    public GameObject HumanMap;
    public GameObject NatureMap;
	private Transform levelButtons;

	private Transform currentMap;
    private List<LevelButtonNew> levelButtonsList = new List<LevelButtonNew>();
	
	internal void SetScroll(UIScrollBar xxx)
	{
		uiScrollBar = xxx;
		draggablePanel.verticalScrollBar = xxx;
	}
	
	/// <summary>
	/// Relies on the scroll bar assigned by SetScroll. Unknown or negative indices do nothing.
	/// </summary>
	public void ScrollToLevel(int levelIndex)
	{
		LevelButtonNew button = GetLevelButton(levelIndex);

		if (button != null)
		{
			// Button y is negative further down the map. For example, y = -1200 gives 0.78, which
			// snaps to 1, and y = -300 gives about 0.2, which snaps to 0.
			float value = -button.transform.localPosition.y / 1536;

			if (value > 0.75)
			{
				value = 1;
			}

			if (value < 0.25)
			{
				value = 0;
			}

			uiScrollBar.value = value;
			draggablePanel.OnScrollBar();
		}
	}

	/// <summary>
	/// Returns the first button with a matching index, or null. The -1 "unknown" position therefore
	/// maps to null.
	/// </summary>
	private LevelButtonNew GetLevelButton(int levelIndex)
	{
		if (levelIndex < 0)
		{
			return null;
		}

        foreach(LevelButtonNew p in levelButtonsList)
        {
            if (p.levelIndex == levelIndex)
            {
                return p;
            }
        }

		return null;
	}

	internal void ResizeWorldMap()
	{
		if (uiScrollBar != null)
		{
			draggablePanel.ResetPosition();
		}

		float topOffset = 140;
		// The 140-unit top strip is removed from the usable height. For example, a scaled height
		// of 940 leaves 800, and TopAnchor then sits at (800 - 140) / 2 = 330.
		float height = GuiBase.screenHeight / GuiBase.resizeKoef - topOffset;
		float width = GuiBase.screenWidth / GuiBase.resizeKoef;

		draggablePanel.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -height / 2, width, height);

		TopAnchor.localPosition = new Vector3(0, (height - topOffset) / 2, 0);

		// For example, a scaled width of 768 gives a button scale of 0.75. The texture is then 768
		// by 1152, and the collider is centred at y = -576 to cover the texture below the panel's
		// top.
		levelButtons.localScale = new Vector2(width / 1024, width / 1024);

		currentMapTexture.width = (int)width;
		
		currentMapTexture.height = (int)(width * 1.5f);

		BoxCollider draggableColliderBox = draggableCollider.GetComponent<BoxCollider>();
		
		draggableColliderBox.center = new Vector3(0, -currentMapTexture.height / 2f, 0);

		draggableColliderBox.size = new Vector3(currentMapTexture.width, currentMapTexture.height, 0);
	}
	
	public void FadeOut()
	{
		if (Session.IntegrationServiceExists())
		{
			Session.IntegrationService.paymentService.OnLeftCampaignMap();
		}

        if (TopAnchor != null)
        {
            NGUITools.SetActive(TopAnchor.gameObject, false);
        }
    }

	public void FadeIn()
	{
		if (Session.IntegrationServiceExists())
		{
			Session.IntegrationService.paymentService.OnEnteredCampaignMap();
		}

        if (TopAnchor != null)
        {
            NGUITools.SetActive(TopAnchor.gameObject, true);
        }
    }
	
	public void ManualStart()
	{
		if (Session.CurrentLevel == null)
		{
			// Picks a current level only when none is set, so an existing choice survives
			// returning to the map.
			Session.CurrentLevel = Session.sessionPlayer.DetectNextUnlockedLevel();
		}

        int levelIndex = Session.sessionPlayer.GetMaxUnlockedLevel();
		
        ResizeWorldMap();
		ScrollToLevel(levelIndex);
	
		AddFriendsToMap();
	}

	void AddFriendsToMap()
	{
		if (Session.IntegrationServiceExists() && Session.IntegrationService.IsFriendsSupported())
        {
            FriendInfo myInfo = Session.IntegrationService.GetMyInfo();

            int maxCompletedLevel = Session.sessionPlayer.GetMaxUnlockedLevel();

            if (Session.sessionPlayer.IsEndlessUnlocked())
            {
                // An unlocked endless mode forces the player's marker to level 25 regardless of
                // progress.
                maxCompletedLevel = 25;
            }

            AddFriendToLevel(myInfo, maxCompletedLevel, true);

            foreach (FriendInfo friendInfo in Session.IntegrationService.GetFriends())
            {
                // Skips the player's own entry, which was already placed with the "me" prefab.
                if (friendInfo.uid != myInfo.uid)
                {
                    friendInfo.GetAdditionalData((FriendInfoResponse response, FriendInfo thisFriendInfo) =>
                    {
                        if (response.campaigns != null)
                        {
                            // The campaign is read when the callback runs, not when the request is
                            // made.
                            string currentCampaignName = Session.CurrentCampaignConfig.Campaign.ToString();

                            if (response.campaigns.ContainsKey(currentCampaignName))
                            {
                                int friendMaxCompletedLevel = response.campaigns[currentCampaignName];

                                AddFriendToLevel(thisFriendInfo, friendMaxCompletedLevel);
                            }
                        }
                    }, false);
                }
            }
        }
	}

    /// <summary>
    /// Maps campaign, then friend uid, to the last level index placed. Because it is static, it
    /// survives map reloads.
    /// </summary>
    private static Dictionary<Campaign, Dictionary<string, int>> friendsPositions = new Dictionary<Campaign, Dictionary<string, int>>();

    private static int GetFriendLastKnownPosition(FriendInfo thisFriendInfo)
    {
        Campaign current = Session.CurrentCampaignConfig.Campaign;

        if (friendsPositions.ContainsKey(current))
        {
            if (friendsPositions[current].ContainsKey(thisFriendInfo.uid))
            {
                int position = friendsPositions[current][thisFriendInfo.uid];

                return position;
            }
        }

        return -1;
    }

    private static void SetFriendLastKnownPosition(FriendInfo thisFriendInfo, int position)
    {
        Campaign current = Session.CurrentCampaignConfig.Campaign;

        if (!friendsPositions.ContainsKey(current))
        {
            friendsPositions.Add(current, new Dictionary<string, int>());
        }

        if (friendsPositions[current].ContainsKey(thisFriendInfo.uid))
        {
            friendsPositions[current][thisFriendInfo.uid] = position;
        }
        else
        {
            friendsPositions[current].Add(thisFriendInfo.uid, position);
        }
    }

    /// <summary>
    /// Reads the previous position before overwriting it. When the friend has moved, the old button
    /// gets the marker with true and the new button gets it with false. When the position is the
    /// same or unknown, the present button alone gets true.
    /// </summary>
    private void AddFriendToLevel(FriendInfo friendInfo, int levelIndex, bool me = false)
    {
        int lastKnownPosition = GetFriendLastKnownPosition(friendInfo);

        SetFriendLastKnownPosition(friendInfo, levelIndex);

        LevelButtonNew friendLastLevel = GetLevelButton(lastKnownPosition);
        LevelButtonNew friendPresentLevel = GetLevelButton(levelIndex);

        FriendButton fbPrefab = MapFriendPrefab;

        if (me)
        {
            fbPrefab = MapMePrefab;
        }

        if (friendPresentLevel != null)
        {
            if (friendLastLevel != null && friendLastLevel != friendPresentLevel)
            {
                friendLastLevel.AddFriend(fbPrefab, friendInfo, true, me);
                friendPresentLevel.AddFriend(fbPrefab, friendInfo, false, me);
            }
            else
            {
                friendPresentLevel.AddFriend(fbPrefab, friendInfo, true, me);
            }
        }
        else
        {
            // No button exists for the new level, so nothing is added, yet the stored position has
            // already been updated.
            Debug.Log("Not found buttonNew for level:" + levelIndex + "/" + lastKnownPosition);
        }
    }

    public FriendButton MapFriendPrefab;
    public FriendButton MapMePrefab;
}
