/*
 * Declares the numeric kind enums for monsters, buildings, spells and artifacts, plus small
 * selector enums for roles, artifact slots, tactics, spell targets and unlock buttons. Monster,
 * building and spell kinds sit in blocks starting at 100, 200 and 300, with further values at 500
 * for buildings and spells. A member without a number counts on from the one before it, so each
 * block's free room ends at the next explicit value. Artifact kinds carry no numbers, so their
 * values follow declaration order.
 */
using UnityEngine;
using System;

public enum MonsterKind
{
	None = 0,

	SteamHero = 100,
	RevoGirl = 101,
	Hammer = 103,
	SteamoCopter = 104,
	Cannon = 105,
	SteamTank = 106,
	Airship = 107,
	SawMachine = 108,
	SteamHeroEnemy = 109,
	/// <summary>
	/// CannonSmall through SawMachineCrystal count on from 109: CannonSmall is 110 and
	/// SawMachineCrystal 119. One more unnumbered member here would push SawMachineCrystal to 120,
	/// the value of SteamSoldier.
	/// </summary>
	CannonSmall,
	CannonBoss,
	SawMachineBoss,
	SteamTankSmall,
	SteamTankBoss,
	SawMachineSmall,
	RevoGirlSmall,
	SteamoCopterBoss,
	HammerBoss,
	SawMachineCrystal,
	// Kinds the gold tables price, with explicit numbers in the free part of the block.
	SteamSoldier = 120,
	SteamModule = 121,
	SteamCarrier = 122,
	Bomber = 123,
	HumanPyramid = 124,

	Elf = 203,
	Ent = 204,
	Mastadont = 205,
	ElfArcher = 206,
	GiantAnt = 207,
	Eagle = 208,
	Druid = 209,
	Dragon = 210,
	LightningBall = 211,
	Tornado = 212,
	RootTrap = 213,
	WallPlant = 214,
	/// <summary>
	/// MastadontSmall through Atara count on from 214, ending with Atara at 226, just below Fairy
	/// at 227; one more member here would give Atara the same value as Fairy.
	/// </summary>
	MastadontSmall,
	GiantAntSmall,
	MastadontBoss,
	Scorpion,
	ScorpionSmall,
	ScorpionBoss,
	ElfArcherBoss,
	EagleSmall,
	EagleBoss,
	EntSmall,
	EntBoss,
	Atara,
	Fairy = 227,
	FairyMage = 228,
	Sylph = 229,
	Archer = 230,
	Centaur = 231,
	Elemental = 232,
	Fencer = 233,
	Golem = 234,

	AlienHero = 300,
	WalkingMine = 301,
	AlienWithGun = 302,
	Interceptor = 303,
	DeathBall = 304,
	Disenergizer = 305,
	MindController = 306,
	Ufo = 307,
	EnergyWall = 308,
	/// <summary>
	/// AlienHeroEnemy takes 309, one below DefaultHumanUnit at 310, so this block has no free
	/// number left.
	/// </summary>
	AlienHeroEnemy,

	DefaultHumanUnit = 310,
	DefaultNatureUnit = 311,
	DefaultInvaderUnit = 312,

	UnknownMonster = 313,

	/// <summary>
	/// MonsterCount counts on from UnknownMonster to 314, the largest value here, not the number of
	/// members.
	/// </summary>
	MonsterCount,
}

public enum BuildingKind
{
	None,

	HumanMain = 100,
	Lumbermill,
	CrystalMine,
	Boiler,
	Bastion,

	NatureMain = 200,
	BloomingWood,
	CrystalTemple,
	PredatorFlower,
	ElfCamp,
	ElfCaveHut = 205,
	ElvenGates = 206,

	InvadersMain = 300,
	WoodPowerStation,
	PrismaticEnergiser,
	PrismaticTower,
	WarpGate,
	SolarPowerStation = 305,

	Cage = 500,
	// The "not set" name BuildingSpawn uses: the same value as None, declared last so None stays its name.
	Undefined = None,
}

public enum UnlockButtonState
{
	None,
    LockedReqsAll, // network requirements that are not unlocked yet + campaign progress that is not open yet
	LockedReqs, // network requirements that are not unlocked yet
	Unlock,
	Upgrade,
	MaxLevel,
	UpgradeNoMoney,
    UnlockNoMoney,
}

public enum SpellKind
{
	None,

	DefaultRangedAttack = 1,
	DefaultMeleeAttack = 2,
	BuildUnit = 10,
    BuildUnitOnSlot = 11,
	CustomSpell = 20,

