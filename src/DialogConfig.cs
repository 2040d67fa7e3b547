using UnityEngine;

/// <summary>
/// One line a unit says in a dialog cloud: the speaker, the text key, how long it stays (its
/// duration plus the pause after it; 0: until answered), an optional face, and the session (group
/// of lines) it belongs to. Callers name the session "category" or "audio" as well; all three mean
/// the same.
/// </summary>
public class DialogConfig
{
    public Monster Speaker;
    public string Text;
    public float Timeout;
    public Texture2D Icon;
    public string Session;
    public bool Pause;
    public DialogButton DefaultAccept = DialogButton.Next;
    public bool WasSkipped;

    public DialogConfig(Monster speaker, string text, float duration = 0, Texture2D icon = null, string session = null,
        bool pause = false, float pauseAfter = 0, string category = null, string audio = null) {
        Speaker = speaker;
        Text = text;
        Timeout = duration + pauseAfter;
        Icon = icon;
        Session = session ?? category ?? audio;
        Pause = pause;
    }
}
