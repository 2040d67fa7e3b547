using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The graphics quality in use: chosen by the player and kept in the prefs, or, with autotune on,
/// estimated from the machine. Switchable objects are filtered again when it changes.
/// </summary>
public static class QualityDetection
{
    private const string QualityKey = "QualityLevel";
    private const string AutotuneKey = "QualityAutotune";

    private static readonly Quality[] Levels = {
        Quality.Mobile, Quality.Low4, Quality.Mid, Quality.High, Quality.VeryHigh, Quality.MAX, Quality.Ultra
    };
    private static readonly string[] Names = { "Mobile", "Low", "Medium", "High", "VeryHigh", "Max", "Ultra" };

    public static List<QualityFilterLossless> QualityFilterLosslessList = new List<QualityFilterLossless>();

    /// <summary>
    /// Waits of the AI and effects are this many times longer on the lowest quality.
    /// </summary>
    public static int DelayScale = 1;

    private static Quality? current;

    public static Quality GetQualityLevel() {
        if (!current.HasValue) {
            AutoChooseQualityLevel();
        }
        return current.Value;
    }

    public static int GetLevel() {
        return (int)GetQualityLevel();
    }

    public static bool IsAtleast(Quality quality) {
        return GetQualityLevel() >= quality;
    }

    public static bool IsAtmost(Quality quality) {
        return GetQualityLevel() <= quality;
    }

    public static IEnumerable<Quality> GetAllowedQualityLevels() {
        return Levels;
    }

    public static string Localize(Quality quality) {
        return Localization.Get("Quality" + Names[(int)quality]);
    }

    /// <summary>
    /// A rough score of the machine: cores, memory and graphics.
    /// </summary>
    public static float GetEstimation() {
        return SystemInfo.processorCount * 250f + SystemInfo.systemMemorySize / 4f + SystemInfo.graphicsMemorySize +
               SystemInfo.graphicsShaderLevel * 10f;
    }

    public static Quality DetectQuality() {
        var estimation = GetEstimation();
        if (estimation < 500) return Quality.Mobile;
        if (estimation < 1000) return Quality.Low4;
        if (estimation < 2000) return Quality.Mid;
        if (estimation < 3000) return Quality.High;
        if (estimation < 4000) return Quality.VeryHigh;
        if (estimation < 6000) return Quality.MAX;
        return Quality.Ultra;
    }

    public static bool IsAutotuneQuality() {
        return PlayerPrefs.GetInt(AutotuneKey, 1) != 0;
    }

    public static void SetAutotuneQuality(bool autotune) {
        PlayerPrefs.SetInt(AutotuneKey, autotune ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The quality the player chose last, or the detected one.
    /// </summary>
    public static Quality LoadQualityLevel() {
        var saved = PlayerPrefs.GetInt(QualityKey, -1);
        if (saved < 0 || saved >= Levels.Length) {
            return DetectQuality();
        }
        return (Quality)saved;
    }

    public static void AutoChooseQualityLevel() {
        if (IsAutotuneQuality()) {
            SetQuality(DetectQuality(), true, false);
        } else {
            SetQuality(LoadQualityLevel(), false, false);
        }
    }

    public static void SetQuality(int level, bool byAutotune) {
        SetQuality((Quality)Mathf.Clamp(level, 0, Levels.Length - 1), byAutotune);
    }

    /// <summary>
    /// Uses the quality; the player's own choice (not autotune's) is kept in the prefs.
    /// </summary>
    public static void SetQuality(Quality quality, bool byAutotune, bool save = true) {
        current = quality;
        DelayScale = quality <= Quality.Mobile ? 2 : 1;
        if (save && !byAutotune) {
            PlayerPrefs.SetInt(QualityKey, (int)quality);
            PlayerPrefs.Save();
        }
        QualityFilterLosslessList.RemoveAll(filter => filter == null);
        foreach (var filter in QualityFilterLosslessList.ToArray()) {
            filter.CheckFilter();
        }
    }

    /// <summary>
    /// The objects of the scene being left are gone.
    /// </summary>
    public static void OnChangeScene() {
        QualityFilterLosslessList.Clear();
    }
}
