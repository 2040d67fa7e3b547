/*
 * Lists, for each race and for tiers 1 to 4, which unit kinds and spell kinds exist, and answers
 * two questions from these tables: which kinds a given tier reaches, and which tier a given kind
 * sits in. GetMonsters and GetSpells collect every tier list whose key is at most maxTier through
 * Upto. GetMonsterTier and GetSpellTier scan for the first list that holds the kind through
 * TierOf. The tables are public, static and writable, so a change to any of them changes every
 * later answer. The two Additional tables use tier key 5, one past the four real tiers.
 */
using System.Collections.Generic;

/// <summary>
/// Each race's units and hero spells by tier (1 to 4), and the extra spell buttons beside the tier
/// columns. A side may build and research what its current tier reaches.
/// </summary>
public static class TiersSetup
{
    /// <summary>
    /// Maps race to tier number to unit kinds. For example, GetMonsters(Human, 2) collects tiers 1
    /// and 2: RevoGirl, Hammer, SawMachine and SteamoCopter. Human and Aliens have a single unit at
    /// tier 4, while Nature has two there.
    /// </summary>
    public static Dictionary<Race, Dictionary<int, List<MonsterKind>>> Monsters = new Dictionary<Race, Dictionary<int, List<MonsterKind>>> {
        {
            Race.Human, new Dictionary<int, List<MonsterKind>> {
                { 1, new List<MonsterKind> { MonsterKind.RevoGirl, MonsterKind.Hammer } },
                { 2, new List<MonsterKind> { MonsterKind.SawMachine, MonsterKind.SteamoCopter } },
                { 3, new List<MonsterKind> { MonsterKind.Cannon, MonsterKind.SteamTank } },
                { 4, new List<MonsterKind> { MonsterKind.Airship } },
            }
        },
        {
            Race.Nature, new Dictionary<int, List<MonsterKind>> {
                { 1, new List<MonsterKind> { MonsterKind.ElfArcher, MonsterKind.Scorpion } },
                { 2, new List<MonsterKind> { MonsterKind.GiantAnt, MonsterKind.Mastadont } },
                { 3, new List<MonsterKind> { MonsterKind.Eagle, MonsterKind.Ent } },
                { 4, new List<MonsterKind> { MonsterKind.Druid, MonsterKind.Dragon } },
            }
        },
        {
            Race.Aliens, new Dictionary<int, List<MonsterKind>> {
                { 1, new List<MonsterKind> { MonsterKind.AlienWithGun, MonsterKind.WalkingMine } },
                { 2, new List<MonsterKind> { MonsterKind.Interceptor, MonsterKind.DeathBall } },
                { 3, new List<MonsterKind> { MonsterKind.Disenergizer, MonsterKind.MindController } },
                { 4, new List<MonsterKind> { MonsterKind.Ufo } },
            }
        },
    };

    /// <summary>
    /// Has the same shape as Monsters, with hero spells in place of units. Nature's tier 4 holds
    /// two spells (Earthquake, VolcanoEruption), while Human and Aliens hold one each.
    /// </summary>
    public static Dictionary<Race, Dictionary<int, List<SpellKind>>> Spells = new Dictionary<Race, Dictionary<int, List<SpellKind>>> {
        {
            Race.Human, new Dictionary<int, List<SpellKind>> {
                { 1, new List<SpellKind> { SpellKind.SteamShot, SpellKind.JetPack } },
                { 2, new List<SpellKind> { SpellKind.Grenade, SpellKind.SmokeGrenade } },
                { 3, new List<SpellKind> { SpellKind.FlameThrower, SpellKind.Follow } },
                { 4, new List<SpellKind> { SpellKind.CallTheBomb } },
            }
        },
        {
            Race.Nature, new Dictionary<int, List<SpellKind>> {
                { 1, new List<SpellKind> { SpellKind.Lightning, SpellKind.GlobalLightning } },
                { 2, new List<SpellKind> { SpellKind.ChainLightning, SpellKind.BallLightning } },
                { 3, new List<SpellKind> { SpellKind.Tornado, SpellKind.Blizzard } },
                { 4, new List<SpellKind> { SpellKind.Earthquake, SpellKind.VolcanoEruption } },
            }
        },
        {
            Race.Aliens, new Dictionary<int, List<SpellKind>> {
                { 1, new List<SpellKind> { SpellKind.AlienShot, SpellKind.StealUnit } },
                { 2, new List<SpellKind> { SpellKind.InstantReinforcements, SpellKind.ReverseTeleportation } },
                { 3, new List<SpellKind> { SpellKind.EnergyWall, SpellKind.PoisonousSmoke } },
                { 4, new List<SpellKind> { SpellKind.OrbitalBombardment } },
            }
        },
    };

