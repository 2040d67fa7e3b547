/*
 * Picks a name and race, kept under the same preference keys as the other setup popups, and opens
 * the quick-play connecting popup with them.
 */
using UnityEngine;

public class QuickPlayPopup : IngamePopup
{
    public RaceSelector myRace;
    public NameSelector nameSelector;

    protected override void ManualStart()
    {
        nameSelector.SetPrefsKey("PlayerName");
        myRace.SetPrefsKey("SelectedRace", true);
    }

    public void Play()
    {
        GuiBase.ShowQuickPlayConnectingPopup(nameSelector.GetName(), myRace.GetRace());
    }
}
