using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the map (scene) of a multiplayer kind with previous/next buttons, shown by its localised
/// name and kept in a player pref.
/// </summary>
public class MapSelector : MonoBehaviour {
    public UIButton prevButton;
    public UIButton nextButton;
    public UILabel mapName;

    List<string> scenes = new List<string>();
    int index;
    PrefsString prefsData;

    void Awake() {
        if (prevButton != null) UIEventListener.Get(prevButton.gameObject).onClick = go => Step(-1);
        if (nextButton != null) UIEventListener.Get(nextButton.gameObject).onClick = go => Step(1);
    }

    public void SetPrefsKey(string key, MultiplayerKind kind) {
        string[] kindScenes;
        scenes = MultiplayerSetup.ScenesSets.TryGetValue(kind, out kindScenes) ? new List<string>(kindScenes) : new List<string>();
        prefsData = new PrefsString(key + kind, scenes.Count > 0 ? scenes[0] : string.Empty);
        int saved = scenes.IndexOf(prefsData);
        SetIndex(saved >= 0 ? saved : 0);
    }

    void Step(int delta) {
        if (scenes.Count == 0) return;
        SetIndex((index + delta + scenes.Count) % scenes.Count);
    }

    void SetIndex(int newIndex) {
        if (scenes.Count == 0) return;
        index = newIndex;
        prefsData.SetValue(scenes[index]);
        if (mapName != null) Utils.Localize(mapName, scenes[index]);
    }

    /// <summary>
    /// The chosen scene, empty when the kind has none.
    /// </summary>
    public string GetMap() {
        return scenes.Count > 0 ? scenes[index] : string.Empty;
    }
}
