/*
 * Holds the game's gold and drop tables as static dictionaries keyed by building, monster, spell
 * and campaign enums, all filled by the static constructor the first time any member of GoldSetup
 * is used. Values are lfloat objects, most carrying Curve entries, and DropConfig bundles three
 * GameResourcesLevel settings per monster or building. The only logic is the two unlock-cost
 * lookups, which read the upgrade tables, convert the entry with GetIntValue(1), and fall back to
 * a logged error and int.MaxValue when a kind has no entry. Every table is a public writable
 * field, so other code can replace or edit entries after setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static, so there is one shared copy of every table for the whole process, read by all callers
/// alike.
/// </summary>
public static class GoldSetup
{
	/// <summary>
	/// Assigned in the static constructor rather than here; as a plain int it is the only value in
	/// the class not held as an lfloat.
	/// </summary>
	public static int MedPackUseCost;

	/// <summary>
	/// Keyed by faction building; the three lfloat arguments follow one shape per faction,
	/// described in the constructor. No method in this class reads it.
	/// </summary>
	public static Dictionary<BuildingKind, lfloat> BuildingResearchUnlockCost;

	/// <summary>
	/// Also read by MonsterUnlockCost, so editing an entry here changes what that method returns as
	/// well.
	/// </summary>
	public static Dictionary<MonsterKind, lfloat> MonsterUpgradeCost;

	/// <summary>
	/// Also read by SpellUnlockCost, so editing an entry here changes what that method returns as
	/// well.
	/// </summary>
	public static Dictionary<SpellKind, lfloat> SpellUpgradeCost;

	/// <summary>
	/// The three campaign tables share one key set: the three campaigns with one Curve per
	/// DifficultyLevel, plus DemoCampaign with a single flat value.
	/// </summary>
	public static Dictionary<Campaign, lfloat> GoldRewardForMissionOnce;
	public static Dictionary<Campaign, lfloat> GoldRewardForMissionEveryWin;
	public static Dictionary<Campaign, lfloat> GoldDropLimitPerMission;

	/// <summary>
	/// A class, not a struct, so each dictionary value is a reference: changing a field of
	/// MonsterDrop[kind] in place is seen by every later reader of that entry.
	/// </summary>
	public class DropConfig
	{
		/// <summary>
		/// Each of the three fields starts as a fresh GameResourcesLevel, so an empty new
		/// DropConfig {} still has three non-null settings, and an object initializer replaces only
		/// the fields it names; RevoGirl, for instance, sets DropChance and DropAbsolute and keeps
		/// this default DropPercent.
		/// </summary>
		public GameResourcesLevel DropChance = new GameResourcesLevel();
		public GameResourcesLevel DropPercent = new GameResourcesLevel();
		public GameResourcesLevel DropAbsolute = new GameResourcesLevel();
	}
	/// <summary>
	/// Its key set differs from MonsterUpgradeCost: it includes kinds such as Elf, Tornado and the
	/// small and boss variants that have no upgrade price, so a kind present in one table is not
	/// guaranteed to be in the other.
	/// </summary>
	public static Dictionary<MonsterKind, DropConfig> MonsterDrop;
	/// <summary>
	/// Has exactly the same nineteen keys as BuildingResearchUnlockCost, most of them with the
	/// empty default config.
	/// </summary>
	public static Dictionary<BuildingKind, DropConfig> BuildingDrop;

	/// <summary>
	/// Looks up MonsterUpgradeCost, not a separate unlock table. MonsterKind values without an
	/// entry there (the small and boss variants) take the error path below.
	/// </summary>
	public static int MonsterUnlockCost(MonsterKind monster)
	{
		// Left at its default when the key is absent; it is used only on the success path.
		lfloat value;
		if (MonsterUpgradeCost.TryGetValue(monster, out value))
			return value.GetIntValue(1);

		// Logged to the Unity console instead of thrown, so a missing price does not stop the
		// caller.
		Debug.LogError("No GoldSetup.MonsterUpgradeCost for " + monster);
		// This value is the only sign of a missing entry a caller receives, and adding to it wraps
		// around in unchecked arithmetic.
		return int.MaxValue;
	}

	/// <summary>
	/// Same pattern as MonsterUnlockCost over SpellUpgradeCost: a found entry goes through
	/// GetIntValue(1), a missing one logs and gives int.MaxValue. Healing's entry comes from the
	/// literal 0, so it is found and does not take the error path.
	/// </summary>
	public static int SpellUnlockCost(SpellKind spell)
	{
		lfloat value;
		if (SpellUpgradeCost.TryGetValue(spell, out value))
			return value.GetIntValue(1);

		// The message names the spell kind so the missing key can be read straight from the log.
		Debug.LogError("No SpellUnlockCost[spell] for " + spell);
		return int.MaxValue;
	}

	/// <summary>
	/// The runtime runs this once, before the first use of any static member, and builds the tables
	/// in the order written. Collection initializers call Dictionary.Add, which throws on a
	/// repeated key; an exception here surfaces as TypeInitializationException and leaves GoldSetup
	/// unusable for the rest of the run, so one duplicated entry breaks every caller.
	/// </summary>
	static GoldSetup()
	{
		MedPackUseCost = 1;

		// Each faction region has the same shape: the main building at (0, 0, 0), then two steps
		// with a value only in the middle slot, then (5000, 5000, 0) and (10000, 5000, 0), with
		// the remaining buildings at zero. The invader region halves the middle value of the two
		// middle-only steps, 1000 and 5000 against 2000 and 10000.
		BuildingResearchUnlockCost = new Dictionary<BuildingKind, lfloat>()
		{
	#region  human

			{ BuildingKind.HumanMain,		        new lfloat(0, 0, 0) },
			{ BuildingKind.Lumbermill,		       new lfloat(0, 2000, 0) },
			{ BuildingKind.CrystalMine,		        new lfloat(0, 10000, 0) },
			{ BuildingKind.Boiler,		            new lfloat(5000, 5000, 0) },
			{ BuildingKind.Bastion,		            new lfloat(10000, 5000, 0) },
			{ BuildingKind.Cage,		            new lfloat(0, 0, 0) },

	#endregion

	#region  nature

			{ BuildingKind.NatureMain,		        new lfloat(0, 0, 0) },
			{ BuildingKind.BloomingWood,		    new lfloat(0, 2000, 0) },
			{ BuildingKind.CrystalTemple,		    new lfloat(0, 10000, 0) },
			{ BuildingKind.PredatorFlower,		    new lfloat(5000, 5000, 0) },
			{ BuildingKind.ElfCamp,		            new lfloat(10000, 5000, 0) },
			{ BuildingKind.ElfCaveHut,		        new lfloat(0, 0, 0) },
			{ BuildingKind.ElvenGates,		        new lfloat(0, 0, 0) },

	#endregion

	#region  invader

			{ BuildingKind.InvadersMain,		    new lfloat(0, 0, 0) },
			{ BuildingKind.WoodPowerStation,		new lfloat(0, 1000, 0) },
			{ BuildingKind.PrismaticEnergiser,		new lfloat(0, 5000, 0) },
			{ BuildingKind.PrismaticTower,		    new lfloat(5000, 5000, 0) },
			{ BuildingKind.WarpGate,		        new lfloat(10000, 5000, 0) },
			{ BuildingKind.SolarPowerStation,		new lfloat(0, 0, 0) },

	#endregion
		};

		// Rows form tiers in which the two leading lfloat arguments are equal and always appear
		// with the same Curve third argument: 500 with 9500, 1000 with 14000, 2000 with 38000,
		// 2500 with 47500 and 5000 with 145000. The 250 tier is split, with -250 for the
		// first-tier kinds and 2250 for the next. Copying a whole row from the matching tier keeps
		// the pair consistent.
		MonsterUpgradeCost = new Dictionary<MonsterKind, lfloat>
		{
			{ MonsterKind.SteamHero,					new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.SteamSoldier,				new lfloat(250, 250, 0) { new Curve(1, 1, 2250, 0) } },
			{ MonsterKind.SteamTank,					new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.SteamModule,				new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.SteamCarrier,				new lfloat(2000, 2000, 0) { new Curve(1, 1, 38000, 0) } },
			{ MonsterKind.Bomber,						new lfloat(2500, 2500, 0) { new Curve(1, 1, 47500, 0) } },
			{ MonsterKind.HumanPyramid,				new lfloat(5000, 5000, 0) { new Curve(1, 1, 145000, 0) } },
			{ MonsterKind.Fairy,						new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.FairyMage,					new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.Sylph,						new lfloat(250, 250, 0) { new Curve(1, 1, 2250, 0) } },
			{ MonsterKind.Archer,						new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.Centaur,					new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.Elemental,					new lfloat(2500, 2500, 0) { new Curve(1, 1, 47500, 0) } },
			{ MonsterKind.Fencer,					    new lfloat(2000, 2000, 0) { new Curve(1, 1, 38000, 0) } },
			{ MonsterKind.Druid,				        new lfloat(5000, 5000, 0) { new Curve(1, 1, 145000, 0) } },
			{ MonsterKind.Golem,					    new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			// The units the campaigns' tiers hold, priced as the kinds above of the same tier.
			{ MonsterKind.RevoGirl, new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.ElfArcher, new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.AlienWithGun, new lfloat(250, 250, 0) { new Curve(1, 1, -250, 0) } },
			{ MonsterKind.Hammer, new lfloat(250, 250, 0) { new Curve(1, 1, 2250, 0) } },
			{ MonsterKind.Scorpion, new lfloat(250, 250, 0) { new Curve(1, 1, 2250, 0) } },
			{ MonsterKind.WalkingMine, new lfloat(250, 250, 0) { new Curve(1, 1, 2250, 0) } },
			{ MonsterKind.SawMachine, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.SteamoCopter, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.GiantAnt, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.Mastadont, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.Interceptor, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.DeathBall, new lfloat(500, 500, 0) { new Curve(1, 1, 9500, 0) } },
			{ MonsterKind.Cannon, new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.Eagle, new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.Ent, new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.Disenergizer, new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.MindController, new lfloat(1000, 1000, 0) { new Curve(1, 1, 14000, 0) } },
			{ MonsterKind.Airship, new lfloat(2500, 2500, 0) { new Curve(1, 1, 47500, 0) } },
			{ MonsterKind.Dragon, new lfloat(2500, 2500, 0) { new Curve(1, 1, 47500, 0) } },
			{ MonsterKind.Ufo, new lfloat(2500, 2500, 0) { new Curve(1, 1, 47500, 0) } }
		};

		// Healing is the literal 0, which compiles only through an implicit int-to-lfloat
		// conversion and carries no Curve, unlike every other spell. The rest again pair equal
		// leading arguments with one Curve, but without a fixed ratio: 500 appears with 2000, 2250
		// and 4500, and 1000 with 4000, 4500, 5000, 6000 and 19000.
		SpellUpgradeCost = new Dictionary<SpellKind, lfloat>()
		{
            // human
            { SpellKind.Healing,		                 0 },
			        { SpellKind.Fear,		                         new lfloat(1000, 1000, 0) { new Curve(1, 1, 4000, 0) } },
			        { SpellKind.DarkMagic,		                 new lfloat(500, 500, 0) { new Curve(1, 1, 2000, 0) } },
			        { SpellKind.Cannonade,		                 new lfloat(1000, 1000, 0) { new Curve(1, 1, 6000, 0) } },
			        { SpellKind.Meteorit,		                 new lfloat(500, 500, 0) { new Curve(1, 1, 4500, 0) } },
			        { SpellKind.Nitro,		                 new lfloat(3000, 3000, 0) { new Curve(1, 1, 27000, 0) } },

                    // nature
			        { SpellKind.Growth,                      new lfloat(1000, 1000, 0) { new Curve(1, 1, 19000, 0) } },
			        { SpellKind.Berserk,		             new lfloat(5000, 5000, 0) { new Curve(1, 1, 95000, 0) } },
			        { SpellKind.Armor,                       new lfloat(1000, 1000, 0) { new Curve(1, 1, 4500, 0) } },
			        { SpellKind.Shivering,		             new lfloat(500, 500, 0) { new Curve(1, 1, 2250, 0) } },
			        { SpellKind.Thorns,		                 new lfloat(1000, 1000, 0) { new Curve(1, 1, 6000, 0) } },
			        { SpellKind.Roots,                       new lfloat(1000, 1000, 0) { new Curve(1, 1, 5000, 0) } },
			        { SpellKind.BlastOfAir,                  new lfloat(3000, 3000, 0) { new Curve(1, 1, 27000, 0) } },
			        { SpellKind.WrathOfTheForest,            new lfloat(2000, 2000, 0) { new Curve(1, 1, 18000, 0) } },
					{ SpellKind.WildGrowth,		             new lfloat(5000, 5000, 0) { new Curve(1, 1, 95000, 0) } }
        };

		// Each campaign has one Curve per DifficultyLevel, covering levels 1 to int.MaxValue.
		// HumanCampaign also has a second Insane Curve limited to level 1, so Insane appears
		// twice for that campaign. NatureCampaign repeats the same number in both Curve value
		// slots, while the other campaigns put 0 in the first slot. DemoCampaign is a flat cast of
		// 1000000 with no Curves.
		GoldRewardForMissionOnce = new Dictionary<Campaign, lfloat>() {
			{ Campaign.HumanCampaign,	new lfloat(0, 0, 0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 0, 500),
												new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 0, 600),
												new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 0, 700),
												new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 0, 800),
												new Curve(DifficultyLevel.Insane, 1, 1, 1000, 0) }
			},
			{ Campaign.NatureCampaign,	new lfloat(0, 0, 0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 500, 500),
												new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 600, 600),
												new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 700, 700),
												new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 800, 800) }
			},
			{ Campaign.AliensCampaign, new lfloat(0, 0, 0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 0, 500),
												new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 0, 625),
												new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 0, 750),
												new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 0, 875) }
			},
			{ Campaign.DemoCampaign, (lfloat)1000000 }
		};
		// HumanCampaign puts 0 in the first Curve value slot and NatureCampaign repeats the second
		// value, as in the once-only table, while AliensCampaign keeps 250 in the first slot for
		// every difficulty and raises only the second, from 500 to 875 in steps of 125. Unlike the
		// once-only table, HumanCampaign has no extra level-1 Insane Curve here. DemoCampaign's
		// plain 10000 relies on the implicit int-to-lfloat conversion.
		GoldRewardForMissionEveryWin = new Dictionary<Campaign, lfloat>() {
			{ Campaign.HumanCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 0, 300),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 0, 400),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 0, 500),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 0, 600) }
			},
			{ Campaign.NatureCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 300, 300),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 400, 400),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 500, 500),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 600, 600) }
			},
			{ Campaign.AliensCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 250, 500),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 250, 625),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 250, 750),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 250, 875) }
			},
			{ Campaign.DemoCampaign, 10000 },
		};
		// All three campaigns share identical Curves: 300 in the first slot and 500, 625, 750, 875
		// in the second from Easy to Insane, the same second-slot series the AliensCampaign reward
		// tables use. DemoCampaign is a flat 1000 through the implicit conversion.
		GoldDropLimitPerMission = new Dictionary<Campaign, lfloat>() {
			{ Campaign.HumanCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 300, 500),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 300, 625),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 300, 750),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 300, 875) }
			},
			{ Campaign.NatureCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 300, 500),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 300, 625),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 300, 750),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 300, 875) }
			},
			{ Campaign.AliensCampaign, new lfloat(0,0,0) { new Curve(DifficultyLevel.Easy, 1, int.MaxValue, 300, 500),
																 new Curve(DifficultyLevel.Normal, 1, int.MaxValue, 300, 625),
																 new Curve(DifficultyLevel.Hard, 1, int.MaxValue, 300, 750),
																 new Curve(DifficultyLevel.Insane, 1, int.MaxValue, 300, 875) }
			},
			{ Campaign.DemoCampaign, 1000 },
		};

		// Non-empty configs set DropChance and DropAbsolute, and most also set DropPercent to (1,
		// 1, null); RevoGirl, Elf and MastadontBoss keep the default DropPercent. In every
		// DropAbsolute here only the third argument is non-zero, ranging from 100 to 5000. The
		// remaining kinds, including most small and boss variants, get the empty config with three
		// default settings.
		MonsterDrop = new Dictionary<MonsterKind, DropConfig>
		{
			{ MonsterKind.SteamHero,           new DropConfig {} },
			{ MonsterKind.RevoGirl,            new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropAbsolute = new GameResourcesLevel(0, 0, 100)} },
			{ MonsterKind.Hammer,              new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 100)} },
			{ MonsterKind.SawMachine,          new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .2f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 500)} },
			{ MonsterKind.SteamoCopter,        new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .2f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 500)} },
			{ MonsterKind.Cannon,              new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .2f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 1000)} },
			{ MonsterKind.SteamTank,           new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .2f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 5000)} },
			{ MonsterKind.Airship,             new DropConfig {DropChance = new GameResourcesLevel( 1,  1,  1 ), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 800)} },
			{ MonsterKind.Elf,                 new DropConfig {DropChance = new GameResourcesLevel( 1,  1, .2f), DropAbsolute = new GameResourcesLevel(0, 0, 500)} },
			{ MonsterKind.Scorpion,            new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 100)} },
			{ MonsterKind.ElfArcher,           new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 100)} },
			{ MonsterKind.Mastadont,           new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 500)} },
			{ MonsterKind.MastadontSmall,      new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 100)} },
			{ MonsterKind.ScorpionBoss,        new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .5f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 1000)} },
			{ MonsterKind.MastadontBoss,       new DropConfig {DropChance = new GameResourcesLevel( 0,  0,  1 ),                                   DropAbsolute = new GameResourcesLevel(0, 0, 2000)} },
			{ MonsterKind.Eagle,               new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 500)} },
			{ MonsterKind.Ent,                 new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 1000)} },
			{ MonsterKind.Druid,               new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 1000)} },
			{ MonsterKind.Dragon,              new DropConfig {DropChance = new GameResourcesLevel(.2f, .2f, .1f), DropPercent = new GameResourcesLevel(1,1,null), DropAbsolute = new GameResourcesLevel(0, 0, 5000)} },
			{ MonsterKind.AlienHero,           new DropConfig {} },
			{ MonsterKind.AlienHeroEnemy,      new DropConfig {} },
			{ MonsterKind.WalkingMine,         new DropConfig {} },
			{ MonsterKind.AlienWithGun,        new DropConfig {} },
			{ MonsterKind.Interceptor,         new DropConfig {} },
			{ MonsterKind.DeathBall,           new DropConfig {} },
			{ MonsterKind.Disenergizer,        new DropConfig {} },
			{ MonsterKind.MindController,      new DropConfig {} },
			{ MonsterKind.Ufo,                 new DropConfig {} },
			{ MonsterKind.LightningBall,       new DropConfig {} },
			{ MonsterKind.Tornado,             new DropConfig {} },
			{ MonsterKind.RootTrap,            new DropConfig {} },
			{ MonsterKind.WallPlant,           new DropConfig {} },
			{ MonsterKind.GiantAnt,            new DropConfig {} },
			{ MonsterKind.GiantAntSmall,       new DropConfig {} },
			{ MonsterKind.ScorpionSmall,       new DropConfig {} },
			{ MonsterKind.ElfArcherBoss,       new DropConfig {} },
			{ MonsterKind.EagleSmall,          new DropConfig {} },
			{ MonsterKind.EagleBoss,           new DropConfig {} },
			{ MonsterKind.EntSmall,            new DropConfig {} },
			{ MonsterKind.EntBoss,             new DropConfig {} },
			{ MonsterKind.CannonSmall,         new DropConfig {} },
			{ MonsterKind.CannonBoss,          new DropConfig {} },
			{ MonsterKind.EnergyWall,          new DropConfig {} },
			{ MonsterKind.SawMachineSmall,     new DropConfig {} },
			{ MonsterKind.SawMachineBoss,      new DropConfig {} },
			{ MonsterKind.SawMachineCrystal,   new DropConfig {} },
			{ MonsterKind.SteamTankSmall,      new DropConfig {} },
			{ MonsterKind.SteamTankBoss,       new DropConfig {} },
			{ MonsterKind.RevoGirlSmall,       new DropConfig {} },
			{ MonsterKind.SteamHeroEnemy,      new DropConfig {} },
			{ MonsterKind.SteamoCopterBoss,    new DropConfig {} },
			{ MonsterKind.HammerBoss,          new DropConfig {} },
			{ MonsterKind.Atara,               new DropConfig {} },
		};

		// Buildings use the two-argument GameResourcesLevel form. Only four buildings carry a
		// drop: Lumbermill and BloomingWood put 1 and 100 in the first slot, CrystalMine and
		// CrystalTemple in the second, and every other building has the empty config.
		BuildingDrop = new Dictionary<BuildingKind, DropConfig>
		{
			{ BuildingKind.HumanMain,          new DropConfig {} },
			{ BuildingKind.Lumbermill,         new DropConfig {DropChance = new GameResourcesLevel( 1,  0), DropAbsolute = new GameResourcesLevel(100,0)} },
			{ BuildingKind.CrystalMine,        new DropConfig {DropChance = new GameResourcesLevel( 0,  1), DropAbsolute = new GameResourcesLevel(0,100)} },
			{ BuildingKind.Boiler,             new DropConfig {} },
			{ BuildingKind.Bastion,            new DropConfig {} },
			{ BuildingKind.NatureMain,         new DropConfig {} },
			{ BuildingKind.BloomingWood,       new DropConfig {DropChance = new GameResourcesLevel( 1,  0), DropAbsolute = new GameResourcesLevel(100,0)} },
			{ BuildingKind.CrystalTemple,      new DropConfig {DropChance = new GameResourcesLevel( 0,  1), DropAbsolute = new GameResourcesLevel(0,100)} },
			{ BuildingKind.PredatorFlower,     new DropConfig {} },
			{ BuildingKind.ElfCamp,            new DropConfig {} },
			{ BuildingKind.InvadersMain,       new DropConfig {} },
			{ BuildingKind.WoodPowerStation,   new DropConfig {} },
			{ BuildingKind.PrismaticEnergiser, new DropConfig {} },
			{ BuildingKind.PrismaticTower,     new DropConfig {} },
			{ BuildingKind.WarpGate,           new DropConfig {} },
			{ BuildingKind.Cage,               new DropConfig {} },
			{ BuildingKind.ElfCaveHut,         new DropConfig {} },
			{ BuildingKind.ElvenGates,         new DropConfig {} },
			{ BuildingKind.SolarPowerStation,  new DropConfig {} },
		};
	}
}
