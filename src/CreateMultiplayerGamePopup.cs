/*
 * Gathers a name, race, map and server name for hosting a game and passes them to the
 * waiting-for-server-player popup. GoToGameList replaces this popup with the game list.
 */
using UnityEngine;

public class CreateMultiplayerGamePopup : IngamePopup
{
    public RaceSelector myRace;
    public MapSelector mapSelector;
    public NameSelector nameSelector;
    public StringValueSelector serverName;
    public UITexture LeftUnit;


    protected override void ManualStart()
    {
        nameSelector.SetPrefsKey("PlayerName");
        myRace.SetPrefsKey("SelectedRace", true);
        mapSelector.SetPrefsKey("SelectedMap", MultiplayerKind.Deathmatch);
        // nameSelector is keyed first, so the name passed here is the one it has loaded.
        serverName.SetPrefsKey("ServerName", nameSelector.GetName());
    }

    public void GoToGameList()
    {
        Close();
        GuiBase.ShowGameListPopupPopup();
    }

    public void Play()
    {
        // Play leaves this popup open; only GoToGameList closes it.
        GuiBase.ShowWaitingForServerPlayerPopup(nameSelector.GetName(), myRace.GetRace(), mapSelector.GetMap(), serverName.GetValue());
        return;
    }
}