	// human
	CallTheBomb = 102,
	UltimateShot = 103,
	Grenade = 104,
	SmokeGrenade = 105,
	SteamShot = 106,
	FuriousHit = 107,
	HammerHitHigh = 109,
	DropTheBomb = 110,
	CannonShot = 111,
	CannonSiege = 112,
	TankShot = 113,
	WaveOfSteam = 114,
	CopterShot = 115,
	AirShipShot = 116,
    Explore = 117,
    JetPack = 118,
	FlameThrower = 119,
	/// <summary>
	/// Obsolete members keep their numbers in the list; any code still naming them gets a
	/// compile-time warning.
	/// </summary>
	[System.Obsolete]
	SteamThrower = 120,
    Accelerate = 121,
    JetPackMob = 122,
    SteamReload = 123,
    CannonUnsiege = 124,
	Fear = 125,
	DarkMagic = 126,
	Cannonade = 127,
	Meteorit = 128,
	Nitro = 129,

	// nature
	TreeAttack = 200,
	GlobalLightning = 202,
	ChainLightning = 203,
	ElfAttackRanged = 204,
	[System.Obsolete]
	ElfAttackSpell = 205,
	Haste = 206,
	Charge= 207,
    BearAttack = 208,
	ArcherAttack = 209,
	EagleAttack = 212,
	Grab = 213,
	DruidHeal = 214,
	FireWindAir = 215,
	FireWindGround = 216,
	DeadlyRevenge = 217,
    BallLightning = 218,
    /// <summary>
    /// This Tornado is 219, unrelated to MonsterKind.Tornado at 212, because each enum numbers its
    /// members on its own.
    /// </summary>
    Tornado = 219,
    VolcanoEruption = 220,
	Earthquake = 221,
	[System.Obsolete]
	Tsunami = 222,
    BallLightningShot = 223,
    TornadoAttack = 224,
    GiantAntPoison = 225,
    Lightning = 226,
    Blizzard = 227,
    SpawnAnt = 228,
    GiantAntNonPoison = 229,
	Growth = 230,
	Berserk = 231,
	Armor = 232,
	Shivering = 233,
	Thorns = 234,
	Roots = 235,
	BlastOfAir = 236,
	WrathOfTheForest = 237,
	WildGrowth = 238,

	// aliens
	AlienShot = 300,
	TargetDetected = 301,
	MineExplode = 302,
	AlienGunShot = 303,
	Invisibility = 304,
	DeathBallAttack = 306,
	Disenergize = 307,
	DisenergizerShot = 308,
	Capture = 309,
	StealUnit = 310,
    AlienShield = 311,
    InstantReinforcements = 312,
	ReverseTeleportation = 313,
    EnergyWall = 314,
    MindControl = 315,

    //buildings 
    AirCrash = 500,
    EmptySpell = 501,
    Healing = 502,
    CopterReload = 503,
    Follow = 504,
    Destruction = 505,
    ActivateFlamethrower = 506,
    PoisonousSmoke = 507,
    OrbitalBombardment = 508,
}

public enum BuildingRole
{
	None,
	Main,
	WoodGenerator,
	CrystalGenerator,
	DefenseTower,
	RallyPoint,
	Undefined = None,
}

public enum ArtifactKind
{
	None,

	/// <summary>
	/// Every artifact takes its position as its value, so HydraulicServoAmplifier is 1 and
	/// UltimateRuby 36; inserting or reordering a member shifts every later value.
	/// </summary>
	HydraulicServoAmplifier,
	PlatinumReactionСatalyst,
	PlatinumReactionCatalyst,
	CeramicArmorPlates,
	SteamTurbineAccelerator,
	InfraredScanner,
	JetPackMagneticNozzle,
	RotaryFuelPump,
	AuxiliaryGrenadeHolder,
	EnergyCapacitorUnit,
	LiquidAtomizer,
	ReactorControlUnit,
	AntennaAmplifier,
	PiezoelectricFuse,

	TiaraOfMorningDawn,
	WisdomCrownOfTheAncients,
	ArmorOfGraniteMight,
	RubyNecklace,
	RunedChapletOofStrength,
	RunedChapletOfConcentration,
	RunedChapletOfEndurance,
	RunedBraceletOfTheAncients,

	StaffOfTheIcyCliffs,
	StaffOfTheWindfallWrath,
	RingOfTheHowlingWinds,
	RingOfTheBlizzardHeights,
	RingOfTheFallenWelkin,
	RingOfTheShatteringDepths,
	RingOfTheThunderclash,
	BootsOfBlisteringSpeed,

    // unit artifacts 

    Crown,
    DeadlyRuby,
    Ring,
    Ruby,
    RubyRing,
    UltimateRuby
}

public enum ArtifactSlot
{
	None,
	
	Head,
	Body,
	Legs,
	Weapon,
	Hand,
	Other,
	Other2
}

public enum TacticKind
{
	/// <summary>
	/// AntiAir is the zero value, so a default TacticKind reads as AntiAir; there is no None
	/// member.
	/// </summary>
	AntiAir,
	Tank,
	Support,
}

public enum SpellTarget
{
	OnEnemy,
	OnFriend,
}
