using UnityEngine;

/// <summary>
/// Vertical colour gradient of a uGUI text, from top to bottom colour.
/// </summary>
public class UIGradient : MonoBehaviour {
    public Color topColor = Color.white;
    public Color bottomColor = Color.white;
}
