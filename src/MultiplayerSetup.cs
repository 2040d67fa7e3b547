using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a side gets in skirmish and multiplayer (hero, units, spells and buildings of its race,
/// starting resources) and the maps of each kind of game.
/// </summary>
public static class MultiplayerSetup
{
    public static Dictionary<MultiplayerKind, string[]> ScenesSets = new Dictionary<MultiplayerKind, string[]> {
        { MultiplayerKind.Skirmish, new[] { "skirmish1" } },
        { MultiplayerKind.Deathmatch, new[] { "skirmish1" } },
        { MultiplayerKind.QuickPlay, new[] { "skirmish1" } },
        { MultiplayerKind.DuelHuman, new[] { "skirmish1" } },
        { MultiplayerKind.DuelNature, new[] { "skirmish1" } },
    };

    public static Dictionary<Race, MonsterKind> HeroMonster = new Dictionary<Race, MonsterKind> {
        { Race.Human, MonsterKind.SteamHero },
        { Race.Nature, MonsterKind.Elf },
        { Race.Aliens, MonsterKind.AlienHero },
    };

    /// <summary>
    /// The opponent's hero, so both sides of the same race don't field the same hero.
    /// </summary>
    public static Dictionary<Race, MonsterKind> HeroMonsterEnemy = new Dictionary<Race, MonsterKind> {
        { Race.Human, MonsterKind.SteamHeroEnemy },
        { Race.Nature, MonsterKind.Atara },
        { Race.Aliens, MonsterKind.AlienHeroEnemy },
    };

    public static GameResources InitialResources = new GameResources(250, 0);

    /// <summary>
    /// The default attack each race researches at the start.
    /// </summary>
    public static Dictionary<Race, List<SpellKind>> InitialSpells = new Dictionary<Race, List<SpellKind>> {
        { Race.Human, new List<SpellKind> { SpellKind.SteamShot, SpellKind.SteamReload } },
        { Race.Nature, new List<SpellKind> { SpellKind.Lightning } },
        { Race.Aliens, new List<SpellKind> { SpellKind.AlienShot } },
    };

    public static Dictionary<Race, Dictionary<SpellKind, int>> AllowedSpells = new Dictionary<Race, Dictionary<SpellKind, int>>();
    public static Dictionary<Race, Dictionary<MonsterKind, int>> AllowedMobs = new Dictionary<Race, Dictionary<MonsterKind, int>>();
    public static Dictionary<Race, Dictionary<BuildingKind, int>> AllowedBuildings = new Dictionary<Race, Dictionary<BuildingKind, int>>();

    /// <summary>
    /// Every race may use all of its tiers' units and spells at level 1, and its buildings up to
    /// their top level (the main building's levels are the tiers).
    /// </summary>
    static MultiplayerSetup() {
        foreach (var race in HeroMonster.Keys) {
            var spells = new Dictionary<SpellKind, int>();
            foreach (var spell in InitialSpells[race]) spells[spell] = 1;
            foreach (var spell in TiersSetup.GetSpells(race, int.MaxValue)) spells[spell] = 1;
            AllowedSpells.Add(race, spells);

            var mobs = new Dictionary<MonsterKind, int>();
            foreach (var mob in TiersSetup.GetMonsters(race, int.MaxValue)) mobs[mob] = 1;
            AllowedMobs.Add(race, mobs);

            var buildings = new Dictionary<BuildingKind, int>();
            foreach (var building in BuildingsSetup.GetBuildingKinds(race)) buildings[building] = BuildingsSetup.GetMaxLevel(building);
            AllowedBuildings.Add(race, buildings);
        }
    }

    public static Race GetRandomRace() {
        var races = GlobalSetup.AllowedRaces;
        return races.Count == 0 ? Race.Human : races[Random.Range(0, races.Count)];
    }

    public static string GetRandomScene(MultiplayerKind kind) {
        string[] scenes;
        if (!ScenesSets.TryGetValue(kind, out scenes) || scenes.Length == 0) {
            scenes = ScenesSets[MultiplayerKind.Skirmish];
        }
        return scenes[Random.Range(0, scenes.Length)];
    }
}
