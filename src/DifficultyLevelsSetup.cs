using System.Collections.Generic;

/// <summary>
/// What a difficulty changes in a level: each setting is an offset added to 1 (0.25 makes a delay
/// a quarter longer). A level may add its own offsets, for all difficulties or one. Replaying a
/// won level and spending rubies make the enemy's units stronger.
/// </summary>
public static class DifficultyLevelsSetup
{
    public class Settings : Dictionary<DifficultySetting, float>
    {
        /// <summary>
        /// 0 for a setting not listed.
        /// </summary>
        public float Get(DifficultySetting setting) {
            float value;
            return TryGetValue(setting, out value) ? value : 0;
        }
    }

    public class LevelSettings
    {
        public Settings BaseConfig;
        public Dictionary<DifficultyLevel, Settings> PerLevel;
    }

    public static Dictionary<DifficultyLevel, Settings> DifficultyLevels = new Dictionary<DifficultyLevel, Settings> {
        { DifficultyLevel.None, new Settings() },
        {
            DifficultyLevel.Easy, new Settings {
                { DifficultySetting.FirstWaveDelay, 0.25f },
                { DifficultySetting.DelayBetweenWaves, 0.25f },
                { DifficultySetting.InitialResources, 0.25f },
            }
        },
        { DifficultyLevel.Normal, new Settings() },
        {
            DifficultyLevel.Hard, new Settings {
                { DifficultySetting.FirstWaveDelay, -0.15f },
                { DifficultySetting.DelayBetweenWaves, -0.15f },
                { DifficultySetting.HeroDefaultSpellDelay, -0.15f },
            }
        },
        {
            DifficultyLevel.Insane, new Settings {
                { DifficultySetting.FirstWaveDelay, -0.3f },
                { DifficultySetting.DelayBetweenWaves, -0.3f },
                { DifficultySetting.HeroDefaultSpellDelay, -0.3f },
            }
        },
        { DifficultyLevel.Auto, new Settings() },
    };

    /// <summary>
    /// Offsets of single levels, by level name.
    /// </summary>
    public static Dictionary<string, LevelSettings> PerLevel = new Dictionary<string, LevelSettings>();

    /// <summary>
    /// One enemy unit level more for each win of the level, up to 5.
    /// </summary>
    public static int GetAddMonsterLevelByEveryWin(int wins) {
        return System.Math.Min(5, System.Math.Max(0, wins));
    }

    /// <summary>
    /// One enemy unit level more for each 500 rubies spent in the campaign, up to 5.
    /// </summary>
    public static int GetAddMonsterLevelBySpentRubies(int rubies) {
        return System.Math.Min(5, System.Math.Max(0, rubies) / 500);
    }
}
