/*
 * Turns on the cGUI input GUI while this popup is open, and closes the popup once that GUI is
 * switched off elsewhere. On close, shortcuts are synced and the GUI is switched off if it is
 * still showing.
 */
using UnityEngine;

public class KeyboardSettingsPopup : IngamePopup
{
    protected override void ManualAwake()
    {
        if (!cGUI.showingInputGUI)
        {
            cGUI.ToggleGUI();
        }
        onClose = CloseKeyboardSettings;
    }

    void CloseKeyboardSettings()
    {
        GuiBase.SyncShortCuts();

        // The check makes sure ToggleGUI switches the GUI off rather than back on.
        if (cGUI.showingInputGUI)
        {
            cGUI.ToggleGUI();
        }
    }

    protected override void ManualUpdate()
    {
        if (!cGUI.showingInputGUI)
        {
            Debug.Log("Back from keys");
            Close();
        }
    }
}
