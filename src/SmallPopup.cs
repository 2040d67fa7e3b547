/*
 * Shows one reusable popup with a title, a header with an optional icon, a main text, up to three
 * side-by-side bullet labels and a row of buttons. CallSmallPopup loads the prefab into a static
 * instance on first use, then runs ManualStart and StartAnimation. ManualStart terminates the
 * previous buttons, lays out the header and labels, places the buttons and widens their
 * background. SetText fills the labels and ends with ResizePopup, which sizes the window from the
 * label heights.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmallPopup : IngamePopup {
  public List<SmallPopupButton> buttons;
  public UISprite descriptionBack;
  public UILabel dialogTitle;
  public UILabel header;
  public UISprite headerIcon;
  public GameObject headerIconFrame;
  public UISprite BorderBg;
  public UILabel description;
  public UILabel description1;
  public UILabel description2;
  public UILabel description3;
  public Transform buttonPanel;
  public Transform goldPanel;
  public Transform panelContents;
  public UISprite buttonPanelBack;

  /// <summary>
  /// Created on the first CallSmallPopup and reused by every later call.
  /// </summary>
  static private SmallPopup thePopup;

  internal int buttonSize = 202;
  private List<SmallPopupButton> smallPopupButtons = new List<SmallPopupButton>();

  internal static void CallSmallPopup(Transform speaker, string header, string headerIconName, string dialogTitle = "", string textDescription = "", string[] descriptions = null, List<SmallPopupButton> smallPopupButtons = null, bool blocker = false) {
    // A null button list becomes a transient centred message only when The.ui exists; otherwise it
    // falls through and gets a default Close button.
    if (smallPopupButtons == null && The.ui != null) {
      The.ui.messages.Add(textDescription, MessageKind.SubCentred, string.Empty, 5f, null);
      return;
    }
    // An empty dialog title falls back to the header text.
    if (dialogTitle == string.Empty) dialogTitle = header;
    if (smallPopupButtons == null) smallPopupButtons = new List<SmallPopupButton> { new SmallPopupButton("Close", SmallPopupButton.ButtonType.Green, null) };
    if (thePopup == null) {
      Transform smallPopupObj = Resources.Load("ui/Popup/SmallPopup", typeof(Transform)) as Transform;
      Transform popupPanel = NGUITools.AddChild(GuiBase.PopupPanelNoResize, smallPopupObj.gameObject).transform;
      thePopup = popupPanel.GetComponent<SmallPopup>();
    }
    thePopup.ManualStart(dialogTitle, header, headerIconName, textDescription, descriptions, smallPopupButtons, blocker);
    thePopup.StartAnimation();
  }

  private void ClearPrevPopup() {
    // Buttons from the previous showing are terminated before ManualStart replaces the list with
    // the new one.
    foreach (SmallPopupButton aButton in smallPopupButtons) {
      aButton.Terminate();
    }
    smallPopupButtons.Clear();
  }

  public void ManualStart(string titleText, string headerText, string headerIconName, string testDescription, string[] descriptions, List<SmallPopupButton> smallPopupButtonsList, bool blocker) {
    ClearPrevPopup();
    // A blocker popup hides the close cross.
    NGUITools.SetActive(CloseCross.gameObject, !blocker);
    SetTitle(titleText);
    smallPopupButtons = smallPopupButtonsList;
    header.text = headerText;
    // These y positions only last when there are no bullets, because SetText repositions the
    // bullet labels whenever it has at least one.
    if (headerIconName != string.Empty) {
      headerIcon.spriteName = headerIconName;
      NGUITools.SetActive(headerIconFrame, true);
      NGUITools.SetActive(BorderBg.transform.parent.gameObject, true);
      NGUITools.SetActive(BorderBg.gameObject, true);
      description1.transform.localPosition = new Vector2(description1.transform.localPosition.x, 47);
      description2.transform.localPosition = new Vector2(description2.transform.localPosition.x, 47);
      description3.transform.localPosition = new Vector2(description3.transform.localPosition.x, 47);
    }
    else {
      NGUITools.SetActive(headerIconFrame, false);
      NGUITools.SetActive(BorderBg.transform.parent.gameObject, false);
      NGUITools.SetActive(BorderBg.gameObject, false);
      description1.transform.localPosition = new Vector2(description1.transform.localPosition.x, 109);
      description2.transform.localPosition = new Vector2(description2.transform.localPosition.x, 109);
      description3.transform.localPosition = new Vector2(description3.transform.localPosition.x, 109);
    }
    SetText(testDescription, descriptions);
    int index = 0;
    // Removed buttons take no index slot, so visible buttons pack with no gaps.
    foreach (SmallPopupButton sbutton in smallPopupButtons) {
      if (sbutton.buttonType != SmallPopupButton.ButtonType.Removed) {
        sbutton.SetParent(buttonPanel, index, this);
        index++;
      }
    }
    // For example, two visible buttons give (202 + 6) * 2 + 6 + 23 = 445.
    buttonPanelBack.width = (buttonSize + 6) * index + 6 + 23;
  }

  private void SetTitle(string newTitle) {
    dialogTitle.text = newTitle;
    dialogTitle.GetComponent<LabelSizeListener>().SetSize();
  }

  /// <summary>
  /// Empty entries are dropped before counting. Bullets split 630 units of width evenly, but only
  /// the first three are shown.
  /// </summary>
  private void SetText(string newText, string[] descriptions) {
    List<string> newDescriptions = new List<string>();
    if (descriptions != null) {
      foreach (string description in descriptions) {
        if (description != string.Empty) newDescriptions.Add(description);
      }
    }

    description.text = newText;
    description.width = 630;
    description.transform.localPosition = new Vector2(-315, 47);
    description1.text = string.Empty;
    description2.text = string.Empty;
    description3.text = string.Empty;
    if (newDescriptions.Count > 0) {
      // With two bullets, each label is 315 wide and they sit at x -315 and 0. The third label
      // sits at 315 but stays empty. With four bullets the width is 157 and the fourth is never
      // shown.
      description1.width = 630 / newDescriptions.Count;
      description2.width = 630 / newDescriptions.Count;
      description3.width = 630 / newDescriptions.Count;

      float localY = description.transform.localPosition.y;
      // Bullets drop below a non-empty main text by its height plus a 10-unit gap.
      if (newText != string.Empty)
        localY -= description.height + 10;

      description1.transform.localPosition = new Vector2(-315 + description1.width * 0, localY);
      description2.transform.localPosition = new Vector2(-315 + description1.width * 1, localY);
      description3.transform.localPosition = new Vector2(-315 + description1.width * 2, localY);

      // Labels beyond the bullet count stay empty.
      if (newDescriptions.Count >= 1) description1.text = newDescriptions[0].Trim();
      if (newDescriptions.Count >= 2) description2.text = newDescriptions[1].Trim();
      if (newDescriptions.Count >= 3) description3.text = newDescriptions[2].Trim();
    }
    ResizePopup();
  }

  /// <summary>
  /// Worked example: main text height 40 and tallest bullet 30 give 110 + 50 + 40 + 30 = 230 within
  /// the limits. The offset is then 135 - 85 = 50, so the clip region is 170 high centred at y 50
  /// and the contents move to y -50.
  /// </summary>
  private void ResizePopup() {
    // Resize Vertically
    float textTotalHeight = 0;
    if (description.text != string.Empty)
      textTotalHeight = description.height + 10;
    float bullTotalHeight = 0;
    // Empty bullet labels still count their own height plus 10.
    bullTotalHeight = Mathf.Max(bullTotalHeight, description1.height + 10);
    bullTotalHeight = Mathf.Max(bullTotalHeight, description2.height + 10);
    bullTotalHeight = Mathf.Max(bullTotalHeight, description3.height + 10);

    float contentHeight = 110 + textTotalHeight + bullTotalHeight + 30;
    contentHeight = Mathf.Min(Mathf.Min(GuiBase.screenHeight - 120, 580), contentHeight);
    // The 220 floor is applied after the screen-based ceiling, so it wins on very short screens.
    contentHeight = Mathf.Max(220, contentHeight);
    float contentOffset = 135 - (contentHeight - 60) / 2;
    descriptionBack.width = 729;
    descriptionBack.height = (int)contentHeight;
    panelContents.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, contentOffset, 630, contentHeight - 60);
    panelContents.localPosition = new Vector2(-10, -contentOffset);
  }
}
