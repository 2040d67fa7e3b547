using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives a UITexture a texture per widget state (normal, active ...).
/// </summary>
public class TextureStates : MonoBehaviour {
    [Serializable]
    public class TextureState {
        public WidgetState state;
        public Texture texture;
    }

    public List<TextureState> statesList = new List<TextureState>();
    public WidgetState state;

    /// <summary>
    /// Shows the texture of the state; checkState false applies it even if the state is already
    /// the current one.
    /// </summary>
    public void SetState(WidgetState newState, bool checkState) {
        if (checkState && state == newState) return;
        state = newState;
        Texture texture = GetStateTexture(newState);
        UITexture uiTexture = GetComponent<UITexture>();
        if (texture != null && uiTexture != null) uiTexture.mainTexture = texture;
    }

    public Texture GetStateTexture(WidgetState wanted) {
        foreach (TextureState entry in statesList) {
            if (entry.state == wanted) return entry.texture;
        }
        return null;
    }
}
