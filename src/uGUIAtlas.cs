using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprites of a uGUI atlas, looked up by name.
/// </summary>
public class uGUIAtlas : MonoBehaviour {
    public List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// The sprite of that name, or null (logged unless debug is off).
    /// </summary>
    public Sprite GetSprite(string spriteName, bool debug = true) {
        foreach (Sprite sprite in sprites) {
            if (sprite != null && sprite.name == spriteName) return sprite;
        }
        if (debug) Debug.LogWarning("Sprite " + spriteName + " not in atlas " + name);
        return null;
    }
}
