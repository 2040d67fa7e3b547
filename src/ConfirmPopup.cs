/*
 * Generic confirm dialog: Init sets the header, the button text and the action. Without button
 * text or an action, the confirm button is hidden and the close button is centred horizontally.
 */
using UnityEngine;

public class ConfirmPopup : IngamePopup
{
    public UILabel Header;
    public UIButton ConfirmButton;
    public UILabel ConfirmLabel;

    internal System.Action onConfirm;

    internal void Init(string headerText, string buttonText, System.Action confirmAction)
    {
        Header.text = headerText;
        ConfirmLabel.text = buttonText;
        onConfirm = confirmAction;
        if (string.IsNullOrEmpty(buttonText) || confirmAction == null)
        {
            NGUITools.SetActive(ConfirmButton.gameObject, false);
            CloseButton.transform.localPosition = new Vector2(0f, CloseButton.transform.localPosition.y);
        }
    }

    protected override void ManualStart()
    {
        UIEventListener.Get(this.ConfirmButton.gameObject).onClick = delegate (GameObject a)
        {
            // Closes first, then runs the action; the null check covers an Init given no action.
            this.Close();
            if (onConfirm != null)
            {
                onConfirm();
            }
        };
    }
}