    /// <summary>
    /// Extra left-hand spell buttons, under key 5 rather than 1 to 4. Aliens maps to an empty
    /// dictionary, so it has no entry to show, while Human and Nature each get Healing.
    /// </summary>
    public static Dictionary<Race, Dictionary<int, List<SpellKind>>> AdditionalSpellsLeft = new Dictionary<Race, Dictionary<int, List<SpellKind>>> {
        { Race.Human, new Dictionary<int, List<SpellKind>> { { 5, new List<SpellKind> { SpellKind.Healing } } } },
        { Race.Nature, new Dictionary<int, List<SpellKind>> { { 5, new List<SpellKind> { SpellKind.Healing } } } },
        { Race.Aliens, new Dictionary<int, List<SpellKind>>() },
    };

    /// <summary>
    /// Extra right-hand spell buttons. Only Human has one (UltimateShot); the other races map to
    /// empty dictionaries.
    /// </summary>
    public static Dictionary<Race, Dictionary<int, List<SpellKind>>> AdditionalSpellsRight = new Dictionary<Race, Dictionary<int, List<SpellKind>>> {
        { Race.Human, new Dictionary<int, List<SpellKind>> { { 5, new List<SpellKind> { SpellKind.UltimateShot } } } },
        { Race.Nature, new Dictionary<int, List<SpellKind>>() },
        { Race.Aliens, new Dictionary<int, List<SpellKind>>() },
    };

    /// <summary>
    /// The race's units of the tiers up to maxTier, lowest tier first.
    /// </summary>
    public static IEnumerable<MonsterKind> GetMonsters(Race race, int maxTier) {
        // Returns a fresh list each call. A maxTier of 0 or less, or a race missing from the
        // table, gives an empty result rather than an error.
        return Upto(Monsters, race, maxTier);
    }

    /// <summary>
    /// All the race's units, in the comparer's order.
    /// </summary>
    public static IEnumerable<MonsterKind> GetMonsters(Race race, IComparer<MonsterKind> order) {
        // Passing int.MaxValue lets every tier through, so the result holds all of the race's
        // units. Upto builds a new list, so the Sort that follows reorders only that copy and
        // leaves the table as it is.
        var result = Upto(Monsters, race, int.MaxValue);
        result.Sort(order);
        return result;
    }

    /// <summary>
    /// Works like GetMonsters with a tier limit, but reads Spells. For example, GetSpells(Aliens,
    /// 1) gives AlienShot and StealUnit.
    /// </summary>
    public static IEnumerable<SpellKind> GetSpells(Race race, int maxTier) {
        return Upto(Spells, race, maxTier);
    }

    /// <summary>
    /// Tier of a unit of the race; one not in its tiers is out of reach (int.MaxValue).
    /// </summary>
    public static int GetMonsterTier(Race race, MonsterKind monsterKind) {
        // For example, GetMonsterTier(Human, Ent) gives int.MaxValue, because Ent is listed only
        // under Nature. A tier check of the form tier <= maxTier then fails for every real tier.
        return TierOf(Monsters, race, monsterKind);
    }

    /// <summary>
    /// Reads only Spells, never the Additional tables. Healing therefore gives int.MaxValue here,
    /// even though it appears under key 5 in AdditionalSpellsLeft.
    /// </summary>
    public static int GetSpellTier(Race race, SpellKind spellKind) {
        return TierOf(Spells, race, spellKind);
    }

    /// <summary>
    /// Shared by the unit and spell lookups. AddRange copies the kinds into the new list, so a
    /// caller that changes the result never changes the table. The order follows how the tier
    /// dictionary enumerates its entries.
    /// </summary>
    private static List<T> Upto<T>(Dictionary<Race, Dictionary<int, List<T>>> table, Race race, int maxTier) {
        var result = new List<T>();
        Dictionary<int, List<T>> tiers;
        // TryGetValue makes a race with no entry yield an empty list instead of throwing
        // KeyNotFoundException.
        if (table.TryGetValue(race, out tiers)) {
            foreach (var tier in tiers) {
                if (tier.Key <= maxTier) {
                    result.AddRange(tier.Value);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the key of the first tier list that holds the kind, using the default equality of T.
    /// If a kind were listed in two tiers, whichever tier the dictionary enumerates first would
    /// win.
    /// </summary>
    private static int TierOf<T>(Dictionary<Race, Dictionary<int, List<T>>> table, Race race, T kind) {
        Dictionary<int, List<T>> tiers;
        if (table.TryGetValue(race, out tiers)) {
            foreach (var tier in tiers) {
                if (tier.Value.Contains(kind)) {
                    return tier.Key;
                }
            }
        }
        // int.MaxValue marks a kind as out of reach: no tier the player can hold is greater than
        // or equal to it.
        return int.MaxValue;
    }
}
