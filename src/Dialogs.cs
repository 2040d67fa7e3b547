/*
 * Keeps a scene-wide singleton that tracks dialogs and builds simple ones. Show runs a coroutine
 * that sets the shared Showed flag, waits frame by frame until the dialog has a Result, then
 * closes it and clears the flag, and IsAny reports that flag. Showed is a single bool, so it
 * reflects the most recent show or close, not a count of open dialogs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Dialogs : MonoBehaviour
{
	public static Dialogs singleton { get; private set; }

	public SimpleDialog simpleDialog;
	public bool Showed;

	internal List<Dialog> dialogs = new List<Dialog>();
	internal HashSet<string> ClosedSessions = new HashSet<string>();

    private void Awake()
    {
        // The static singleton is only set once Awake has run, so MakeSimple, SkipCurrentSession
        // and the coroutine's flag writes need this component already in the scene.
        singleton = this;
    }


    protected IEnumerator ShowCoroutine(Dialog dialog)
    {
        singleton.Showed = true;
        // Polls once per frame with no timeout, so a dialog whose Result is never set keeps Showed
        // true indefinitely.
        while (!dialog.Result.HasValue)
        {
            yield return null;
        }
        dialog.Close();
        singleton.Showed = false;
    }


    public YieldInstruction Show(Dialog dialog)
    {
        return StartCoroutine(ShowCoroutine(dialog));
    }


    public bool IsAny()
    {
        return singleton.Showed;
    }

    public static SimpleDialog MakeSimple(DialogConfig config)
    {
        // In cinematic mode the dialog comes from the cinematic panel instead of a freshly
        // instantiated cloud prefab.
        if (!GameUIPanel.CinematicEnabled())
        {
            var newDialog = Instantiate(Resources.Load("DialogCloud/DialogCloud", typeof(Transform))) as Transform;
            var simple = newDialog.GetComponent<DialogCloud>();
            return simple.Configure(config);
        }
        else
            return GameUIPanel.GetCinematicDialogPanel(config);
    }

	/// <summary>
	/// Cancels every registered dialog, not only the one currently on screen. A copy is walked
	/// because Cancel closes the dialog, which takes it off the list.
	/// </summary>
	public static void SkipCurrentSession()
    {
		foreach (Dialog cancelDialog in new List<Dialog>(singleton.dialogs))
			cancelDialog.Cancel();
    }
}
