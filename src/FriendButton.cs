/*
 * Drives one friend entry in a list. SetFriendInfo fills the photo, the name labels and the online
 * marker and hides rating and lives, then asks friendInfo for extra data; its callback,
 * UpdateAdditionalData, shows the rating, online state and gift marker. Start hides the button
 * panel and wires click handlers on the entry and its child buttons. When the entry has a
 * UIToggle, OnCheck passes the friend and the new checked state to the callback given through
 * CheckboxCallback, and CheckboxCheck restores the toggle from a list of checked friends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendButton : MonoBehaviour {
	/// <summary>
	/// Set by SetFriendInfo. The gift click handler and Reset read its members, so it must be set
	/// before they run.
	/// </summary>
	internal FriendInfo friendInfo;
	internal FriendList friendList;
	internal int slotNumber;

	public UILabel RatingLabel;
	public UILabel LivesLabel;
	public GameObject RatingPanel;
	public GameObject onlineObject;
	public UILabel FriendFullNameLabel;
	public UILabel FriendNameLabel;
	public UILabel FriendSurenameLabel;
	public UISprite Loading;
	public UITexture PhotoTexture;
	
	public UIPanel ButtonPanel;
	
	public UIButton InviteToDuelButton;
	public UIButton SendGiftButton;
	public UIButton ProfileButton;
	
	/// <summary>
	/// Assigned through CheckboxCallback and may stay null, in which case OnCheck only logs.
	/// </summary>
	Action<FriendInfo, bool> checkboxCallback;

	// Use this for initialization
	void Start () {
		// Applies any response already cached on friendInfo. With no friend yet, the null branch
		// hides the rating panel.
		UpdateData();
		if (ButtonPanel != null) {
			NGUITools.SetActive(ButtonPanel.gameObject, false);
			ButtonPanel.GetComponent<UIPanel>().alpha = 0;
		}

		UIEventListener.Get(gameObject).onHover = onHover;

		if (InviteToDuelButton != null) {
			UIEventListener.Get(InviteToDuelButton.gameObject).onHover = onHover;
		}
		if (SendGiftButton != null) {
			UIEventListener.Get(SendGiftButton.gameObject).onHover = onHover;
		}
		if (ProfileButton != null) {
			UIEventListener.Get(ProfileButton.gameObject).onHover = onHover;
		}

		if (SendGiftButton != null) {
			// After the gift popup calls back, this entry requests its extra data again with true
			// instead of the false used by SetFriendInfo, and the owning list is refreshed if one
			// was given.
			UIEventListener.Get(SendGiftButton.gameObject).onClick = (a_buttonGo) => {
				GuiBase.SendGiftPopup(() => {
					friendInfo.GetAdditionalData(UpdateAdditionalData, true);
					if (friendList != null) {
						friendList.UpdateFriendList();
					}
				}, friendInfo);
			};
		}

		if (InviteToDuelButton != null) {
			UIEventListener.Get(InviteToDuelButton.gameObject).onClick = (a_buttonGo) => {
				GuiBase.CreateDuelPopup(friendInfo, null);
			};
		}

		if (ProfileButton != null) {
			UIEventListener.Get(ProfileButton.gameObject).onClick = (a_buttonGo) => {
				GuiBase.FriendProfilePopup(friendInfo, null);
			};
		}

		//если это кнопка в группе кнопок с группой кнопок, обработку клика делает группа кнопок
		if (gameObject.GetComponent<UIToggle>() == null && SendGiftButton != null) {
			//если это просто кнопка, отсылка подарка делается сразу
			UIEventListener.Get(gameObject).onClick = UIEventListener.Get(SendGiftButton.gameObject).onClick;
		}
	}

	/// <summary>
	/// Reads UIToggle.current, so it must run from a toggle change notification.
	/// </summary>
	public void OnCheck () {
        //проверка чекнулось или разчекнулось
        bool status = UIToggle.current.value;
		if (checkboxCallback != null) {
			checkboxCallback(friendInfo, status);
		} else {
			Debug.Log("Callback = null");
		}
	}

	/// <summary>
	/// Shows the full name as a tooltip only for entries that have none of the three name labels.
	/// Hiding, or having no friend, clears the tooltip.
	/// </summary>
	void OnTooltip(bool show) {
		if (FriendFullNameLabel == null && FriendNameLabel == null && FriendSurenameLabel == null) {
			if (show && friendInfo != null) {
				UITooltip.ShowText(friendInfo.GetFullName());
			} else {
				UITooltip.ShowText(null);
			}
		}
	}

    void onHover (GameObject go, bool state) {
    }

	/// <summary>
	/// newFriendInfo and Loading are used without checks, so both must be set. Rating and lives
	/// stay hidden until the extra-data callback shows them.
	/// </summary>
	internal void SetFriendInfo(FriendInfo newFriendInfo, MonsterKind fallbackFace = MonsterKind.None, int photoW = 100, int photoH = 100) {
        friendInfo = newFriendInfo;
        friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, fallbackFace, photoW, photoH);
		
		if (onlineObject != null) {
			NGUITools.SetActive(onlineObject, friendInfo.online);
		}
		if (FriendFullNameLabel != null) {
			// Trim removes the newline when one part is empty, so name "Ann" with an empty last
			// name gives "Ann".
			FriendFullNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
		} else {
			if (FriendNameLabel != null) {
				FriendNameLabel.text = friendInfo.name;
			}
			if (FriendSurenameLabel != null) {
				FriendSurenameLabel.text = friendInfo.lastName;
			}
		}
		if (RatingPanel != null) {
			NGUITools.SetActive(RatingPanel, false);
		}
		if (LivesLabel != null) {
			NGUITools.SetActive(LivesLabel.gameObject, false);
		}
		friendInfo.GetAdditionalData(UpdateAdditionalData, false);
	}

	/// <summary>
	/// Marks the toggle as checked when checkedFriends contains this entry's friend, using the
	/// list's equality for FriendInfo.
	/// </summary>
	internal void CheckboxCheck(List<FriendInfo> checkedFriends) {
		if (GetComponent<UIToggle>() != null) {
			GetComponent<UIToggle>().value = checkedFriends.Contains(friendInfo);
		}
	}

	/// <summary>
	/// A null response hides only the rating panel. The online marker and the gift state keep their
	/// previous values.
	/// </summary>
	void UpdateAdditionalData(FriendInfoResponse friendInfoResponse, FriendInfo thisFriendInfo) {
		if (friendInfoResponse != null) {
			if (onlineObject != null) {
				NGUITools.SetActive(onlineObject, friendInfoResponse.online);
			}
			SetRating(friendInfoResponse);
			SetLives(friendInfoResponse);
		} else {
			NGUITools.SetActive(RatingPanel, false);
		}
	}

	void SetLives(FriendInfoResponse friendInfoResponse) {
		if (LivesLabel != null) {
			// For example, with MaxLives 5 and gifts allowed now, a friend with 4 lives gets the
			// marker and one with 5 does not.
			if (friendInfoResponse.livesAmount < RubySetup.MaxLives
				&& Session.IntegrationService.LoginData.CanGiftsBeSentNow) {
				LivesLabel.text = "[gift]";
				NGUITools.SetActive(LivesLabel.gameObject, true);
			} else {
				// This only clears the text. The label stays active or inactive as SetFriendInfo
				// or an earlier call left it.
				LivesLabel.text = string.Empty;
			}
		}
		if (SendGiftButton != null) {
			if (friendInfoResponse.livesAmount < RubySetup.MaxLives
				&& Session.IntegrationService.LoginData.CanGiftsBeSentNow) {
				NGUITools.SetActive(SendGiftButton.gameObject, true);
			} else {
				NGUITools.SetActive(SendGiftButton.gameObject, false);
			}
		}
	}

	void SetRating(FriendInfoResponse friendInfoResponse) {
		if (RatingPanel != null) {
			NGUITools.SetActive(RatingPanel, true);
		}
		if (RatingLabel != null) {
			RatingLabel.text = friendInfoResponse.rating.ToString();
		}
	}

	/// <summary>
	/// Reapplies the cached response without making a new request.
	/// </summary>
	internal void Reset() {
		UpdateAdditionalData(friendInfo.friendInfoResponse, friendInfo);
	}

	void UpdateData() {
		if (friendInfo != null) {
			UpdateAdditionalData(friendInfo.friendInfoResponse, friendInfo);
		} else {
			UpdateAdditionalData(null, null);
		}
	}

	public void CheckboxCallback(Action<FriendInfo, bool> checkboxCallback)
	{
		this.checkboxCallback = checkboxCallback;
	}
}
