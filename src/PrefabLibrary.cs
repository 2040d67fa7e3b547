using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the prefab configs the scenes list (units by volume, spells, buildings, versus
/// images, rank icons, dialog faces). Scenes register their lists through Add; a unit that no scene
/// lists is looked up in ResourceBase and cached until Purge.
/// </summary>
public static class PrefabLibrary
{
    private static readonly Dictionary<MonsterKind, UnitPrefabConfig>[] monsters =
    {
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
    };
    private static readonly Dictionary<MonsterKind, UnitPrefabConfig>[] loadedMonsters =
    {
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
        new Dictionary<MonsterKind, UnitPrefabConfig>(),
    };
    private static readonly Dictionary<SpellKind, SpellPrefabConfig> spells = new Dictionary<SpellKind, SpellPrefabConfig>();
    private static readonly Dictionary<BuildingKind, BuildingPrefabConfig> buildings = new Dictionary<BuildingKind, BuildingPrefabConfig>();
    private static readonly Dictionary<MonsterKind, MonsterTextureAlternative> versusImages = new Dictionary<MonsterKind, MonsterTextureAlternative>();
    private static readonly Dictionary<MonsterKind, MonsterTextureAlternative> smallVersusImages = new Dictionary<MonsterKind, MonsterTextureAlternative>();
    private static readonly Dictionary<string, Texture2D> faces = new Dictionary<string, Texture2D>();
    private static readonly List<Texture2D> humanRanks = new List<Texture2D>();
    private static readonly List<Texture2D> natureRanks = new List<Texture2D>();

    public static void Add(PrefabConfigList list, List<PrefabConfig> configs)
    {
        if (list != null)
        {
            Add(list.PrefabConfigs);
        }
        Add(configs);
    }

    public static void Add(List<PrefabConfig> configs)
    {
        if (configs == null) return;
        foreach (var config in configs)
        {
            Add(config);
        }
    }

    /// <summary>
    /// A later registration of the same kind replaces the earlier one.
    /// </summary>
    public static void Add(PrefabConfig config)
    {
        if (config == null) return;
        AddMonsters(MonsterVolume.Default, config.Monsters);
        AddMonsters(MonsterVolume._2D, config.Monsters2D);
        AddMonsters(MonsterVolume._3D, config.Monsters3D);
        if (config.Spells != null)
        {
            foreach (var spell in config.Spells)
            {
                if (spell != null) spells[spell.SpellKind] = spell;
            }
        }
        if (config.Buildings != null)
        {
            foreach (var building in config.Buildings)
            {
                if (building != null) buildings[building.BuildingKind] = building;
            }
        }
        AddImages(versusImages, config.VersusImages);
        AddImages(smallVersusImages, config.SmallVersusImages);
        if (config.DialogFaces != null)
        {
            foreach (var face in config.DialogFaces)
            {
                if (face != null) faces[face.name.ToLowerInvariant()] = face;
            }
        }
        AddRanks(humanRanks, config.HumanRanks);
        AddRanks(natureRanks, config.NatureRanks);
    }

    private static void AddMonsters(MonsterVolume volume, List<UnitPrefabConfig> list)
    {
        if (list == null) return;
        foreach (var unit in list)
        {
            if (unit != null) monsters[(int)volume][unit.MonsterKind] = unit;
        }
    }

    private static void AddImages(Dictionary<MonsterKind, MonsterTextureAlternative> target, List<MonsterTextureAlternative> list)
    {
        if (list == null) return;
        foreach (var image in list)
        {
            if (image != null) target[image.monsterKind] = image;
        }
    }

    private static void AddRanks(List<Texture2D> target, List<Texture2D> list)
    {
        if (list == null || list.Count == 0) return;
        target.Clear();
        target.AddRange(list);
    }

    private static MonsterVolume CurrentVolume()
    {
        if (The.gameLogic == null) return MonsterVolume.Default;
        return The.gameLogic.Dimension == GameDimenstion._2D ? MonsterVolume._2D : MonsterVolume._3D;
    }

    public static UnitPrefabConfig GetMonsterPrefabConfig(MonsterKind monsterKind)
    {
        return GetMonsterPrefabConfig(monsterKind, false);
    }

    /// <summary>
    /// The prefab for the current map's dimension, else the default one, else ResourceBase's.
    /// With required set, a missing prefab is logged as an error.
    /// </summary>
    public static UnitPrefabConfig GetMonsterPrefabConfig(MonsterKind monsterKind, bool required)
    {
        var volume = CurrentVolume();
        UnitPrefabConfig result;
        if (monsters[(int)volume].TryGetValue(monsterKind, out result) && result != null) return result;
        if (monsters[(int)MonsterVolume.Default].TryGetValue(monsterKind, out result) && result != null) return result;
        if (!loadedMonsters[(int)volume].TryGetValue(monsterKind, out result))
        {
            result = ResourceBase.GetMonster(monsterKind, volume);
            if (result == null && volume != MonsterVolume.Default)
            {
                result = ResourceBase.GetMonster(monsterKind, MonsterVolume.Default);
            }
            loadedMonsters[(int)volume][monsterKind] = result;
        }
        if (result == null && required)
        {
            Debug.LogError("No prefab for monster " + monsterKind);
        }
        return result;
    }

    public static SpellPrefabConfig GetSpellPrefabConfig(SpellKind spellKind)
    {
        return GetSpellPrefabConfig(spellKind, false);
    }

    public static SpellPrefabConfig GetSpellPrefabConfig(SpellKind spellKind, bool required)
    {
        SpellPrefabConfig result;
        if (spells.TryGetValue(spellKind, out result) && result != null) return result;
        if (required)
        {
            Debug.LogError("No prefab for spell " + spellKind);
        }
        return null;
    }

    public static SpellConfig GetSpellConfig(SpellKind spellKind)
    {
        return SpellsSetup.GetSpellConfig(spellKind);
    }

    public static BuildingPrefabConfig GetBuildingPrefabConfig(BuildingKind buildingKind)
    {
        BuildingPrefabConfig result;
        if (buildings.TryGetValue(buildingKind, out result) && result != null) return result;
        Debug.LogError("No prefab for building " + buildingKind);
        return null;
    }

    /// <summary>
    /// A dialog face or GUI picture by texture name, ignoring case; null when no scene lists it.
    /// </summary>
    public static Texture2D GetFace(string name)
    {
        Texture2D result;
        if (name != null && faces.TryGetValue(name.ToLowerInvariant(), out result) && result != null)
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// The rank icon of a hero level (level 1 is the first icon, levels past the last one keep it);
    /// nature heroes have their own icons, other races use the human ones.
    /// </summary>
    public static Texture2D GetRankIcon(Race race, int level)
    {
        var ranks = race == Race.Nature && natureRanks.Count > 0 ? natureRanks : humanRanks;
        if (ranks.Count == 0) return null;
        return ranks[Mathf.Clamp(level - 1, 0, ranks.Count - 1)];
    }

    public static MonsterTextureAlternative GetVersusImage(MonsterKind monsterKind, VersusImageKind versusKind)
    {
        var images = versusKind == VersusImageKind.Small ? smallVersusImages : versusImages;
        MonsterTextureAlternative result;
        if (images.TryGetValue(monsterKind, out result) && result != null) return result;
        return ResourceBase.GetVersusImage(monsterKind, versusKind);
    }

    /// <summary>
    /// A unit or building prefab of the scenes' lists by its name, as a network peer names the prefab it made.
    /// </summary>
    public static Transform FindPrefab(string name)
    {
        foreach (var volume in monsters)
        {
            foreach (var unit in volume.Values)
            {
                if (unit != null && unit.name == name) return unit.transform;
            }
        }
        foreach (var building in buildings.Values)
        {
            if (building != null && building.name == name) return building.transform;
        }
        return null;
    }

    /// <summary>
    /// Frees the unit prefabs loaded through ResourceBase; the scenes' own lists stay registered.
    /// </summary>
    public static void Purge()
    {
        foreach (var cache in loadedMonsters)
        {
            cache.Clear();
        }
    }
}
