/*
 * Fills a small friend button with a photo, online marker and name, then later shows a rating and
 * a lives or gift marker. SetFriendInfo draws what is known at once, hides the rating panel and
 * lives label, and requests more data. The UpdateAdditionalData callback then shows those parts
 * again. A null friend is swapped for a placeholder named after the fallback monster kind.
 */
using UnityEngine;

public class FriendSmallButton : MonoBehaviour {
  FriendInfo friendInfo;
  public UILabel RatingLabel;
  public UILabel LivesLabel;
  public GameObject RatingPanel;
  public GameObject onlineObject;
  public UILabel FriendFullNameLabel;
  public UISprite Loading;
  public UITexture PhotoTexture;

  internal void SetFriendInfo(FriendInfo newFriendInfo, MonsterKind fallBackFace = MonsterKind.None) {
    if (newFriendInfo != null) {
      friendInfo = newFriendInfo;
      friendInfo.GetPhoto(Loading.gameObject, PhotoTexture, fallBackFace, 100, 100);
      if (onlineObject != null) {
        NGUITools.SetActive(onlineObject, newFriendInfo.online);
      }
      // Trim drops the trailing newline when lastName is empty, so "Bob" plus "" shows as "Bob".
      FriendFullNameLabel.text = (friendInfo.name + "\n" + friendInfo.lastName).Trim();
      // Both stay hidden until the callback decides what to show.
      NGUITools.SetActive(RatingPanel, false);
      NGUITools.SetActive(LivesLabel.gameObject, false);
      friendInfo.GetAdditionalData(UpdateAdditionalData, false);
    }
    else {
      SetFriendInfo(fallBackFace);
    }
  }

  internal void SetFriendInfo(MonsterKind fallBackFace = MonsterKind.None) {
    // The placeholder is non-null, so the call below ends in the first overload's non-null branch
    // and does not recurse again.
    FriendInfo friendInfo = new FriendInfo() {name = Localization.Get(fallBackFace.ToString()), lastName = string.Empty, photo = string.Empty, uid = string.Empty};
    SetFriendInfo(friendInfo, fallBackFace);
  }
  void UpdateAdditionalData(FriendInfoResponse friendInfoResponse, FriendInfo thisFriendInfo) {
    if (friendInfoResponse != null) {
      // A rating of zero or less hides the panel.
      if (friendInfoResponse.rating > 0) {
        NGUITools.SetActive(RatingPanel, true);
        RatingLabel.text = friendInfoResponse.rating.ToString();
        RatingLabel.GetComponent<LabelSizeListener>().SetSize();
      }
      else {
        NGUITools.SetActive(RatingPanel, false);
      }
      if (onlineObject != null) {
        NGUITools.SetActive(onlineObject, friendInfoResponse.online);
      }
      // For another player, the gift marker shows only below RubySetup.MaxLives while gifts can be
      // sent. Otherwise the text is cleared and the label stays hidden from SetFriendInfo.
      if (Session.IntegrationService.GetMyInfo() != friendInfo) {
        if ((friendInfoResponse.livesAmount < RubySetup.MaxLives && Session.IntegrationService.LoginData.CanGiftsBeSentNow)) {
          LivesLabel.text = "[gift]";
          NGUITools.SetActive(LivesLabel.gameObject, true);
        }
        else {
          LivesLabel.text = string.Empty;
        }
      }
      else {
        // For the player's own entry, show a VIP marker or the current lives count.
        if (Session.IntegrationService.IsPremiumAccount()) {
          LivesLabel.text = "[vip]";
        }
        else {
          LivesLabel.text = "[life] " + Session.IntegrationService.Get(WealthType.LIVES);
        }
        NGUITools.SetActive(LivesLabel.gameObject, true);
      }
    }
    else {
      // A null response hides only the rating, and the lives label keeps its earlier state.
      NGUITools.SetActive(RatingPanel, false);
    }
  }
}
