// Stand-in for cInput's cGUI (not the plug-in): the key-binding screen's skin and shown/hidden state; nothing is drawn.
using UnityEngine;

public static class cGUI
{
    public static GUISkin cSkin;
    public static bool showingInputGUI { get; private set; }

    public static void ToggleGUI() {
        showingInputGUI = !showingInputGUI;
    }
}
