/*
 * Versus-mode loading screen: like Loading it registers prefabs and sets up the tip, but it
 * prepares a VersusScreen and defers the scene load until StartLoading runs, and it returns to
 * MainMenu when no scene is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingVersus : LoadingCommon {
  public List<PrefabConfig> prefabConfig;
  public UILabel tooltip;
  public VersusScreen versusScreen;

  long initialProgress;

  // Use this for initialization
  void Start () {
    PrefabLibrary.Add(prefabConfig);
    LoadingCommonManualStart();
    if(Session.SceneToLoad == null) {
      Debug.Log("No scene to load!");
      Session.LoadScene("MainMenu");
      return;
    }

    // Loading does not begin here; StartLoading is handed to versusScreen.SetPlay and starts the
    // coroutine when it is called.
    versusScreen.SetPlay(StartLoading);
    versusScreen.PrepareAnimation();

    if(Session.ShowHints) {
      string tooltipCountStr = Localization.Get("tooltipCount");
      int tooltipCount;
      if(int.TryParse(tooltipCountStr, out tooltipCount)) {
        string str = Localization.Get("tipOfTheDay") + " " + Localization.Get("tooltip" + Random.Range(1, tooltipCount + 1));
        tooltip.text = str;
      } else {
        NGUITools.SetActive(tooltip.gameObject, false);
      }
    } else {
      NGUITools.SetActive(tooltip.gameObject, false);
    }
  }

  public void StartLoading() {
    if(!string.IsNullOrEmpty(Session.SceneToLoad)) {
      StartCoroutine(LoadLevelWithProgress(Session.SceneToLoad));  
    } else {
      Debug.Log("Nothing to load. Go to main screen? " + Session.SceneToLoad);
    }
  }

  public void LoadScene(string scene) {
    // Stops any running load before starting the new one, so two loads do not drive the same
    // progress bar.
    StopAllCoroutines();
    StartCoroutine(LoadLevelWithProgress(scene));
  }
 
  void OnGUI() {
    GuiBase.SetGuiMatrix();

    if(Application.loadedLevelName == "LoadingVersus") {
      Session.PrintErrors();
    }
  }
}
