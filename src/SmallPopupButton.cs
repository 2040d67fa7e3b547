/*
 * Wraps one popup button: the constructor loads a prefab from Resources, instantiates it under the
 * popup panel, and sets its label, colour state and click handler. A click closes the owning
 * SmallPopup and then runs the optional action, so SetParent must attach the popup before any
 * click. SetParent also lays buttons out right to left by index.
 */
using System;
using UnityEngine;

public class SmallPopupButton
{
   internal Transform smallPopupButton;
   internal SmallPopup smallPopup;
   internal ButtonType buttonType;
   private int index;
   private UILabel label;
   private UISprite back;

   public enum ButtonType
   {
      Green,
      Red,
      Disabled,
      Removed,
   }


   /// <summary>
   /// The first assignment holds the loaded prefab, which is immediately replaced by the spawned
   /// instance.
   /// </summary>
   public SmallPopupButton(string text = "Close", ButtonType buttonType = ButtonType.Green, Action action = null)
   {
      smallPopupButton = Resources.Load("ui/Popup/SmallPopupButton", typeof (Transform)) as Transform;
      smallPopupButton = NGUITools.AddChild(GuiBase.PopupPanelNoResize, smallPopupButton.gameObject).transform;
      this.buttonType = buttonType;
      SetAction(action);

      label = smallPopupButton.FindChild("ButtonLabel").GetComponent<UILabel>();
      back = smallPopupButton.FindChild("ButtonBg").GetComponent<UISprite>();
      label.text = text;
      SetButtonColor(buttonType, label, back, smallPopupButton);
   }

   /// <summary>
   /// The button is reactivated and its collider re-enabled first, so the Removed case is the only
   /// one that deactivates it. Green leaves the UIButton enabled, while Red and Disabled turn it
   /// off.
   /// </summary>
   internal static void SetButtonColor(ButtonType currentButtonType, UILabel uiLabel, UISprite uiBackground, Transform buttonTransform)
   {
      NGUITools.SetActive(buttonTransform.gameObject, true);
      buttonTransform.GetComponent<Collider>().enabled = true;

      switch (currentButtonType)
      {
         case ButtonType.Green:
            uiLabel.color = Color.white;
            buttonTransform.GetComponent<UIButton>().isEnabled = true;
            break;
         case ButtonType.Red:
            uiLabel.color = new Color(255f, 0f, 0f);
            buttonTransform.GetComponent<UIButton>().isEnabled = false;
            break;
         case ButtonType.Disabled:
            uiLabel.color = new Color(128f / 255f, 128f / 255f, 128f / 255f);
            buttonTransform.GetComponent<UIButton>().isEnabled = false;
            break;
         case ButtonType.Removed:
            NGUITools.SetActive(buttonTransform.gameObject, false);
            break;
         default:
            throw new ArgumentOutOfRangeException("currentButtonType");
      }
   }

   /// <summary>
   /// Assigns rather than adds the handler, so a later call replaces the previous action.
   /// </summary>
   internal void SetAction(Action action)
   {      
      UIEventListener.Get(smallPopupButton.gameObject).onClick = delegate(GameObject go) { ClosePopup(); if (action != null) { action(); } };
   }

   private void ClosePopup()
   {
      smallPopup.Close();
   }

   internal void SetParent(Transform parent, int i, SmallPopup smallPopupParent)
   {
      index = i;
      smallPopup = smallPopupParent;
      smallPopupButton.parent = parent;
      // x = -(buttonSize + 6) × index - 107, for example buttonSize 100 at index 1 gives -213.
      smallPopupButton.localPosition = new Vector2(-(smallPopupParent.buttonSize + 6 ) *index -107, -52);
   }

   public void Terminate()
   {
      NGUITools.DestroyImmediate(smallPopupButton.gameObject);
   }
}
