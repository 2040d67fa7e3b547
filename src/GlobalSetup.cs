using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Global switches of the build and the addresses the program talks to. Every address comes from an
/// environment variable and points at this machine when it is not set.
/// </summary>
public static class GlobalSetup
{
    public static string GameVersion = "1.0";
    public static int NetworkProtocolVersion = 1;
    public static int CurrentSaveFormatVersion = 6;
    public static string AssetBundleVersion = "1";
    public static BuildTargetGroupDaldeRio Platform = BuildTargetGroupDaldeRio.Standalone;

    // Game server (lobby), its list of lobbies, the master server of multiplayer and statistics.
    public static string ServerUrl = Setting("GAME_SERVER_URL", "http://127.0.0.1:5080/");
    public static string LobbyServerAddress = ServerUrl.TrimEnd('/') + "/rest/";
    public static string LobbyServerAddressPayments = LobbyServerAddress;
    public static string LobbyServersUrl = Setting("GAME_LOBBY_LIST_URL", ServerUrl.TrimEnd('/') + "/lobbies");
    public static string MasterServerAddress = Setting("GAME_MASTER_SERVER", "127.0.0.1");
    public static string StatisticsPath = Setting("GAME_STATS_URL", ServerUrl.TrimEnd('/') + "/stats");
    public static string StatisticsHost = Setting("GAME_STATS_HOST", "127.0.0.1");
    public static string BenchmartPath = Setting("GAME_BENCHMARK_URL", ServerUrl.TrimEnd('/') + "/benchmark");

    public static bool StatisticEnabled = true;
    public static int LevelOfStatistic;

    public static bool EncryptSave = true;
    public static bool EncryptWealth = true;
    public static bool CheckHash = true;
    public static int WealthKey = 7919;

    public static bool Cheats;
    public static bool CheatsInfo;
    public static bool Developer;
    public static bool ShowLog;

    public static bool KeyboardPresent = true;
    public static bool MoveWithTouch;
    public static bool allowFullScreen = true;
    public static bool allowScreenShots = true;
    public static bool allowShortCuts = true;
    public static bool enableAI = true;
    public static bool AllowAutoBuildUnits;
    public static bool AllowAutoResearchUnits;
    public static bool MultiplayerProgressFromCampaign;

    public static List<Campaign> AllowedCampaigns = new List<Campaign> {
        Campaign.HumanCampaign, Campaign.NatureCampaign, Campaign.AliensCampaign
    };

    public static List<Race> AllowedRaces = new List<Race> { Race.Human, Race.Nature };

    /// <summary>
    /// Voice language to use when a language has no voice of its own; the chain ends at All.
    /// </summary>
    public static Dictionary<Language, Language> AudioFallback = new Dictionary<Language, Language> {
        { Language.None, Language.All },
        { Language.English, Language.All },
        { Language.Russian, Language.English },
        { Language.Latvian, Language.Russian },
        { Language.Chinese, Language.English },
        { Language.Spanish, Language.English },
        { Language.Japanese, Language.English },
        { Language.Korean, Language.English },
    };

    public static ProjectConfig ProjectConfig = new ProjectConfig();

    private static string deviceId;
    private static byte[] deviceIdHash;

    /// <summary>
    /// Made once on this machine and kept in the prefs, so the device logs in as the same player.
    /// </summary>
    public static string DeviceID {
        get {
            if (deviceId == null) {
                deviceId = PlayerPrefs.GetString("DeviceID", string.Empty);
                if (deviceId == string.Empty) {
                    deviceId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString("DeviceID", deviceId);
                    PlayerPrefs.Save();
                }
            }
            return deviceId;
        }
    }

    /// <summary>
    /// SHA-1 of the device id (20 bytes).
    /// </summary>
    public static byte[] DeviceIdHash {
        get {
            if (deviceIdHash == null) {
                using (var sha = SHA1.Create()) {
                    deviceIdHash = sha.ComputeHash(Encoding.UTF8.GetBytes(DeviceID));
                }
            }
            return deviceIdHash;
        }
    }

    /// <summary>
    /// A scene's config replaces the current one; a scene without one keeps it.
    /// </summary>
    public static void SetProjectConfig(ProjectConfig config) {
        if (config != null) {
            ProjectConfig = config;
        }
    }

    public static void EnableDeveloper() {
        if (!Developer) {
            Debug.Log("Developer mode on");
        }
        Developer = true;
    }

    /// <summary>
    /// A project config without languages allows all of them.
    /// </summary>
    public static bool IsLanguageAllowed(Language language) {
        if (ProjectConfig == null || ProjectConfig.Languages == null || ProjectConfig.Languages.Count == 0) {
            return true;
        }
        return ProjectConfig.Languages.Contains(Language.All) || ProjectConfig.Languages.Contains(language);
    }

    public static void CheckProjectSettings() {
        if (string.IsNullOrEmpty(LobbyServerAddress) || string.IsNullOrEmpty(MasterServerAddress)) {
            Debug.LogError("GlobalSetup: no game server or master server address");
        }
        if (Cheats) {
            Debug.LogWarning("GlobalSetup: cheats are on");
        }
        Debug.Log("Game server " + LobbyServerAddress + ", master server " + MasterServerAddress + ", version " + GameVersion);
    }

    private static string Setting(string name, string defaultValue) {
        var value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
