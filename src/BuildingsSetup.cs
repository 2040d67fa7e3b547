/*
 * Fills Buildings once in the static constructor, with one config per kind: Make builds shared
 * defaults, and the role helpers Main, Wood, Crystal, Tower and Rally adjust them. Lookups then go
 * by kind through GetBuildingConfig, GetBuildingLevelConfig and GetMaxLevel, or by race and role
 * through GetBuildingKind and GetBuildingKinds. GetBuildingLevelConfig hands a kind's config to
 * MakeLevel for one level.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every building kind: its role for its race, hit points, costs, upgrades and income by level.
/// Wood comes from the wood generator and crystals from the crystal generator; defence towers
/// shoot. The campaigns' extra buildings (role None) are never picked by role.
/// </summary>
public static class BuildingsSetup
{
    public static Dictionary<BuildingKind, BuildingConfig> Buildings = new Dictionary<BuildingKind, BuildingConfig>();

    static BuildingsSetup() {
        Add(Main(BuildingKind.HumanMain, Race.Human));
        Add(Wood(BuildingKind.Lumbermill, Race.Human));
        Add(Crystal(BuildingKind.CrystalMine, Race.Human));
        Add(Tower(BuildingKind.Bastion, Race.Human, SpellKind.CannonShot));
        Add(Rally(BuildingKind.Boiler, Race.Human));

        Add(Main(BuildingKind.NatureMain, Race.Nature));
        Add(Wood(BuildingKind.BloomingWood, Race.Nature));
        Add(Crystal(BuildingKind.CrystalTemple, Race.Nature));
        Add(Tower(BuildingKind.PredatorFlower, Race.Nature, SpellKind.TreeAttack));
        Add(Rally(BuildingKind.ElfCamp, Race.Nature));
        // Built by Make alone, these keep its defaults: no construction cost and no income.
        Add(Make(BuildingKind.ElfCaveHut, Race.Nature, BuildingRole.None, 5, 1200, 10));
        Add(Make(BuildingKind.ElvenGates, Race.Nature, BuildingRole.None, 5, 1200, 10));

        Add(Main(BuildingKind.InvadersMain, Race.Aliens));
        Add(Wood(BuildingKind.WoodPowerStation, Race.Aliens));
        Add(Crystal(BuildingKind.PrismaticEnergiser, Race.Aliens));
        Add(Tower(BuildingKind.PrismaticTower, Race.Aliens, SpellKind.AlienGunShot));
        Add(Rally(BuildingKind.WarpGate, Race.Aliens));
        Add(Make(BuildingKind.SolarPowerStation, Race.Aliens, BuildingRole.None, 5, 1000, 10));

        // The neutral Cage has max level 1 and armor 0.
        Add(Make(BuildingKind.Cage, Race.Neutral, BuildingRole.None, 1, 1500, 0));
    }

    /// <summary>
    /// Logs and answers null for a kind without a config.
    /// </summary>
    public static BuildingConfig GetBuildingConfig(BuildingKind buildingKind) {
        BuildingConfig config;
        if (Buildings.TryGetValue(buildingKind, out config)) {
            return config;
        }
        Debug.LogError("Cannot find building " + buildingKind + " config");
        return null;
    }

    /// <summary>
    /// Returns null for an unknown kind, after GetBuildingConfig has logged it.
    /// </summary>
    public static BuildingLevelConfig GetBuildingLevelConfig(BuildingKind buildingKind, int level) {
        var config = GetBuildingConfig(buildingKind);
        return config == null ? null : config.MakeLevel(level);
    }

    /// <summary>
    /// The race's building of this role, or None.
    /// </summary>
    public static BuildingKind GetBuildingKind(Race race, BuildingRole role) {
        // None is answered at once, because every extra building carries role None and any of them
        // would otherwise match.
        if (role == BuildingRole.None) {
            return BuildingKind.None;
        }
        // The first match in dictionary order wins; the constructor gives each race one building
        // per role.
        foreach (var config in Buildings.Values) {
            if (config.BuildingRole == role && config.UnitConfig.Race == race) {
                return config.BuildingKind;
            }
        }
        return BuildingKind.None;
    }

    /// <summary>
    /// Falls back to 1 for an unknown kind.
    /// </summary>
    public static int GetMaxLevel(BuildingKind buildingKind) {
        // Unlike GetBuildingConfig, an unknown kind here is not logged.
        BuildingConfig config;
        return Buildings.TryGetValue(buildingKind, out config) ? config.MaxLevel : 1;
    }

    /// <summary>
    /// The race's buildings that have a role.
    /// </summary>
    internal static IEnumerable<BuildingKind> GetBuildingKinds(Race race) {
        // Lazy: the loop runs only as the caller enumerates.
        foreach (var config in Buildings.Values) {
            if (config.UnitConfig.Race == race && config.BuildingRole != BuildingRole.None) {
                yield return config.BuildingKind;
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each kind may appear only once in the
    /// constructor.
    /// </summary>
    private static void Add(BuildingConfig config) {
        Buildings.Add(config.BuildingKind, config);
    }

    private static BuildingConfig Main(BuildingKind kind, Race race) {
        // The main building has max level 4, 5000 HP and 40 armor. It produces wood only, and its
        // upgrades cost more and take longer than Make's defaults.
        var config = Make(kind, race, BuildingRole.Main, 4, 5000, 40);
        // |= keeps the Ground and Building categories that Make set.
        config.UnitConfig.Category |= UnitCategory.MainBuilding;
        config.UnitConfig.HalfWidth = 2;
        config.ResourceGenerationSpeed = new GameResourcesLevel(new lfloat(20, 10), 0);
        config.UpgradeIngameCost = new GameResourcesLevel(new lfloat(200, 200), new lfloat(50, 50));
        config.UpgradeTime = new lfloat(20, 10);
        return config;
    }

    private static BuildingConfig Wood(BuildingKind kind, Race race) {
        var config = Make(kind, race, BuildingRole.WoodGenerator, 5, 1000, 10);
        config.ConstructionCost = new GameResources(100, 0);
        config.ResourceGenerationSpeed = new GameResourcesLevel(new lfloat(60, 20), 0);
        return config;
    }

    private static BuildingConfig Crystal(BuildingKind kind, Race race) {
        var config = Make(kind, race, BuildingRole.CrystalGenerator, 5, 1000, 10);
        config.ConstructionCost = new GameResources(150, 0);
        // Crystal generators produce crystals and no wood.
        config.ResourceGenerationSpeed = new GameResourcesLevel(0, new lfloat(30, 10));
        return config;
    }

    private static BuildingConfig Tower(BuildingKind kind, Race race, SpellKind attack) {
        var config = Make(kind, race, BuildingRole.DefenseTower, 5, 1500, 20);
        config.ConstructionCost = new GameResources(150, 50);
        // The tower's only spell, which Shoot in Building casts once the tower is working.
        config.SpellConfig.Add(MonstersSetup.Attack(attack, race, 40, 8, 1.5f, UnitCategory.None));
        return config;
    }

    private static BuildingConfig Rally(BuildingKind kind, Race race) {
        var config = Make(kind, race, BuildingRole.RallyPoint, 5, 1200, 10);
        config.ConstructionCost = new GameResources(100, 50);
        return config;
    }

    private static BuildingConfig Make(BuildingKind kind, Race race, BuildingRole role, int maxLevel, float hp, float armor) {
        // Shared defaults: a 10-second construction, free to build, no income and no requirements.
        // MaxHP pairs hp with hp / 5; for example, 1500 gives new lfloat(1500, 300).
        return new BuildingConfig {
            BuildingKind = kind,
            BuildingRole = role,
            MaxLevel = maxLevel,
            ConstructionTime = 10,
            ConstructionCost = new GameResources(),
            UpgradeIngameCost = new GameResourcesLevel(new lfloat(100, 100), new lfloat(0, 25)),
            UpgradeTime = new lfloat(10, 5),
            ResourceGenerationSpeed = new GameResourcesLevel(),
            Reqs = new Requirements(),
            UnitConfig = new UnitConfig {
                Race = race,
                MaxHP = new lfloat(hp, hp / 5),
                Armor = armor,
                VisionRange = 10,
                HalfWidth = 1.5f,
                Mass = 100000,
                PunchResistance = 99999,
                Category = UnitCategory.Ground | UnitCategory.Building,
                HealthBarOffset = new Vector3(0, 4, 0),
                HealthBarSizeScale = 2,
            },
        };
    }
}
