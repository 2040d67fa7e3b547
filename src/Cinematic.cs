/*
 * Drives the cinematic bars and skip flow for the NGUI interface. AddCinematicLines tweens the
 * skip button in and slides the bottom bar up from cameraH below its rest spot, while
 * RemoveCinematicLines cancels any speed-up and hides the whole object. A skip fades to black,
 * then runs a registered custom skip action, or finishes a level past its pre-win point as a win,
 * or sets time to ten times speed and skips the current dialog session. The fadeStarted and
 * fastForward flags let CancelFastForward undo what a skip set up.
 */
using UnityEngine;

public class Cinematic : MonoBehaviour
{

	public GameObject cinematicLineUpPanel;
	public GameObject cinematicLineDownPanel;
    private DialogCloudCinematic dialogPanel;

    public UISprite cinematicLineUpSprite;
	public UISprite cinematicLineDownSprite;
	public UIButton cinematicSkipButton;
	public GameObject dialogCloudPanel;
	public DialogCloudCinematic dialogCloudCinematicPrefab;
	/// <summary>
	/// True between AddCinematicLines and RemoveCinematicLines, OnDisable or OnDestroy;
	/// GetDialogPanel turns the bars on when it is false.
	/// </summary>
	internal bool cinematicEnabled = false;

	/// <summary>
	/// Bottom bar height in screen pixels; 150 until ResizeLines reads the bottom panel height from
	/// GameUIPanel.
	/// </summary>
	private float cameraH = 150;

	private bool fadeStarted = false;
	private bool fastForward = false;

	void Start()
	{
        UIEventListener.Get(cinematicSkipButton.gameObject).onClick = SkipCinematics;
        RemoveDialogPanel();
		ResizeLines();
	}

	void OnDestroy()
	{
		cinematicEnabled = false;
	}

	void OnDisable()
	{
		cinematicEnabled = false;
	}

	public void RemoveCinematicLines()
	{
		CancelFastForward();
		cinematicEnabled = false;
		NGUITools.SetActive(gameObject, false);
	}

	internal void ResizeLines()
	{
		if (The.gameLogic != null)
		{
			cameraH = GameUIPanel.GetBottomPanelHeight();
		}
		else
		{
			cameraH = 150;
		}

		// Screen pixels are divided by resizeKoef to get UI units, plus a small margin; a 1920
		// wide screen, resizeKoef 2 and cameraH 150 give a 964 by 77 bar.
		cinematicLineDownSprite.width = (int)(GuiBase.screenWidth / GuiBase.resizeKoef + 4);
		cinematicLineDownSprite.height = (int)(cameraH / GuiBase.resizeKoef + 2);
	}

    private void RemoveDialogPanel()
    {
        if (dialogPanel != null)
        {
            dialogPanel.GetComponent<SimpleDialog>().Close();
        }
    }

	public void AddCinematicLines(bool instant, float slideTime)
	{
		Debug.Log("Cinematic: Adding cinematic lines");
		RemoveDialogPanel();
		cinematicEnabled = true;
        // The skip button slides in over slideTime from 62 units right of and above its resting
        // spot near the screen corner.
        TweenPosition.Begin(cinematicSkipButton.gameObject, slideTime, new Vector2(GuiBase.ScreenWidthDiv2 / GuiBase.resizeKoef + 2, GuiBase.ScreenHeightDiv2 / GuiBase.resizeKoef + 2)).from = new Vector2(GuiBase.ScreenWidthDiv2 / GuiBase.resizeKoef + 64, GuiBase.ScreenHeightDiv2 / GuiBase.resizeKoef + 64);
		NGUITools.SetActive(cinematicSkipButton.gameObject, true);

		// Placing the bar cameraH below rest before the tween to zero makes it slide up into view.
		cinematicLineDownSprite.transform.localPosition = new Vector3(0, -cameraH);
		NGUITools.SetActive(gameObject, true);
		NGUITools.SetActive(cinematicLineDownPanel, true);
		TweenPosition.Begin(cinematicLineDownSprite.gameObject, slideTime, new Vector3(0, 0, 0)).method = UITweener.Method.EaseOut;
		cinematicLineDownSprite.MarkAsChanged();
		// Each call grows the width by one unit on top of what ResizeLines set.
		cinematicLineDownSprite.width++;
	}

    public void SkipCinematics()
    {
        SkipCinematics(null);
    }

	public void SkipCinematics(GameObject go)
	{
        fadeStarted = true;
        // Set before branching so a later CancelFastForward fades back in, even after the win
        // branch, which starts no fade itself.
        if (The.ui.CustomSkipCinematic != null)
        {
            CameraFade.StartAlphaFade(Color.black, false, 2, 0, () =>
            {
                The.ui.CustomSkipCinematic.Invoke();
                The.ui.CustomSkipCinematic = null;
                Dialogs.SkipCurrentSession();
                CancelFastForward();
            });
        }
        else if (The.gameLogic.PreWinCalled && !The.gameLogic.GameEnded)
        {
            // A level past its pre-win point is finished as a win at once, with no fade, while
            // time runs fast.
            FastForward();
            Session.FinishLevel(FinishState.Win, false);
        }
        else
        {
            CameraFade.StartAlphaFade(Color.black, false, 2, 0, () =>
            {
                FastForward();
                Dialogs.SkipCurrentSession();
            });
        }
	}

    public void SkipCinematicsWithTimeout(int unskipAfter, float delay = 0)
    {
        fadeStarted = true;
        CameraFade.StartAlphaFade(Color.black, false, 2, delay, () =>
        {
            FastForward();
            Utils.SetTimeout(() => CancelFastForward(), unskipAfter);
        });
    }

    private void FastForward()
    {
        fastForward = true;
        SdUtils.SetTimeScale(10, true);
    }

	internal void CancelFastForward(bool instant = false)
	{
        // The custom skip action is cleared on every call, even when nothing was sped up.
        The.ui.CustomSkipCinematic = null;
		if (fastForward)
		{
			SdUtils.SetTimeScale(1, true);
			fastForward = false;
		}
		// Only a skip sets fadeStarted, so plain removals do not fade; instant fades in with zero
		// duration.
		if (fadeStarted) {
			if (instant) {
				CameraFade.StartAlphaFade (Color.black, true, 0, 0, Dialogs.SkipCurrentSession);
			} else {
				CameraFade.StartAlphaFade (Color.black, true, 2, 0, Dialogs.SkipCurrentSession);
			}
			fadeStarted = false;
		}
	}

    public DialogCloudCinematic GetDialogPanel()
    {
        if (!cinematicEnabled)
        {
            Debug.LogError("Getting GetDialogPanel, while no cinematics enabled!");
            GameUIPanel.AddCinematicCinematicLines(false);
        }
        // Only one dialog cloud is kept: the previous one is closed before a new, fully
        // transparent child is added under dialogCloudPanel.
        RemoveDialogPanel();
        dialogPanel = NGUITools.AddChild(dialogCloudPanel, dialogCloudCinematicPrefab.gameObject).GetComponent<DialogCloudCinematic>();
        dialogPanel.GetComponent<UIPanel>().alpha = 0;
        return dialogPanel;
    }
}
