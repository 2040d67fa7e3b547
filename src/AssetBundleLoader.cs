/*
 * Keeps static tables of download progress and byte sizes per scene and per pack, and stores
 * cached pack locations in PlayerPrefs under keys tied to GlobalSetup.AssetBundleVersion. The
 * cumulative queries walk Packs in list order and add every pack up to and including the one that
 * holds the requested scene or pack, so each figure also counts all packs ahead of it.
 * CheckFastPacks marks packs as fast from the save's unlocked levels, then spreads that flag to
 * every earlier pack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AssetBundleLoader : MonoBehaviour
{
    /// <summary>
    /// Fraction per scene; when a scene has an entry here, GetProgress returns it instead of asking
    /// Unity.
    /// </summary>
    private static Dictionary<string, float> Progress = new Dictionary<string, float>();
    public static Dictionary<string, long> DownloadedBytes = new Dictionary<string, long>();
    public static Dictionary<Pack, long> PackDownloadedBytes = new Dictionary<Pack, long>();
    public static Dictionary<Pack, long> PackSize = new Dictionary<Pack, long>();                                               //Ключ = пак
    private static Dictionary<string, long> SceneSize = new Dictionary<string, long>();                                         //Ключ = имя сцены, Значение = количество байт из сцены
    public static Dictionary<Pack, AssetBundle> Bundles = new Dictionary<Pack, AssetBundle>();                                  //Ключ = пак
    public static HashSet<string> Loaded = new HashSet<string>();                                                               //Сцены, которые уже загружены

    #region FastPacks AndEtc
    /// <summary>
    /// Order matters: the cumulative byte queries below add packs in this list's order and stop at
    /// the requested one.
    /// </summary>
    private static List<ScenesPack> Packs = new List<ScenesPack>();

    public static bool master = true;
    #endregion
    /// <summary>
    /// The file name is the pack name plus .unity3d, and the pack's useFast flag, which
    /// CheckFastPacks may switch on, is passed along as well.
    /// </summary>
    private static string GetPackUrl(ScenesPack pack)
    {
        return PartnerSetup.GetAssetBundlePath(pack.name, pack.useFast, pack.name + ".unity3d");
    }

    /// <summary>
    /// Есть пак, в котором сцена, на которую мы получим доступ лишь в будущем, если есть – должны сказать серваку, что хотим скачивать быстрый пак.
    /// </summary>
    private static void CheckFastPacks()
    {
        // Without a loaded save nothing is changed and packs keep their current flags.
        if(Session.Save != null)
        {
            foreach (var pack in BuildSetup.OtherPacks)
            {
                if(!pack.useFast)
                {
                    foreach (var level in pack)
                    {
                        if (Session.Save.UnlockedLevels.ContainsKey(level.Key)) //то есть выполнены необходимые условия для разблокиворвания миссии из пака (если мы пройдем их)
                        {
                            Debug.Log("Setting pack " + pack.name + " use fast because of unlocked level " + level.Key);
                            pack.useFast = true;
                            break;
                        }
                    }
                }
            }
            bool fastPackUsed = false;//Should fast pack be setted for all packs to download if it was setted for one pack
            // Walking from the last pack down, once any fast pack is met every pack before it is
            // made fast. With packs A, B, C where only B is fast: C stays slow, B turns the flag
            // on, and A is set fast.
            for (int i = BuildSetup.OtherPacks.Count - 1; i >= 0; i--)
            {
                var pack = BuildSetup.OtherPacks[i];
                fastPackUsed = fastPackUsed || pack.useFast; //if one was setted, then we must download it so all other packs before it will tee fast because we cant download packs not by their indexes in array
                if (!pack.useFast && fastPackUsed)
                {
                    Debug.Log("Setting pack " + pack.name + " use fast because another packs");
                    pack.useFast = true;
                }
            }
        }
    }

    private string GetCachedPath(Pack packName)
    {
        return PlayerPrefs.GetString(GetCachedId(packName),string.Empty);
    }

    private void ClearCachedPath(Pack packName)
    {
        PlayerPrefs.DeleteKey(GetCachedId(packName));
        PlayerPrefs.Save();
    }

    private static string GetCachedId(Pack packName)
    {
        // For pack P and version V the key is Pack_P#V, so after a version change entries stored
        // under the old version are no longer read.
        return "Pack_" + packName+"#"+ GlobalSetup.AssetBundleVersion;
    }

    private void SetCachedPath(Pack packName, string url)
    {
        PlayerPrefs.SetString(GetCachedId(packName), url);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns bytes, not a percentage: progress times size for each scene, summed up to and
    /// including the pack that contains the scene. A scene at 0.5 with 1000 bytes adds 500,
    /// truncated to whole bytes; if no pack contains the scene, all packs are summed.
    /// </summary>
    public static long GetDownloadedProgressPercent(string scene)
    {
        long totalDownloaded = 0;

        foreach (var pack in Packs)
        {
            bool necessaryPackFound = false;
            foreach (var s in pack)
            {
                totalDownloaded += (long)(GetProgress(s.Key) * GetSceneSize(s.Key));
                necessaryPackFound = necessaryPackFound || scene == s.Key;
            }
            if (necessaryPackFound)
            {
                break;
            }
        }

        return totalDownloaded;
    }

    public static float GetProgress(string scene)
    {
        float res;
        if (Progress.TryGetValue(scene, out res))
        {
            return res;
        }

        return Application.GetStreamProgressForLevel(scene);
    }

    /// <summary>
    /// Same walk with full sizes, so together with GetDownloadedProgressPercent it gives the
    /// cumulative fraction downloaded.
    /// </summary>
    public static long GetTotalProgressBytes(string scene)
    {
        long totalBytes = 0;
        foreach (var pack in Packs)
        {
            bool necessaryPackFound = false;
            foreach (var entry in pack)
            {
                totalBytes += GetSceneSize(entry.Key);
                necessaryPackFound = necessaryPackFound || scene == entry.Key;
            }
            if (necessaryPackFound)
            {
                break;
            }
        }
        return totalBytes;
    }

    public static bool IsLoaded(string scene)
    {
        // Owns returns false for every name, so the answer comes from
        // Application.CanStreamedLevelBeLoaded.
        if (Owns(scene))
        {
            return Loaded.Contains(scene);
        }

        return Application.CanStreamedLevelBeLoaded(scene);
    }

    public static bool Owns(string levelToLoad)
    {
        return false;
    }

    public static bool OwnsPack(Pack pack)
    {
        return false;
    }

    public static long GetSceneSize(string scene)
    {
        long res;
        if (SceneSize.TryGetValue(scene, out res))
        {
            return res;
        }
        // Unknown scenes count as zero bytes and add nothing to the sums above.
        return 0;
    }

    public static bool IsPackLoaded(Pack pack)
    {
        // The dictionaries are only indexed when OwnsPack is true; a pack missing from either then
        // throws KeyNotFoundException.
        return !OwnsPack(pack) || PackDownloadedBytes[pack] == PackSize[pack];
    }

    /// <summary>
    /// Adds every pack up to and including neededPack, or all packs if it is not listed; any pack
    /// without an entry in PackDownloadedBytes throws.
    /// </summary>
    public static long GetPackProgressBytes(Pack neededPack)
    {
        long res = 0;
        foreach (var pack in Packs)
        {
            res += PackDownloadedBytes[pack.name];
            if (pack.name == neededPack)
            {
                break;
            }
        }
        return res;
    }

    public static long GetPackTotalSizeBytes(Pack neededPack)
    {
        // Same walk over PackSize, giving the total that matches GetPackProgressBytes.
        long res = 0;
        foreach (var pack in Packs)
        {
            res += PackSize[pack.name];
            if (pack.name == neededPack)
            {
                break;
            }
        }
        return res;
    }

    public static void SetHighPriority(Pack packName)
    {
    }
}
