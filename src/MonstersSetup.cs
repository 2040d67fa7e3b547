/*
 * Fills a static table from unit kind to config once, in the static constructor, before any member
 * is first used. A hero gets a bare hero config with only its kind and race set. Each table row is
 * kept as a maker that builds the config at a given strength: it is used once at strength 1 for
 * the row's own kind, and again by Variant for scaled kinds. Make derives vision, aggro, mass,
 * costs, health bar height and damage effect from the row, and Attack turns the row's attack into
 * the unit's default spell. Lookups answer null, 1 or 0 for missing kinds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every unit kind the campaigns, waves, skirmish and scenarios spawn: its hit points, armour,
/// speed, size, cost and attack. Small and boss kinds are their base unit at half and four times
/// the strength.
/// </summary>
public static class MonstersSetup
{
    /// <summary>
    /// Only the static constructor fills this table, and Add throws on a duplicate kind, so each
    /// kind may appear only once.
    /// </summary>
    public static Dictionary<MonsterKind, MonsterConfig> Monsters = new Dictionary<MonsterKind, MonsterConfig>();

    // Makes a unit of the table under another kind at a scaled strength, for its variants.
    private static readonly Dictionary<MonsterKind, Func<MonsterKind, float, MonsterConfig>> makers =
        new Dictionary<MonsterKind, Func<MonsterKind, float, MonsterConfig>>();

    /// <summary>
    /// These are combined flags. Make tests Mechanical to choose sparks and Flying to choose melee,
    /// so Air units spark and their short attacks still reach flying targets, while Wood units
    /// count as Biological.
    /// </summary>
    private const UnitCategory Bio = UnitCategory.Ground | UnitCategory.Biological;
    private const UnitCategory Mech = UnitCategory.Ground | UnitCategory.Mechanical;
    private const UnitCategory Air = UnitCategory.Flying | UnitCategory.Mechanical;
    private const UnitCategory AirBio = UnitCategory.Flying | UnitCategory.Biological;
    private const UnitCategory Wood = UnitCategory.Ground | UnitCategory.Wooden | UnitCategory.Biological;

    /// <summary>
    /// Order matters here: each base kind must be registered by Unit before a Variant line reads
    /// its maker, otherwise the lookup throws while the type is being initialized.
    /// </summary>
    static MonstersSetup() {
        Hero(MonsterKind.SteamHero, Race.Human);
        Hero(MonsterKind.SteamHeroEnemy, Race.Human);
        Hero(MonsterKind.Elf, Race.Nature);
        Hero(MonsterKind.Atara, Race.Nature);
        Hero(MonsterKind.AlienHero, Race.Aliens);
        Hero(MonsterKind.AlienHeroEnemy, Race.Aliens);

        //   kind                         race          category  hp    armor dmg range cooldown speed width wood crystal attack
        Unit(MonsterKind.RevoGirl,        Race.Human,  Bio,      120,  0,   12,  6,   1,       2.5f, 0.3f, 50,  0,   SpellKind.DefaultRangedAttack);
        // A ground row with range 2 or less gets a melee attack that excludes flying targets.
        // Hammer at range 1.5 becomes melee with a 45 degree fire angle, while RevoGirl at range 6
        // is ranged with 10 degrees.
        Unit(MonsterKind.Hammer,          Race.Human,  Bio,      180,  5,   15,  1.5f, 1,      2.5f, 0.4f, 60,  0,   SpellKind.HammerHitHigh);
        Unit(MonsterKind.SawMachine,      Race.Human,  Mech,     300,  10,  25,  1.5f, 1,      2.5f, 0.6f, 100, 25,  SpellKind.DefaultMeleeAttack);
        Unit(MonsterKind.SteamoCopter,    Race.Human,  Air,      220,  5,   20,  6,   1,       3,    0.6f, 100, 25,  SpellKind.CopterShot);
        Unit(MonsterKind.Cannon,          Race.Human,  Mech,     300,  5,   50,  10,  2.5f,    1.5f, 0.6f, 150, 50,  SpellKind.CannonShot);
        Unit(MonsterKind.SteamTank,       Race.Human,  Mech,     600,  20,  40,  7,   1.5f,    2,    0.9f, 150, 50,  SpellKind.TankShot);
        Unit(MonsterKind.Airship,         Race.Human,  Air,      900,  15,  70,  7,   2,       1.5f, 1.2f, 250, 100, SpellKind.AirShipShot);

        Unit(MonsterKind.ElfArcher,       Race.Nature, Bio,      110,  0,   12,  7,   1,       2.5f, 0.3f, 50,  0,   SpellKind.ArcherAttack);
        Unit(MonsterKind.Scorpion,        Race.Nature, Bio,      180,  5,   15,  1.5f, 1,      2.5f, 0.4f, 60,  0,   SpellKind.DefaultMeleeAttack);
        Unit(MonsterKind.GiantAnt,        Race.Nature, Bio,      250,  5,   20,  1.5f, 1,      3,    0.5f, 100, 25,  SpellKind.GiantAntPoison);
        Unit(MonsterKind.Mastadont,       Race.Nature, Bio,      500,  15,  30,  1.5f, 1.5f,   2,    0.9f, 100, 25,  SpellKind.Charge);
        Unit(MonsterKind.Eagle,           Race.Nature, AirBio,   220,  0,   20,  5,   1,       3,    0.5f, 150, 50,  SpellKind.EagleAttack);
        Unit(MonsterKind.Ent,             Race.Nature, Wood,     700,  20,  40,  2,   2,       1.5f, 1,    150, 50,  SpellKind.TreeAttack);
        Unit(MonsterKind.Druid,           Race.Nature, Bio,      300,  5,   30,  7,   1.5f,    2,    0.4f, 250, 100, SpellKind.DefaultRangedAttack);
        Unit(MonsterKind.Dragon,          Race.Nature, AirBio,   1000, 15,  70,  6,   2,       2,    1.3f, 250, 100, SpellKind.FireWindGround);

        Unit(MonsterKind.AlienWithGun,    Race.Aliens, Mech,     120,  0,   12,  6,   1,       2.5f, 0.3f, 50,  0,   SpellKind.AlienGunShot);
        Unit(MonsterKind.WalkingMine,     Race.Aliens, Mech,     80,   0,   60,  1.5f, 3,      3,    0.3f, 60,  0,   SpellKind.MineExplode);
        Unit(MonsterKind.Interceptor,     Race.Aliens, Air,      220,  5,   20,  6,   1,       3,    0.6f, 100, 25,  SpellKind.DefaultRangedAttack);
        Unit(MonsterKind.DeathBall,       Race.Aliens, Mech,     300,  10,  25,  1.5f, 1,      2.5f, 0.6f, 100, 25,  SpellKind.DeathBallAttack);
        Unit(MonsterKind.Disenergizer,    Race.Aliens, Mech,     350,  10,  35,  8,   1.5f,    2,    0.6f, 150, 50,  SpellKind.DisenergizerShot);
        Unit(MonsterKind.MindController,  Race.Aliens, Mech,     400,  10,  30,  7,   1.5f,    2,    0.6f, 150, 50,  SpellKind.DefaultRangedAttack);
        Unit(MonsterKind.Ufo,             Race.Aliens, Air,      900,  15,  70,  7,   2,       1.5f, 1.2f, 250, 100, SpellKind.DefaultRangedAttack);

        // Units that spells and scenarios bring onto the field.
        Unit(MonsterKind.LightningBall,   Race.Nature, AirBio,   100,  0,   20,  4,   0.5f,    3,    0.3f, 0,   0,   SpellKind.BallLightningShot);
        Unit(MonsterKind.Tornado,         Race.Nature, Bio,      500,  0,   20,  2,   0.5f,    2,    0.8f, 0,   0,   SpellKind.TornadoAttack);
        // Rows with SpellKind.None, such as this one and WallPlant, get no attack spell in Make.
        Unit(MonsterKind.EnergyWall,      Race.Aliens, Mech,     800,  20,  0,   0,   0,       1,    1,    0,   0,   SpellKind.None);
        Unit(MonsterKind.RootTrap,        Race.Nature, Wood,     200,  10,  10,  1.5f, 1,      0,    0.5f, 0,   0,   SpellKind.DefaultMeleeAttack);
        Unit(MonsterKind.WallPlant,       Race.Nature, Wood,     800,  20,  0,   0,   0,       0,    1,    0,   0,   SpellKind.None);

        // Each variant copies its base row and scales its hit points, armour and damage.
        // CannonSmall ends up with 150 hit points, 2.5 armour and 25 damage, and SawMachineCrystal
        // at scale 1 has SawMachine's numbers under another kind.
        Variant(MonsterKind.RevoGirlSmall, MonsterKind.RevoGirl, 0.5f);
        Variant(MonsterKind.CannonSmall, MonsterKind.Cannon, 0.5f);
        // CannonBoss ends up with 1200 hit points, 20 armour and 200 damage.
        Variant(MonsterKind.CannonBoss, MonsterKind.Cannon, 4);
        Variant(MonsterKind.SawMachineSmall, MonsterKind.SawMachine, 0.5f);
        Variant(MonsterKind.SawMachineBoss, MonsterKind.SawMachine, 4);
        Variant(MonsterKind.SawMachineCrystal, MonsterKind.SawMachine, 1);
        Variant(MonsterKind.SteamTankSmall, MonsterKind.SteamTank, 0.5f);
        Variant(MonsterKind.SteamTankBoss, MonsterKind.SteamTank, 4);
        Variant(MonsterKind.SteamoCopterBoss, MonsterKind.SteamoCopter, 4);
        Variant(MonsterKind.HammerBoss, MonsterKind.Hammer, 4);
        Variant(MonsterKind.MastadontSmall, MonsterKind.Mastadont, 0.5f);
        Variant(MonsterKind.MastadontBoss, MonsterKind.Mastadont, 4);
        Variant(MonsterKind.GiantAntSmall, MonsterKind.GiantAnt, 0.5f);
        Variant(MonsterKind.ScorpionSmall, MonsterKind.Scorpion, 0.5f);
        Variant(MonsterKind.ScorpionBoss, MonsterKind.Scorpion, 4);
        Variant(MonsterKind.ElfArcherBoss, MonsterKind.ElfArcher, 4);
        Variant(MonsterKind.EagleSmall, MonsterKind.Eagle, 0.5f);
        Variant(MonsterKind.EagleBoss, MonsterKind.Eagle, 4);
        Variant(MonsterKind.EntSmall, MonsterKind.Ent, 0.5f);
        Variant(MonsterKind.EntBoss, MonsterKind.Ent, 4);
    }

    /// <summary>
    /// Logs and answers null for a kind without a config. There is one table, so
    /// greaterDefGreaterGrowth picks nothing else.
    /// </summary>
    public static MonsterConfig GetMonsterConfig(MonsterKind monsterKind, bool greaterDefGreaterGrowth = false) {
        MonsterConfig config;
        if (Monsters.TryGetValue(monsterKind, out config)) {
            return config;
        }
        Debug.LogError("Cannot find monster " + monsterKind + " config");
        return null;
    }

    public static MonsterLevelConfig GetMonsterLevelConfig(MonsterKind monsterKind, int level) {
        // Passes true for greaterDefGreaterGrowth and hands on null when the kind is missing, so
        // MakeLevel only runs on a config that was found.
        var config = GetMonsterConfig(monsterKind, true);
        return config == null ? null : config.MakeLevel(level);
    }

    /// <summary>
    /// Falls back to 1 for an unknown kind.
    /// </summary>
    public static int GetMaxLevel(MonsterKind monsterKind) {
        MonsterConfig config;
        return Monsters.TryGetValue(monsterKind, out config) ? config.MaxLevel : 1;
    }

    /// <summary>
    /// Gold to raise the unit to this level: GoldSetup's table, 0 for a kind it lacks, never below 0.
    /// </summary>
    public static int GetMonsterUpgradeCost(MonsterKind monsterKind, int level) {
        lfloat cost;
        if (GoldSetup.MonsterUpgradeCost.TryGetValue(monsterKind, out cost)) {
            return Mathf.Max(0, cost.GetIntValue(level));
        }
        return 0;
    }

    /// <summary>
    /// A unit's or tower's default attack on enemies; melee when its range is short. Ground melee
    /// can't reach flying units.
    /// </summary>
    internal static SpellConfig Attack(SpellKind kind, Race race, float damage, float range, float cooldown, UnitCategory exclude) {
        // Range 2 counts as melee, so Ent's range of 2 is melee and Eagle's range of 5 is ranged.
        // The category to exclude is chosen by the caller, not here.
        var melee = range <= 2;
        var attack = new SpellConfig {
            SpellKind = kind,
            Race = race,
            Kind = SpellTarget.OnEnemy,
            DefaultAttack = true,
            Automatic = true,
            SpellRange = melee ? SpellRange.Melee : SpellRange.Ranged,
            MaxFireAngle = melee ? 45 : 10,
            AttackDamage = damage,
            AttackRange = range,
            CooldownDelay = cooldown,
            DamageEffects = DamageEffect.Blood,
            Reqs = new Requirements(),
        };
        // UnitCategory.None means nothing is excluded; any other value is added to the spell's
        // ExcludeCategory.
        if (exclude != UnitCategory.None) {
            attack.ExcludeCategory.Add(exclude);
        }
        return attack;
    }

    private static void Hero(MonsterKind kind, Race race) {
        // Only the kind and race are set here; everything else is whatever AbstractSteamHero
        // starts with.
        var hero = new AbstractSteamHero { MonsterKind = kind };
        hero.UnitConfig.Race = race;
        Monsters.Add(kind, hero);
    }

    private static void Unit(MonsterKind kind, Race race, UnitCategory category, float hp, float armor, float damage,
        float range, float cooldown, float speed, float halfWidth, int wood, int crystal, SpellKind attack) {
        // The closure captures this row, so a later call with another kind and scale rebuilds it.
        // The scale multiplies hit points, armour and damage only.
        makers[kind] = (newKind, scale) => Make(newKind, race, category, hp * scale, armor * scale, damage * scale,
            range, cooldown, speed, halfWidth, wood, crystal, attack);
        // The row's own kind is built at scale 1, and makers keeps the closure for Variant.
        Monsters.Add(kind, makers[kind](kind, 1));
    }

    private static MonsterConfig Make(MonsterKind kind, Race race, UnitCategory category, float hp, float armor, float damage,
        float range, float cooldown, float speed, float halfWidth, int wood, int crystal, SpellKind attack) {
        // Values derived from the row: vision is range plus 2 but at least 8, front aggro is range
        // plus 1 but at least 6, mass is 100 per unit of half width, research cost is twice the
        // buy cost, and the health bar sits at 1 plus twice the half width. Mechanical units show
        // sparks and all others show blood. For Cannon (range 10, half width 0.6, 150 wood, 50
        // crystal) this gives vision 12, aggro 11, mass 60, a research cost of 300 wood and 100
        // crystal, and a health bar at 2.2.
        var config = new MonsterConfig {
            MonsterKind = kind,
            BuyCost = new GameResources(wood, crystal),
            ResearchCost = new GameResources(wood * 2, crystal * 2),
            BuildTime = 3,
            BuildCooldown = 3,
            Reqs = new Requirements(),
            UnitConfig = new UnitConfig {
                Race = race,
                Category = category,
                MaxHP = hp,
                Armor = armor,
                Speed = speed,
                VisionRange = Mathf.Max(8, range + 2),
                HalfWidth = halfWidth,
                Mass = 100 * halfWidth,
                PunchResistance = 1,
                AggroRangeFront = Mathf.Max(6, range + 1),
                AggroRangeBack = 4,
                AggroTime = 1,
                AggroMemory = 3,
                ResearchTime = 10,
                DamageEffects = (category & UnitCategory.Mechanical) != 0 ? DamageEffect.Sparks : DamageEffect.Blood,
                HealthBarOffset = new Vector3(0, 1 + halfWidth * 2, 0),
            },
        };
        if (attack != SpellKind.None) {
            // Melee here also requires a ground unit, so a flying unit's short attack keeps flying
            // targets, while a ground unit with range 2 or less cannot hit flying units.
            var melee = range <= 2 && (category & UnitCategory.Flying) == 0;
            config.SpellConfig.Add(Attack(attack, race, damage, range, cooldown, melee ? UnitCategory.Flying : UnitCategory.None));
        }
        return config;
    }

    /// <summary>
    /// The unit of another kind with its hit points, armour and damage scaled; cost and size stay.
    /// </summary>
    private static void Variant(MonsterKind kind, MonsterKind baseKind, float scale) {
        // makers[baseKind] throws when the base kind was never passed to Unit, and Monsters.Add
        // throws if the variant kind is already present.
        Monsters.Add(kind, makers[baseKind](kind, scale));
    }
}
