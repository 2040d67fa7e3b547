/*
 * Runs a chat input field: releasing Enter selects the field, and submitting strips NGUI symbols
 * and sends the text through Session.IntegrationService. Join starts a polling coroutine that
 * fetches messages once a second while this component is enabled. Replies from sending and from
 * polling both go through AddMessage, which drops any message whose id is not above the highest id
 * already shown. mIgnoreNextEnter links OnSubmit to Update, so the Enter release that submits an
 * empty line does not select the field again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class CustomChatInput : MonoBehaviour
{
    public ChatWindow chatWindow;
    public UITextList textList;
    public string roomName;
    UIInput mInput;
    bool mIgnoreNextEnter;
    /// <summary>
    /// Controls only whether a poll fetches. The coroutine runs on Session.IntegrationService, so
    /// it keeps ticking while this component is disabled and just skips the fetch.
    /// </summary>
    bool updateChat = true;
    void Start()
    {
        mInput = GetComponent<UIInput>();
        Utils.Localize(mInput.label, "PressEnterToStartTyping");
        // The room is keyed by the current localization language, and every SendChat passes it.
        roomName = Localization.language;
    }

    void OnDisable()
    {
        updateChat = false;
    }


    void OnEnable()
    {
        updateChat = true;
    }

    IEnumerator UpdateChatCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (updateChat)
            {
                Session.IntegrationService.GetChat((msgs) =>
                {
                    foreach (var m in msgs)
                        AddMessage(m);
                });
            }
        }
    }

    /// <summary>
    /// Reads unixDate as milliseconds since the Unix epoch in UTC, then converts it to local time.
    /// For example, 3600000 is 01:00:00 UTC before the zone shift.
    /// </summary>
    string LongToDate(long unixDate)
    {
        var theDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        theDate = theDate.AddMilliseconds(unixDate).ToLocalTime();
        return theDate.ToString("HH:mm:ss tt");
    }

    /// <summary>
    /// Starts at 0, so a message with id 0 or below is never shown.
    /// </summary>
    int lastShownId;

    void AddMessage(ChatMsg msg)
    {
        // A poll in flight while sending brings the same lines as the send's reply: each shows once.
        if (msg.id <= lastShownId) return;
        lastShownId = msg.id;
        // Other message types add no line but have already advanced lastShownId.
        switch (msg.type)
        {
            case MsgType.MGame:
            case MsgType.Msg:
                // NGUI colour markup shows the timestamp in grey, and [-] restores the previous
                // colour before the text.
                textList.Add("[666666][" + LongToDate(msg.time) + "][-] " + msg.text);
                break;
            case MsgType.Join:
                textList.Add(Utils.LocalizeFormat("PlayerJoined", msg.text));
                break;
        }
    }


	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Return))
        {
            // An empty submit sets mIgnoreNextEnter, so the same Enter release does not select the
            // field again.
            if (!mIgnoreNextEnter && !mInput.isSelected)
            {
                mInput.label.maxLineCount = 1;
                mInput.isSelected = true;

                FriendList instance = FriendList.GetInstance();
                if (instance != null)
                    instance.Maximize(false);
            }
            mIgnoreNextEnter = false;
        }
	}

	/// <summary>
	/// Notification sent when 'Submit' event is sent to the UIInput.
	/// </summary>

	public void OnSubmit ()
	{
		if (textList != null)
        {
			string text = NGUIText.StripSymbols(mInput.value);

			// Text made only of NGUI symbols strips to empty and counts as an empty submit.
			if (!string.IsNullOrEmpty(text))
			{
				SendChat(text, MsgType.Msg);
                mInput.value = string.Empty;
                mInput.isSelected = false;
                mIgnoreNextEnter = false;
            }
			else 
                mIgnoreNextEnter = true;
		}
	}

    void SendChat(string text, MsgType type)
    {
        chatWindow.PlaySound(ChatWindow.SoundType.Send);
        Session.IntegrationService.SendChat(text, type, (responses) =>
        {
            foreach (var m in responses)
                AddMessage(m);
        }, roomName
        );
    }

    public void Join()
    {
        Debug.Log("Chat join as:" + Session.IntegrationService.GetMyInfo().name);
        // The coroutine is hosted by the integration service, not by this object, so disabling
        // this component does not stop it.
        Session.IntegrationService.StartCoroutine(UpdateChatCoroutine());
        SendChat(Session.IntegrationService.GetMyInfo().name, MsgType.Join);
    }

    public void Focus()
    {
        if (mInput != null)
        {
            mInput.isSelected = true;                       
        }
    }
}
