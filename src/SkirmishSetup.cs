using System.Collections.Generic;

/// <summary>
/// Skirmish against the computer: the default races and difficulty, and each side's starting
/// resources by difficulty (the computer gets more on harder levels).
/// </summary>
public static class SkirmishSetup
{
    public static Race HumanRace = Race.Human;
    public static Race AIRace = Race.Nature;
    public static DifficultyLevel DefaultDifficultyLevel = DifficultyLevel.Normal;

    public static Dictionary<DifficultyLevel, GameResources> InitialHumanResources = new Dictionary<DifficultyLevel, GameResources> {
        { DifficultyLevel.None, new GameResources(250, 0) },
        { DifficultyLevel.Easy, new GameResources(300, 0) },
        { DifficultyLevel.Normal, new GameResources(250, 0) },
        { DifficultyLevel.Hard, new GameResources(250, 0) },
        { DifficultyLevel.Insane, new GameResources(200, 0) },
        { DifficultyLevel.Auto, new GameResources(250, 0) },
    };

    public static Dictionary<DifficultyLevel, GameResources> InitialComputerResources = new Dictionary<DifficultyLevel, GameResources> {
        { DifficultyLevel.None, new GameResources(250, 0) },
        { DifficultyLevel.Easy, new GameResources(200, 0) },
        { DifficultyLevel.Normal, new GameResources(250, 0) },
        { DifficultyLevel.Hard, new GameResources(350, 50) },
        { DifficultyLevel.Insane, new GameResources(500, 100) },
        { DifficultyLevel.Auto, new GameResources(250, 0) },
    };

    /// <summary>
    /// Shots the computer hero adds to its count of shots needed to kill.
    /// </summary>
    public static lfloat DefaultAttackNeedeShotCalcError = 1f;
}
