/*
 * Loads unit prefabs, popup prefabs and versus textures through Resources, using paths listed in a
 * ResourceBase asset. The static entry points load that asset on first use and call ManualStart,
 * which copies the three monster path lists into one table per volume. Monster and popup lookups
 * load on demand and cache the result, null results included. Purge empties those caches so later
 * calls load again, while the path tables stay. Versus textures are loaded again on every call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class MonsterPath
{
    public MonsterKind MonsterKind;
    public string Path;
}

[Serializable]
public class StringPath
{
    public string Key;
    public string Path;
}

public class ResourceBase : MonoBehaviour
{
    private static ResourceBase singleton;

    public List<MonsterPath> Monsters;
    public List<MonsterPath> Monsters2D;
    public List<MonsterPath> Monsters3D;
    public List<StringPath> Popups;

    public List<MonsterPath> SmallVersus1;
    public List<MonsterPath> SmallVersus2;
    public List<MonsterPath> BigVersus1;
    public List<MonsterPath> BigVersus2;

    /// <summary>
    /// Arrays of three tables indexed by the int value of MonsterVolume. ManualStart fills the path
    /// tables, and the prefab tables start empty.
    /// </summary>
    Dictionary<MonsterKind, string>[] MonsterPaths;
    Dictionary<MonsterKind, UnitPrefabConfig>[] MonsterPrefabs;
    Dictionary<string, IngamePopup> PopupPrefabs = new Dictionary<string, IngamePopup>();

    /// <summary>
    /// The first static call loads the asset named ResourceBase and initialises it. If that asset
    /// is absent, singleton stays null and the ManualStart call throws.
    /// </summary>
    static void CheckSingleton()
    {
        if (singleton != null) return;
        singleton = Resources.Load<ResourceBase>("ResourceBase");
        singleton.ManualStart();
    }

    void ManualStart()
    {
        MonsterPaths = new Dictionary<MonsterKind, string>[3];
        MonsterPrefabs = new Dictionary<MonsterKind, UnitPrefabConfig>[3];
        for (int i = 0; i < 3; i++)
        {
            MonsterPaths[i] = new Dictionary<MonsterKind, string>();
            MonsterPrefabs[i] = new Dictionary<MonsterKind, UnitPrefabConfig>();
        }
        FillPaths(MonsterVolume.Default, Monsters);
        FillPaths(MonsterVolume._2D, Monsters2D);
        FillPaths(MonsterVolume._3D, Monsters3D);
    }

    private void FillPaths(MonsterVolume volume, List<MonsterPath> paths)
    {
        foreach (var path in paths)
        {
            // A kind listed twice in one list keeps the path of its last entry.
            MonsterPaths[(int)volume][path.MonsterKind] = FixPrefabPath(path.Path);
        }
    }

    /// <summary>
    /// Turns an asset path into a Resources.Load path: "Assets/Resources/Units/Orc.prefab" becomes
    /// "Units/Orc". Replace removes every occurrence of each piece, not just a prefix or suffix.
    /// </summary>
    private static string FixPrefabPath(string path)
    {
        return path.Replace("Assets/Resources/", string.Empty).Replace(".prefab", string.Empty).Replace(".png", string.Empty);
    }

    public static UnitPrefabConfig GetMonster(MonsterKind monster, MonsterVolume volume)
    {
        CheckSingleton();
        return singleton.GetMonsterPrivate(monster, volume);
    }

    /// <summary>
    /// Checks the loaded-prefab cache first, then the path table. A kind that has a path is loaded
    /// and cached even when the load fails, and the failure is logged once. A kind without a path
    /// is cached as null without a log. Later calls return the cached value until Purge.
    /// </summary>
    UnitPrefabConfig GetMonsterPrivate(MonsterKind monster, MonsterVolume volume)
    {
        UnitPrefabConfig prefab;
        if (MonsterPrefabs[(int)volume].TryGetValue(monster, out prefab))
            return prefab;
        string path;
        if (MonsterPaths[(int)volume].TryGetValue(monster, out path))
        {
            prefab = Resources.Load<UnitPrefabConfig>(path);
            if (prefab == null)
            { 
                Debug.LogError(string.Format("Cannot find monster {0} in ResourcesBase {1}", monster, path));
            }
            MonsterPrefabs[(int)volume][monster] = prefab;
            return prefab;
        }
        MonsterPrefabs[(int)volume][monster] = null;
        return null;
    }

    public static IngamePopup GetPopup(string s)
    {
        CheckSingleton();
        return singleton.GetPopupPrivate(s);
    }

    /// <summary>
    /// Popups are found by a linear search of the serialized list, and the first entry with a
    /// matching key wins. A found entry is cached even if its load fails. An unlisted name is not
    /// cached, so every such call searches again and logs an error.
    /// </summary>
    IngamePopup GetPopupPrivate(string name)
    {
        IngamePopup result;
        if (PopupPrefabs.TryGetValue(name, out result))
            return result;

        foreach (var popup in Popups)
        {
            if (popup.Key == name)
            {
                var path = FixPrefabPath(popup.Path);
                result = Resources.Load<IngamePopup>(path);
                if (result == null)
                { 
                    Debug.LogError(string.Format("Cannot find popup {0} in ResourcesBase {1}", name, path));
                }
                PopupPrefabs[name] = result;
                return result;
            }
        }

        Debug.LogError(string.Format("No popup {0} in ResourcesBase", name));
        return null;
    }

    /// <summary>
    /// Calling Purge before any other access first loads and initialises the asset.
    /// </summary>
    public static void Purge()
    {
        CheckSingleton();
        singleton.PurgePrivate();
    }

    /// <summary>
    /// Only loaded objects are dropped; the path tables built by ManualStart stay, so no new
    /// initialisation is needed.
    /// </summary>
    public void PurgePrivate()
    {
        Debug.Log("ResourceBase.Purge");
        PopupPrefabs.Clear();
        for (int i = 0; i < 3; i++)
        {
            MonsterPrefabs[i].Clear();
        }
    }

    public static MonsterTextureAlternative GetVersusImage(MonsterKind monsterKind, VersusImageKind versusKind)
    {
        CheckSingleton();
        return singleton.GetVersusImagePrivate(monsterKind, versusKind);
    }

    /// <summary>
    /// Returns the raw, unfixed path of the first entry for key, or null when no entry matches.
    /// </summary>
    private string GetPath(List<MonsterPath> list, MonsterKind key)
    {
        foreach (MonsterPath monsterPath in list)
        {
            if (monsterPath.MonsterKind == key)
            {
                return monsterPath.Path;
            }
        }
        return null;
    }

    /// <summary>
    /// Small selects the small lists and any other kind selects the big ones. Without a main entry
    /// the result is null, while the alternative texture is optional and stays unset when unlisted.
    /// A failed load leaves main or alternative null without logging an error.
    /// </summary>
    public MonsterTextureAlternative GetVersusImagePrivate(MonsterKind monsterKind, VersusImageKind versusKind)
    {
        List<MonsterPath> main = versusKind == VersusImageKind.Small ? SmallVersus1 : BigVersus1;
        List<MonsterPath> alt = versusKind == VersusImageKind.Small ? SmallVersus2 : BigVersus2;

        string pathMain = GetPath(main, monsterKind);
        if (pathMain == null)
            return null;

        var result = new MonsterTextureAlternative()
        {
            monsterKind = monsterKind,
            main = Resources.Load<Texture2D>(FixPrefabPath(pathMain))
        };

        string pathAlter = GetPath(alt, monsterKind);
        if (pathAlter != null)
        {
            result.alternative = Resources.Load<Texture2D>(FixPrefabPath(pathAlter));
        }

        Debug.Log("Resource loaded " + monsterKind);
        return result;
    }
}
