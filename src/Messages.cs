using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Timed text messages of the battle screen: centred notes and the tool console. A message added
/// on a channel replaces the one before on that channel. A message stays until its time is over
/// and it has been shown once.
/// </summary>
public class Messages {
    class Message {
        public string text;
        public MessageKind kind;
        public string channel;
        public float expires;
        public Texture icon;
        public bool shown;
    }

    readonly Style style;
    readonly List<Message> messages = new List<Message>();

    public Messages(Style style) {
        this.style = style;
    }

    public void Add(string text, MessageKind kind = MessageKind.SubCentred, string channel = "", float duration = 2f, Texture icon = null) {
        if (!string.IsNullOrEmpty(channel)) {
            messages.RemoveAll(m => m.channel == channel);
        }
        messages.Add(new Message {
            text = text,
            kind = kind,
            channel = channel,
            expires = Time.realtimeSinceStartup + duration,
            icon = icon,
        });
    }

    /// <summary>
    /// Drops the messages whose time is over and that were shown.
    /// </summary>
    public void Clear() {
        float now = Time.realtimeSinceStartup;
        messages.RemoveAll(m => m.shown && m.expires <= now);
    }

    /// <summary>
    /// Counts every message as shown without drawing it (a popup covers the screen).
    /// </summary>
    public void SetShowed() {
        foreach (Message m in messages) m.shown = true;
    }

    /// <summary>
    /// Draws the centred messages, each in the style of its kind.
    /// </summary>
    public void Draw() {
        foreach (Message m in messages) {
            if (m.kind == MessageKind.Tool) continue;
            m.shown = true;
            CustomStyle custom = StyleOf(m.kind);
            if (m.icon != null) GUILayout.Label(m.icon);
            if (custom != null && custom.Style != null) {
                custom.Style.fontSize = custom.FontSize;
                GUILayout.Label(m.text, custom.Style);
            } else {
                GUILayout.Label(m.text);
            }
        }
    }

    /// <summary>
    /// Appends the tool messages to the console text, one a line.
    /// </summary>
    public void DrawCosole(StringBuilder console) {
        foreach (Message m in messages) {
            if (m.kind != MessageKind.Tool) continue;
            m.shown = true;
            console.AppendLine(m.text);
        }
    }

    CustomStyle StyleOf(MessageKind kind) {
        if (style == null) return null;
        switch (kind) {
            case MessageKind.Centred:
                return style.MesssageCentredStyle;
            case MessageKind.SubCentred:
                return style.MesssageSubCentredStyle;
            default:
                return style.MesssageToolStyle;
        }
    }
}
