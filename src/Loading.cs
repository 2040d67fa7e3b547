/*
 * Loading screen: registers its prefab configs, sets up screen-resize handling through
 * LoadingCommon, then starts the async load of Session.SceneToLoad and, when hints are on, shows a
 * random localized tip.
 */
using UnityEngine;
using System.Collections.Generic;

public class Loading : LoadingCommon {
  public List<PrefabConfig> prefabConfig;
  public UILabel tooltip;

  // Use this for initialization
  void Start () {
    PrefabLibrary.Add(prefabConfig);
    LoadingCommonManualStart();
    // A null scene logs and returns before the tip is set up, while an empty string skips loading
    // but still runs the hint code below.
    if(Session.SceneToLoad == null) {
      Debug.Log("No scene to load!");
      return;
    }

    if(!string.IsNullOrEmpty(Session.SceneToLoad)) {
      StartCoroutine(LoadLevelWithProgress(Session.SceneToLoad));  
    }

    if(Session.ShowHints) {
      string tooltipCountStr = Localization.Get("tooltipCount");
      int tooltipCount;
      if(int.TryParse(tooltipCountStr, out tooltipCount)) {
        // Random.Range with ints excludes the upper bound, so a tooltipCount of 5 picks a key from
        // tooltip1 to tooltip5.
        string str = Localization.Get("tipOfTheDay") + " " + Localization.Get("tooltip" + Random.Range(1, tooltipCount + 1));
        tooltip.text = str;
      } else {
        NGUITools.SetActive(tooltip.gameObject, false);
      }
    } else {
      NGUITools.SetActive(tooltip.gameObject, false);
    }
	}
  
  public void LoadScene(string scene) {
    StopAllCoroutines();
    StartCoroutine(LoadLevelWithProgress(scene));
  }
 
  void OnGUI() {
    GuiBase.SetGuiMatrix();

    if(Application.loadedLevelName == "Loading") {
      Session.PrintErrors();
    }
  }
}
