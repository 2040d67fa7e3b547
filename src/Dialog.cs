using UnityEngine;

/// <summary>
/// Base of a dialog on screen. It is listed in Dialogs while open, gets its Result when answered,
/// and on Close leaves the list and is destroyed (destroy set) or hidden.
/// </summary>
public class Dialog : MonoBehaviour
{
    public DialogConfig config;
    public DialogButton? Result;
    public bool destroy;

    private bool closed;

    public void OnCreate() {
        closed = false;
        if (Dialogs.singleton != null && !Dialogs.singleton.dialogs.Contains(this)) {
            Dialogs.singleton.dialogs.Add(this);
        }
    }

    /// <summary>
    /// A dialog whose speaker is gone is cancelled.
    /// </summary>
    protected void Update() {
        if (!closed && config != null && !ReferenceEquals(config.Speaker, null) && config.Speaker == null) {
            Cancel();
        }
    }

    /// <summary>
    /// Skipped by the player: its whole session is closed, so the session's later lines don't show.
    /// </summary>
    public void Cancel() {
        if (config != null) {
            config.WasSkipped = true;
            if (config.Session != null && Dialogs.singleton != null) {
                Dialogs.singleton.ClosedSessions.Add(config.Session);
            }
        }
        if (!Result.HasValue) {
            Result = DialogButton.Close;
        }
        Close();
    }

    public void Close() {
        if (closed) {
            return;
        }
        closed = true;
        if (!Result.HasValue) {
            Result = DialogButton.Close;
        }
        if (Dialogs.singleton != null) {
            Dialogs.singleton.dialogs.Remove(this);
        }
        OnClose();
        if (destroy) {
            Destroy(gameObject);
        } else {
            gameObject.SetActive(false);
        }
    }

    protected virtual void OnClose() {
    }
}
