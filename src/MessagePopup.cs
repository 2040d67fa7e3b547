/*
 * Displays the text passed to Init in its message label.
 */
using UnityEngine;

public class MessagePopup : IngamePopup
{
    public UILabel Message;

    internal void Init(string headerText)
    {
        Message.text = headerText;
    }
}
