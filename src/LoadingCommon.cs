/*
 * Shared base for loading screens: hooks the ScreenManager resize callback, reports download
 * sizes, and drives an async scene load whose progress goes to the UISlider and to Ping.
 * Subclasses call LoadingCommonManualStart during start-up and then run LoadLevelWithProgress as a
 * coroutine.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using System;

public class LoadingCommon : Script {
  public UISlider Progress;
  public GameObject Loading;
  public GameObject LoadingLabel;
  public GameObject DownloadingLabel;
  public LanguageSelectorSmall SmallMenu;

  long initialProgress;

  public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen) {
    GuiBase.UpdateResizeKoef();
    SyncFullScreen();
  }

  protected void LoadingCommonManualStart() {
    var scr = GetComponent<ScreenManager>();
    if(scr != null) {
      // Assigning the callback, rather than adding to it, replaces any earlier handler, and
      // ResizeScreen is then run once so the layout matches the current size.
      scr.onScreenSizeChanged = ResizeScreen;
      GuiBase.CheckOrAddUIRoot();
      scr.ResizeScreen();
    }
  }

  internal void SyncFullScreen() {
    if(SmallMenu != null) {
      SmallMenu.SyncFullScreen();
    }
  }

  protected void SetDownloadProgress(long downloaded, long total) {
    Progress.value = downloaded / (float)total;
    string downloadedMb = Utils.ToMb(downloaded);
    string totalMb = Utils.ToMb(total);
    DownloadingLabel.GetComponent<UILabel>().text = String.Format(Localization.Get("DownloadedMb"), downloadedMb, totalMb);
  }

  protected IEnumerator LoadLevelWithProgress(string levelToLoad) {
    Application.backgroundLoadingPriority = ThreadPriority.High;
    bool showStreamProgress = true;
    Timer loadingTimer = new Timer(7f);

    AsyncOperation async = Application.LoadLevelAsync(levelToLoad);
    // If the level cannot be started by name, MainMenu is loaded instead.
    if(async == null) {
      async = SceneManager.LoadSceneAsync("MainMenu");
    }
    // With activation held back, Unity stops the operation at 0.9 progress, which is why the loop
    // waits for 0.9 rather than isDone.
    async.allowSceneActivation = false;
    while ( async != null && async.progress < 0.9f) {
      if(showStreamProgress) {
        // Maps load progress onto the second half of the bar, so a progress of 0.4 shows 0.7.
        SetProgress(0.5f + async.progress/2f);
      }      
      // With stream progress shown, Ping gets 90% of the raw progress, so 0.4 reports 0.36; it is
      // set to 1 once the loop ends.
      Ping.SetLoadingProgress(((showStreamProgress) ? async.progress*0.9f : (0.5f + async.progress*0.5f)*0.9f));
      yield return null;
    }
    Ping.SetLoadingProgress(1f);

    if(showStreamProgress) {
      SetProgress(1f);
    }

    if( Session.ShowHints && !showStreamProgress ) {
      SetProgress(1f);
      NGUITools.SetActive(DownloadingLabel, true);
      NGUITools.SetActive(LoadingLabel, false);
      DownloadingLabel.GetComponent<UILabel>().text = Localization.Get("pressAnyKey");
      TweenAlpha tweenAlpha = TweenAlpha.Begin(DownloadingLabel.gameObject, 0.5f, 0f);
      tweenAlpha.style = UITweener.Style.PingPong;
      tweenAlpha.from = 1f;

      // Waits until any key is pressed, the seven-second timer ends, or hints are turned off.
      while(Session.ShowHints && !loadingTimer.IsEnded() && !Input.anyKey) {
        yield return null;
      };
      NGUITools.SetActive(DownloadingLabel, false);
      NGUITools.SetActive(LoadingLabel, true);
    }

    // SceneToLoad is cleared before activation, so a loading screen that starts afterwards finds
    // no scene pending.
    Session.SceneToLoad = null;
    Session.LoadScene2();
    async.allowSceneActivation = true;

    yield return async;
  }

  void SetProgress(float progress) {
    if(Progress != null) {
      // Rescales progress into the range above initialProgress; with initialProgress at 0 the
      // value passes through unchanged.
      Progress.value = (progress - initialProgress)/(1 - initialProgress);
    }
  }
}
