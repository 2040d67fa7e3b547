/*
 * Same cinematic bar and skip flow as Cinematic, built on Unity UI images. The bottom bar's full
 * height is read from its RectTransform, and its slide-in is a TweenFunction that feeds SetHeight
 * a factor from 0 to 1. SetHeight moves the bar, stores how much of it is on screen in a static
 * field that GetHeight exposes, and calls GameUIPanel.ResizeScreen so layout follows each step.
 * Skipping, fast-forward and the dialog cloud work as in Cinematic.
 */
using UnityEngine;

public class CinematicUnity : MonoBehaviour
{
    private DialogCloudCinematicUnity dialogPanel;

    public UnityEngine.UI.Image cinematicLineUpSprite;
    public UnityEngine.UI.Image cinematicLineDownSprite;
    public UnityEngine.UI.Button cinematicSkipButton;
    public GameObject dialogCloudPanel;
    public DialogCloudCinematicUnity dialogCloudCinematicPrefab;
    internal bool cinematicEnabled = false;

    private float cameraH;

    private bool fadeStarted = false;
    private bool fastForward = false;

    private TweenFunction heightTween;

    /// <summary>
    /// Static so GetHeight needs no instance; Awake resets it to 0 so a new scene starts with no
    /// bar height.
    /// </summary>
    private static float currentCinematicHeight = 0;

    void Awake()
    {
        currentCinematicHeight = 0;
    }

    void Start()
    {
        cinematicSkipButton.onClick.AddListener(SkipCinematics);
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
        // Stopping the height tween first keeps it from calling SetHeight again after the bar is
        // reset to zero height.
        ResetTweens();
        SetHeight(0);
        NGUITools.SetActive(gameObject, false);
    }

    internal void ResizeLines()
    {
        // cameraH is read once here, so a later size change of the bar needs another ResizeLines
        // call.
        cameraH = cinematicLineDownSprite.rectTransform.sizeDelta.y;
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
        // The skip button slides from (64, 64) to its zero position over slideTime.
        TweenPosition.Begin(cinematicSkipButton.gameObject, slideTime, Vector2.zero).from = new Vector2(64, 64);
        NGUITools.SetActive(cinematicSkipButton.gameObject, true);

        NGUITools.SetActive(gameObject, true);
        NGUITools.SetActive(cinematicLineDownSprite.gameObject, true);
        // The bar is put fully below and a height of 0 reported before the tween starts, so the
        // first frame shows no bar.
        SetHeight(0);
        heightTween = TweenFunction.Begin(cinematicLineDownSprite.gameObject, slideTime, SetHeight);
        heightTween.method = UITweener.Method.EaseOut;
    }

    private void ResetTweens()
    {
        // Unity object truth test: false when the tween was never created or has been destroyed.
        if (heightTween)
        {
            heightTween.enabled = false;
        }
    }

    private void SetHeight(float factor)
    {
        // Factor 0 puts the bar cameraH below rest and factor 1 at rest; with cameraH 150 and
        // factor 0.4, newY is -90 and 60 units of bar are visible.
        float newY = Mathf.Lerp(-cameraH, 0, factor);
        cinematicLineDownSprite.rectTransform.anchoredPosition = new Vector3(0, newY);
        currentCinematicHeight = newY + cameraH;
        // Called on every tween step so screen layout follows the bar as it grows.
        GameUIPanel.ResizeScreen();
    }

    public static float GetHeight()
    {
        return currentCinematicHeight;
    }

    public void SkipCinematics()
    {
        SkipCinematics(null);
    }

    public void SkipCinematics(GameObject go)
    {
        // Set before branching so a later CancelFastForward fades back in even after the win
        // branch, which starts no fade.
        fadeStarted = true;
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
            // A level past its pre-win point is finished as a win at once while time runs at ten
            // times speed.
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
        The.ui.CustomSkipCinematic = null;
        if (fastForward)
        {
            SdUtils.SetTimeScale(1, true);
            fastForward = false;
        }
        // Only a skip sets fadeStarted, so a plain removal does not fade; instant makes the
        // fade-in take zero seconds.
        if (fadeStarted)
        {
            if (instant)
            {
                CameraFade.StartAlphaFade(Color.black, true, 0, 0, Dialogs.SkipCurrentSession);
            }
            else
            {
                CameraFade.StartAlphaFade(Color.black, true, 2, 0, Dialogs.SkipCurrentSession);
            }
            fadeStarted = false;
        }
    }

    public DialogCloudCinematicUnity GetDialogPanel()
    {
        // Missing bars are added through GameUIPanel before the cloud is made; the previous cloud
        // is then closed so only one stays open.
        if (!cinematicEnabled)
        {
            Debug.LogError("Getting GetDialogPanel, while no cinematics enabled!");
            GameUIPanel.AddCinematicCinematicLines(false);
        }
        RemoveDialogPanel();
        dialogPanel = NGUITools.AddChild(dialogCloudPanel, dialogCloudCinematicPrefab.gameObject).GetComponent<DialogCloudCinematicUnity>();
        dialogPanel.SetAlpha(0);
        return dialogPanel;
    }
}
