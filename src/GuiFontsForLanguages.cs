using UnityEngine;

/// <summary>
/// The atlas and fonts of one language set; the reference set's replacements are switched to the
/// set of the current language.
/// </summary>
public class GuiFontsForLanguages : MonoBehaviour {
    public UIAtlas GameUIAtlas;
    public UIFont StandartFont;
    public UIFont StandartBoldFont;
    public UIFont HeaderFont;
    public UIFont ComixFont;
}
