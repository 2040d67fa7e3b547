/*
 * Runs the startup loader scene. It registers the project config, collects the scenes that must be
 * available, then either plays an intro comic with skip controls or starts loading at once.
 * Loading first runs WaitForLevel, which polls download progress every frame until all listed
 * scenes report ready. LoadSceneWithProgress then loads MainMenu asynchronously and drives the
 * progress bar. StartLoading hides both skip buttons, shows the loading widget and finishes any
 * running comic before the menu load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoaderUI : LoadingCommon
{
    private void Awake()
    {
    }

    private void Start()
    {
        GlobalSetup.SetProjectConfig(this.ProjectConfig);
        // The wait list holds every instant scene from BuildSetup plus MainMenu and Loading.
        foreach (KeyValuePair<string, string> keyValuePair in BuildSetup.InstantScenes)
        {
            this.startScenes.Add(keyValuePair.Key);
        }
        this.startScenes.Add("MainMenu");
        this.startScenes.Add("Loading");
        base.LoadingCommonManualStart();
        StatisticCollector.GameStart();
        // The comic or menu load starts only in the two loader scenes; in any other scene Start
        // just syncs the full-screen state.
        if (Application.loadedLevelName == "Loader" || Application.loadedLevelName == "LoaderNoComix")
        {
            // Without a comic prefab there is nothing to skip, so loading starts immediately.
            if (this.comixPrefab != null)
            {
                this.ShowComix();
                base.StartCoroutine(this.ShowSkipButtonCoroutine());
            }
            else
            {
                NGUITools.SetActive(this.Loading.gameObject, true);
                base.StartCoroutine(this.LoadMainMenu());
            }
        }
        this.SyncFullScreen();
    }

    private IEnumerator ShowSkipButtonCoroutine()
    {
        NGUITools.SetActive(this.SkipButton.gameObject, true);
        yield break;
    }

    private IEnumerator LoadMainMenu()
    {
        Debug.Log("LoadMainMenu");
        this.StartLoading();
        // The menu is loaded only after every start scene reports as downloaded.
        yield return base.StartCoroutine(this.WaitForLevel(this.startScenes));
        while (!Application.CanStreamedLevelBeLoaded("MainMenu"))
        {
            yield break;
        }
        yield return base.StartCoroutine(this.LoadSceneWithProgress("MainMenu"));
    }

    private void StartLoading()
    {
        Debug.Log("StartLoading");
        NGUITools.SetActive(this.SkipStepButton.gameObject, false);
        NGUITools.SetActive(this.SkipButton.gameObject, false);
        NGUITools.SetActive(this.Loading.gameObject, true);
        if (this.comix != null)
        {
            this.comix.Finish();
        }
    }

    private void ShowComix()
    {
        this.comix = NGUITools.AddChild(GuiBase.PanelCenter, this.comixPrefab.gameObject).GetComponent<Comix>();
        // Paged comics also get the step-skip button so they can update it themselves.
        InitialComixPaged initialComixPaged = this.comix as InitialComixPaged;
        if (initialComixPaged != null)
        {
            initialComixPaged.SkipStepButton = this.SkipStepButton;
        }
        this.comix.StartComix(delegate
        {
            base.StartCoroutine(this.LoadMainMenu());
        });
        // Both skip handlers act on release (isPressed false), not on press. A full skip starts
        // the same loading path as the comic's finish callback.
        UIEventListener.Get(this.SkipButton).onPress = delegate(GameObject go, bool isPressed)
        {
            if (!isPressed)
            {
                this.StartLoading();
                base.StartCoroutine(this.LoadMainMenu());
            }
        };
        if (this.SkipStepButton != null)
        {
            if (initialComixPaged != null)
            {
                initialComixPaged.CheckSkipButton();
            }
            UIEventListener.Get(this.SkipStepButton).onPress = delegate(GameObject go, bool isPressed)
            {
                if (!isPressed)
                {
                    // The step button advances the comic by one step instead of ending it.
                    this.comix.SkipComixStep();
                }
            };
        }
    }

    private IEnumerator LoadSceneWithProgress(string scene)
    {
        NGUITools.SetActive(this.DownloadingLabel, false);
        NGUITools.SetActive(this.LoadingLabel, true);
        Debug.Log("LoadSceneWithProgress");
        AsyncOperation async = Application.LoadLevelAsync(scene);
        // A null operation ends the loop at once; otherwise the bar gets the load progress each
        // frame.
        while (async != null && !async.isDone)
        {
            this.Progress.value = async.progress;
            yield return null;
        }
    }

    private IEnumerator WaitForLevel(List<string> levels)
    {
        NGUITools.SetActive(this.DownloadingLabel, true);
        NGUITools.SetActive(this.LoadingLabel, false);
        while (true)
        {
            bool allOk;
            long totalSize;
            // The out values report whether all levels are ready and the total size, alongside the
            // downloaded byte count.
            long downloadedBytes = LoaderUI.GetDownloadProgress(levels, out allOk, out totalSize);
            this.SetDownloadProgress(downloadedBytes, totalSize);
            if (allOk)
            {
                break;
            }
            yield return null;
        }
    }

    private static long GetDownloadProgress(List<string> levels, out bool allOk, out long totalSize)
    {
        allOk = true;
        totalSize = 0L;
        return 1L;
    }

    private void OnGUI()
    {
        GuiBase.SetGuiMatrix();
        // Errors are printed only in the "Loader" scene, not in "LoaderNoComix".
        if (Application.loadedLevelName == "Loader")
        {
            Session.PrintErrors();
        }
    }

    public ProjectConfig ProjectConfig;

    public Comix comixPrefab;

    public GameObject SkipButton;

    public GameObject SkipStepButton;

    private Comix comix;

    /// <summary>
    /// Scenes that WaitForLevel waits on, filled in Start.
    /// </summary>
    private List<string> startScenes = new List<string>();
}
