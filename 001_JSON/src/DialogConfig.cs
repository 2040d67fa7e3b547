using UnityEngine;

/// <summary>
/// One line a unit says in a dialog cloud: the speaker, the text key, how long it stays (0: until
/// answered), an optional face, and the session (group of lines) it belongs to. Callers name the
/// session "category" or "audio" as well; all three mean the same.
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

    public DialogConfig(Monster speaker, string text, float timeout = 0, Texture2D icon = null, string session = null,
        bool pause = true, string category = null, string audio = null) {
        Speaker = speaker;
        Text = text;
        Timeout = timeout;
        Icon = icon;
        Session = session ?? category ?? audio;
        Pause = pause;
    }
}
