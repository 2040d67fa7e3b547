/*
 * Holds hero progression tuning as static tables: the level cap, the starting skill level, the
 * skill thresholds needed to level up, the experience curve per level, experience paid per
 * campaign mission, the per-mission cap on kill experience, and experience per monster or building
 * kind. Nothing here computes anything; other code reads these fields and evaluates the lfloat,
 * nfloat and Curve values itself. Campaign tables hold Curve entries tagged with a
 * DifficultyLevel, while the kill tables map each kind to a plain number. All values are built
 * once, on first use of the class, and every reader shares the same instances.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static field initializers run in textual order the first time the class is touched, so any
/// throwing initializer makes the whole class unusable: a duplicate key in a dictionary initializer
/// makes Add throw, and that surfaces as a TypeInitializationException. The indexer throws
/// KeyNotFoundException for an absent key, and the campaign tables differ: DemoCampaign has a
/// mission reward but no drop limit, while Elfcamp has a drop limit but no mission reward. Kinds
/// such as Disenergizer, EnergyWall, SawMachineCrystal and the three main buildings are listed with
/// 0 rather than left out, so a lookup finds them.
/// </summary>
public static class ExpSetup
{
    #region Hero Level

    /// <summary>
    /// This is a mutable static int, not a const. Assigning to it at runtime changes the value for
    /// every reader, and callers in other assemblies read the current value instead of a
    /// compile-time copy.
    /// </summary>
    public static int MaxHeroLevel = 100;

    /// <summary>
    /// The int 0 becomes a pint through an implicit conversion, as it must for this assignment to
    /// compile. In MandatorySkillsForLevelup below, only SkillKind.Resistance has an entry, holding
    /// one Curve built from 1, 5, 1f and 0f. Other skill kinds have no entry, and how a reader
    /// treats a missing kind is decided outside this class.
    /// </summary>
    public static pint InitialSkillLevel = 0;

    /// <summary>
    /// Hero gets to next level, if and only if all skills are above these Curves
    /// </summary>
    public static Dictionary<SkillKind, nfloat> MandatorySkillsForLevelup = new Dictionary<SkillKind, nfloat>() {
        {
            SkillKind.Resistance,
            new nfloat()
            {
                new Curve(1, 5,
                1f,
                0f),
            }
        }
    };

    /// <summary>
    /// The collection initializer calls lfloat's Add for each Curve, so this value is the
    /// constructed base (0, 0, 350) plus one curve (0, 0, -350, 0f); what each argument means is
    /// defined by lfloat and Curve. In ExpRewardForMissionOnce, each campaign starts from (0, 0, 0)
    /// and adds one curve per difficulty over 1 to int.MaxValue. HumanCampaign adds a fifth Insane
    /// curve over 1 to 1 with 1000, and DemoCampaign's 1000000f converts implicitly. In
    /// ExpDropLimitPerMission, every campaign repeats the same four curves over 1 to 24: 2000
    /// first, then 1000, 1250, 1500 and 1750, rising by 250 per difficulty.
    /// </summary>
    public static lfloat ExpForLevel = new lfloat(
        0, 0, 350)
        {
            new Curve(0, 0,
                -350,
                0f
            )
        };

    #endregion

    #region Exp gained

    /// <summary>
    /// Exp on this campaign will earn this amount
    /// </summary>
    public static Dictionary<Campaign, lfloat> ExpRewardForMissionOnce = new Dictionary<Campaign, lfloat>
    {
        {
            Campaign.HumanCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, int.MaxValue,
                    0,
                    500
                ),
                new Curve(DifficultyLevel.Normal,
                    1, int.MaxValue,
                    0,
                    600
                ),
                new Curve(DifficultyLevel.Hard,
                    1, int.MaxValue,
                    0,
                    700
                ),
                new Curve(DifficultyLevel.Insane,
                    1, int.MaxValue,
                    0,
                    800
                ),
                new Curve(DifficultyLevel.Insane,
                    1, 1,
                    1000,
                    0
                )
            }
        },
        {
            Campaign.NatureCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, int.MaxValue,
                    500,
                    500
                ),
                new Curve(DifficultyLevel.Normal,
                    1, int.MaxValue,
                    600,
                    600
                ),
                new Curve(DifficultyLevel.Hard,
                    1, int.MaxValue,
                    700,
                    700
                ),
                new Curve(DifficultyLevel.Insane,
                    1, int.MaxValue,
                    800,
                    800
                )
            }
        },
        {
            Campaign.AliensCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, int.MaxValue,
                    0,
                    500
                ),
                new Curve(DifficultyLevel.Normal,
                    1, int.MaxValue,
                    0,
                    625
                ),
                new Curve(DifficultyLevel.Hard,
                    1, int.MaxValue,
                    0,
                    750
                ),
                new Curve(DifficultyLevel.Insane,
                    1, int.MaxValue,
                    0,
                    875
                )
            }
        },
        {
            Campaign.DemoCampaign, 1000000f
        }
    };

    /// <summary>
    /// Maximum amount of exp, the hero can gain via kills by this mission regardless of what the kills are worth
    /// </summary>
    public static Dictionary<Campaign, lfloat> ExpDropLimitPerMission = new Dictionary<Campaign, lfloat>
    {
        {
            Campaign.HumanCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, 24,
                    2000,
                    1000
                ),
                new Curve(DifficultyLevel.Normal,
                    1, 24,
                    2000,
                    1250
                ),
                new Curve(DifficultyLevel.Hard,
                    1, 24,
                    2000,
                    1500
                ),
                new Curve(DifficultyLevel.Insane,
                    1, 24,
                    2000,
                    1750
                )
            }
        },
        {
            Campaign.NatureCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, 24,
                    2000,
                    1000
                ),
                new Curve(DifficultyLevel.Normal,
                    1, 24,
                    2000,
                    1250
                ),
                new Curve(DifficultyLevel.Hard,
                    1, 24,
                    2000,
                    1500
                ),
                new Curve(DifficultyLevel.Insane,
                    1, 24,
                    2000,
                    1750
                )
            }
        },
        {
            Campaign.AliensCampaign, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, 24,
                    2000,
                    1000
                ),
                new Curve(DifficultyLevel.Normal,
                    1, 24,
                    2000,
                    1250
                ),
                new Curve(DifficultyLevel.Hard,
                    1, 24,
                    2000,
                    1500
                ),
                new Curve(DifficultyLevel.Insane,
                    1, 24,
                    2000,
                    1750
                )
            }
        },
        {
            Campaign.Elfcamp, new lfloat(0, 0, 0)
            {
                new Curve(DifficultyLevel.Easy,
                    1, 24,
                    2000,
                    1000
                ),
                new Curve(DifficultyLevel.Normal,
                    1, 24,
                    2000,
                    1250
                ),
                new Curve(DifficultyLevel.Hard,
                    1, 24,
                    2000,
                    1500
                ),
                new Curve(DifficultyLevel.Insane,
                    1, 24,
                    2000,
                    1750
                )
            }
        }
    };


    /// <summary>
    /// Amount of XP granted for killing a monster of this kind
    /// </summary>
    public static Dictionary<MonsterKind, lfloat> RewardForKillMonster =
        new Dictionary<MonsterKind, lfloat>()
        {
            // HumanCampaign Invaders
            { MonsterKind.SteamHero, 250},
            { MonsterKind.RevoGirl, 50},
            { MonsterKind.Hammer, 50},
            { MonsterKind.SawMachine, 150},
            { MonsterKind.SteamoCopter, 150},
            { MonsterKind.Cannon, 300},
            { MonsterKind.SteamTank, 500},
            { MonsterKind.Airship, 1500},
            // NatureCampaign Wood
            { MonsterKind.Elf, 250},
            { MonsterKind.ElfArcher, 50},
            { MonsterKind.Scorpion, 50},
            { MonsterKind.Mastadont, 150},
            { MonsterKind.Eagle, 150},
            { MonsterKind.Druid, 300},
            { MonsterKind.Ent, 500},
            { MonsterKind.Dragon, 1500},
            // AliensCampaign Alien
            { MonsterKind.AlienHero, 250},
            { MonsterKind.AlienHeroEnemy, 250},
            { MonsterKind.WalkingMine, 50},
            { MonsterKind.AlienWithGun, 50},
            { MonsterKind.Interceptor, 150},
            { MonsterKind.DeathBall, 150},
            { MonsterKind.Disenergizer, 0},
            { MonsterKind.MindController, 500},
            { MonsterKind.Ufo, 1500},
            { MonsterKind.WallPlant, 100},
            { MonsterKind.MastadontBoss, 5000},
            { MonsterKind.MastadontSmall, 50},
            { MonsterKind.ScorpionBoss, 1000},
            { MonsterKind.ScorpionSmall, 25},
            { MonsterKind.GiantAnt, 50},
            { MonsterKind.GiantAntSmall, 25},
            { MonsterKind.ElfArcherBoss, 300},
            { MonsterKind.EagleSmall, 100},
            { MonsterKind.EagleBoss, 500},
            { MonsterKind.EntSmall, 200},
            { MonsterKind.EntBoss, 5000},
            { MonsterKind.CannonSmall, 250},
            { MonsterKind.CannonBoss, 2000},
            { MonsterKind.EnergyWall, 0},
            { MonsterKind.SawMachineSmall, 50},
            { MonsterKind.SawMachineBoss, 2000},
            { MonsterKind.SawMachineCrystal, 0},
            { MonsterKind.SteamTankSmall, 250},
            { MonsterKind.SteamTankBoss, 2000},
            { MonsterKind.RevoGirlSmall, 10},
            { MonsterKind.SteamoCopterBoss, 1000},
            { MonsterKind.HammerBoss, 200},
            { MonsterKind.SteamHeroEnemy, 500},
            { MonsterKind.Atara, 500},
        };
    /// <summary>
    /// Amount of XP granted for a building of this kind
    /// </summary>
    public static Dictionary<BuildingKind, lfloat> RewardForKillBuilding =
            new Dictionary<BuildingKind, lfloat>()
        {
            { BuildingKind.HumanMain, 0},
            { BuildingKind.Lumbermill, 500},
            { BuildingKind.CrystalMine, 500},
            { BuildingKind.Boiler, 500},
            { BuildingKind.Bastion, 500},
            { BuildingKind.NatureMain, 0},
            { BuildingKind.BloomingWood, 500},
            { BuildingKind.CrystalTemple, 500},
            { BuildingKind.PredatorFlower, 500},
            { BuildingKind.ElfCamp, 500},

            { BuildingKind.InvadersMain, 0},
            { BuildingKind.WoodPowerStation, 500},
            { BuildingKind.PrismaticEnergiser, 500},
            { BuildingKind.PrismaticTower, 500},
            { BuildingKind.WarpGate, 500},
            { BuildingKind.Cage, 500},
        };

    #endregion
}
