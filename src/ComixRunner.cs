/*
 * Shows a comic screen before a level and then moves on to the level. Start wires screen resizing
 * and builds the comic. The comic's completion and the skip button both lead to LoadNextLevel, and
 * the next button advances the comic. LoadNextLevel either activates a scene already loaded in the
 * background through Session or asks Session to load the current level.
 */
using System.Collections;
using UnityEngine;

public class ComixRunner : Script
{
    public Comix comixPrefab;
    public GameObject SkipButton;
    public GameObject NextButton;
    public GameObject LoadingIndicator;

    Comix comix;

    void Start()
    {
        ScreenManager screenManager = GetComponent<ScreenManager>();
        if (screenManager != null)
        {
            screenManager.onScreenSizeChanged = ResizeScreen;
            GuiBase.CheckOrAddUIRoot();
            screenManager.ResizeScreen();
        }
        ShowComix();
    }

    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        GuiBase.UpdateResizeKoef(false);
    }

    void ShowComix()
    {
        comix = NGUITools.AddChild(GuiBase.PanelCenter, comixPrefab.gameObject).GetComponent<Comix>();
        if (SkipButton != null)
        {
            UIEventListener.Get(SkipButton).onPress = (GameObject go, bool isPressed) =>
            {
                if (!isPressed)
                {
                    LoadNextLevel();
                }
            } ;
        }
        if(NextButton != null)
        {
            NGUITools.SetActive(NextButton.gameObject, true);
            UIEventListener.Get(NextButton).onPress = (GameObject go, bool isPressed) =>
            {
                if (!isPressed)
                {
                    comix.SkipComixStep();
                }
            };
        }

        // LoadNextLevel is the callback for when the comic finishes, the same target as the skip
        // button.
        comix.StartComix(LoadNextLevel);
        StartCoroutine(ShowSkipButtonCoroutine());
    }

    private void LoadNextLevel()
    {
        // A pending AsyncOperation here means the level scene was preloaded and only waits for
        // activation.
        if (Session.Level2LoadProgress != null)
        {
            StartCoroutine(ActivateLoadedScene());
        }
        else
        {
            Session.LoadCurrentGameLevel();
        } 
    }

    IEnumerator ActivateLoadedScene()
    {
        NGUITools.SetActive(LoadingIndicator, true);//show loading
        NGUITools.SetActive(comix.gameObject, false);
        NGUITools.SetActive(SkipButton, false);
        NGUITools.SetActive(NextButton, false);

        yield return null;
        AsyncOperation ao = Session.Level2LoadProgress;
        ao.allowSceneActivation = true;
        // Clearing the Session fields after taking the operation makes a later LoadNextLevel call
        // use the load path instead.
        Session.Level2LoadProgress = null;
        Session.SceneToLoad2 = null;
        yield return ao;
    }

    IEnumerator ShowSkipButtonCoroutine()
    {
        if (SkipButton != null)
        {
            NGUITools.SetActive(SkipButton.gameObject, true);
        }
        yield break;
    }

    void OnGUI()
    {
        GuiBase.SetGuiMatrix();
        Session.PrintErrors();
    }
}
