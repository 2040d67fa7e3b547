/*
 * Joins quick play and shows the queue size while waiting. SetPlayer has to supply the name and
 * race before ManualStart, which starts quick play with them. A successful match closes the popup,
 * and a timeout starts a local skirmish instead. Closing the popup stops listening and cancels
 * quick-play connecting.
 */
using UnityEngine;

public class QuickPlayConnectingPopup : IngamePopup
{
    public UITexture LeftUnit;
    public UITexture RightUnit;
    public UILabel QueueSize;
    private string userName;
    private Race userRace;
    private bool listening;

    protected override void ManualStart()
    {
        RaceSelector.GetPrefsTexture(LeftUnit, "SelectedRace", true);
        onClose = StopListening;
        StartListening();
    }

    public void SetPlayer(string getName, Race getRace)
    {
        userName = getName;
        userRace = getRace;
    }

    protected override void ManualUpdate()
    {
        if (listening)
        {
            // The localized text is a format string whose {0} receives the queue size.
            QueueSize.text = string.Format(Localization.Get("PlayersInQueue"), Session.IntegrationService.QueueSize);
        }
    }

    void StopListening()
    {
        listening = false;
        The.Multiplayer.CancelQuickPlayConnecting();
    }

    void StartListening()
    {
        listening = true;
        The.Multiplayer.StartQuickPlay(userRace, userName, () => { Close(); }, OnTimeout);
    }

    public bool OnTimeout()
    {
        StartSkirmish();
        return true;
    }

    void StartSkirmish()
    {
        Debug.LogError("Start Skirmish!");
        // The fallback skirmish runs against Race.None at Normal difficulty on a random skirmish
        // map.
        MainMenu.StartSkirmish(userRace, Race.None, DifficultyLevel.Normal, MultiplayerSetup.GetRandomScene(MultiplayerKind.Skirmish), userName);
        Close();
    }
}
