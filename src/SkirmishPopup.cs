/*
 * Sets up a skirmish against the computer. The player's race, the computer's race, the map, the
 * difficulty and the name each use their own preference key. The race selectors' change handlers
 * refresh the unit portraits, and ManualStart draws both once. Play starts the skirmish with the
 * current selections and closes the popup.
 */
using UnityEngine;

public class SkirmishPopup : IngamePopup
{
    public RaceSelector myRace;
    public RaceSelector enemyRace;
    public MapSelector mapSelector;
    public DifficultyLevelSelector diffSelector;
    public NameSelector nameSelector;
    public UITexture LeftUnit;
    public UITexture RightUnit;

    private MonsterKind leftPlayerMonsterKind;
    private MonsterKind rightPlayerMonsterKind;

    protected override void ManualStart()
    {
        nameSelector.SetPrefsKey("PlayerName");
        myRace.SetPrefsKey("SelectedRace", true);
        enemyRace.SetPrefsKey("SelectedComputerRace", false);
        diffSelector.SetPrefsKey("SelectedDifficulty");
        mapSelector.SetPrefsKey("SelectedMap", MultiplayerKind.Skirmish);

        myRace.OnChange = SetLeftMonsterKind;
        enemyRace.OnChange = SetRightMonsterKind;

        SetMonsterKinds();
    }

    /// <summary>
    /// The race argument is not used; the monster is read back from the selector.
    /// </summary>
    private void SetLeftMonsterKind(Race race)
    {
        leftPlayerMonsterKind = myRace.GetMonster();
        // The field is passed by ref, so SetTexture can write a different kind back into it.
        VersusImages.SetTexture(LeftUnit, ref leftPlayerMonsterKind, VersusImageKind.Small);
    }


    private void SetRightMonsterKind(Race race)
    {
        rightPlayerMonsterKind = enemyRace.GetMonster();
        VersusImages.SetTexture(RightUnit, ref rightPlayerMonsterKind, VersusImageKind.Small);
    }

    private void SetMonsterKinds()
    {
        leftPlayerMonsterKind = myRace.GetMonster();
        rightPlayerMonsterKind = enemyRace.GetMonster();

        // Both portraits are set in one call at start. After that, each side is refreshed on its
        // own.
        VersusImages.SetTextures(LeftUnit, RightUnit, ref leftPlayerMonsterKind, ref rightPlayerMonsterKind, VersusImageKind.Small);
    }

    public void Play()
    {
        MainMenu.StartSkirmish(myRace.GetRace(), enemyRace.GetRace(), diffSelector.GetDifficulty(), mapSelector.GetMap(), nameSelector.GetName());
        Close();
        return;
    }
}
