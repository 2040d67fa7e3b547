using System;
using UnityEngine;

/// <summary>
/// Frame of the immediate-mode menu forms: a window of the given size (in lines and pixels)
/// under a localised caption, with a close button that runs onClose. Begin and End enclose the
/// form.
/// </summary>
public static class Menu {
    const int LineHeight = 30;

    public static void Begin(string caption, int lines, int width) {
        Begin(caption, lines, width, 0, null);
    }

    /// <summary>
    /// topOffset moves the window down from the middle of the screen by that many pixels.
    /// </summary>
    public static void Begin(string caption, int lines, int width, int topOffset, Action onClose) {
        float height = lines * LineHeight;
        float screenWidth = Screen.width / GuiBase.resizeKoef;
        float screenHeight = Screen.height / GuiBase.resizeKoef;
        GUILayout.BeginVertical();
        GUILayout.Space(Mathf.Max(0f, (screenHeight - height) / 2f + topOffset));
        GUILayout.BeginHorizontal();
        GUILayout.Space(Mathf.Max(0f, (screenWidth - width) / 2f));
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Label(Localization.Get(caption));
        GUILayout.FlexibleSpace();
        if (onClose != null && GUILayout.Button("X")) onClose();
        GUILayout.EndHorizontal();
    }

    public static void End() {
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }
}
