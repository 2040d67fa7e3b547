/*
 * Logo scene: loads a logo image from disk next to the player's data folder and shows it in a
 * UITexture. If the image fails to load, it starts loading the Loader scene, first waiting until
 * that scene's asset bundle or streamed data is ready. AdditiveLoader loads a scene additively
 * once its bundle is loaded or its stream has fully arrived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogoScene : Script {
  public UITexture Logo;

  public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen) {
    GuiBase.UpdateResizeKoef();
  }

  void LogoSceneManualStart() {
    var scr = GetComponent<ScreenManager>();
    if(scr != null) {
      scr.onScreenSizeChanged = ResizeScreen;
      GuiBase.CheckOrAddUIRoot();
      scr.ResizeScreen();
    }
  }

  void Start() {
    LogoSceneManualStart();
    string path;
    string root = Application.dataPath;
    // On macOS the data folder sits two levels inside the app bundle, and on Windows it sits one
    // level below the executable's folder, so the root steps up to the folder that holds the
    // player.
    if(Application.platform == RuntimePlatform.OSXPlayer) {
      root += "/../../";
    } else if(Application.platform == RuntimePlatform.WindowsPlayer) {
      root += "/../";
    }
    if(Application.isEditor) {
      path = "file://" + root + "/GUI/dalderio-logo.png";
    } else {
      path = "file://" + root + "/logo/logo.jpg";
    }
    Debug.Log(path);
    StartCoroutine(StartDownload(path));
  }

  IEnumerator StartDownload(string photo)
  {
    WWW www = new WWW(photo);
    yield return www;
    // Only a failed load moves on to the Loader scene; a successful one sets the texture and ends
    // here.
    if(www.error != null) {
      Debug.Log(www.error);
      StartLoader();
    } else {
      Texture2D photoTexture = www.texture;
      if(photoTexture != null) {
        Logo.mainTexture = photoTexture;
      }

      www.Dispose();
    }
  }
 
  public void StartLoader() {   
    StartCoroutine(LoadLoader());
  }

  IEnumerator LoadLoader() {
    yield return StartCoroutine(WaitForLevel("Loader"));

    // Acts as a single check rather than a loop: if Loader still cannot be streamed, the coroutine
    // stops without loading.
    while(!Application.CanStreamedLevelBeLoaded("Loader")){
      yield break;
    }

    yield return StartCoroutine(LoadSceneWithProgress("Loader")); 
  }

  IEnumerator LoadSceneWithProgress(string scene) {
    AsyncOperation async = Application.LoadLevelAsync(scene);
    while ( async != null && !async.isDone) {
      yield return null;
    }
  }

  IEnumerator WaitForLevel(params string[] levels) {
    // Waits for the AssetBundleLoader master to exist before querying it.
    while(!AssetBundleLoader.master) {
      yield return null;
    }

    while(true) {
      long downloadedBytes = 0;
      bool allOk = true;
      long totalSize = 0;
      foreach(string level in levels) {
        // Scenes owned by an asset bundle are checked through the loader, and all others through
        // Unity's streamed-level state. Byte counts are weighted by each scene's size, so a
        // progress of 0.5 on a 200-byte scene adds 100.
        bool bundleOwns = AssetBundleLoader.Owns(level);
        totalSize += AssetBundleLoader.GetSceneSize(level);
        if(bundleOwns) {
          allOk = allOk && AssetBundleLoader.IsLoaded(level);
          downloadedBytes += (long)(AssetBundleLoader.GetProgress(level) * AssetBundleLoader.GetSceneSize(level));
        } else {
          allOk = allOk && Application.CanStreamedLevelBeLoaded(level);
          downloadedBytes += (long)(Application.GetStreamProgressForLevel(level) * AssetBundleLoader.GetSceneSize(level));
        }
      }

      if(allOk) {        
        break; 
      } else {
        yield return null;
      }
    }
  }
}

public class AdditiveLoader : MonoBehaviour {
  public void LoadScene(string scene) {
    StartCoroutine(LoadLevelWithProgress(scene));  
  }
 
  IEnumerator LoadLevelWithProgress(string levelToLoad) {
    if(AssetBundleLoader.Owns(levelToLoad)) {
      while(!AssetBundleLoader.IsLoaded(levelToLoad)) {
        yield return null;
      }
      Application.LoadLevelAdditive(levelToLoad);
      yield break;
    } else {
      float progress;
      do {
        progress = Application.GetStreamProgressForLevel(levelToLoad);
        yield return null;
      } while(progress < 1f);
    }
    
    if(!Application.CanStreamedLevelBeLoaded(levelToLoad)) {
      Session.LogError("Cannot load level " + levelToLoad);
      yield break;
    }
    
    Application.LoadLevelAdditive(levelToLoad);
  }
}
