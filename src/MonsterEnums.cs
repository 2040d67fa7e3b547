/// <summary>
/// Declares monster state, volume and action-result enums, skill and buff kinds, and the
/// UnitCategory flags. UnitCategory gives each trait its own bit so traits combine. For example,
/// HumanBuilding is Ground | Building, value 1025.
/// </summary>
public enum MonsterState
{
	Idle,
	Walk,
	Casting,
	Death,
}

public enum MonsterVolume
{
	Default,
	_2D,
	_3D,
	Max,
}

public enum AttackResult
{
	SeeEnemy,
	Attacking,
	None,
}

public enum WalkResult
{
	None,
	Blocked,
	Destroyed,
}

[System.Flags]
public enum UnitCategory
{
	None = 0,
	Ground = 1,
	Flying = 2,
	Biological = 4,
	Mechanical = 8,
	Average = 16,
	Massive = 32,
	Invul = 64,
	Armored = 128,
	Wooden = 256,
	Hero = 512,
	Building = 1024,
	MainBuilding = 2048,
	HumanBuilding = Ground | Building,
}

public enum SkillKind
{
	None,
	MaxHp,
	AutoHealSpeed,
	EnergyRegenSpeed,
	MaxEnergy,
	Armor,
	Speed,
	Vision,
	Luck,
	Wisdom,
	ReloadSpeed,
	ShotPerMinute,
	MaxBullets,
	UpgradeChance,
	Resistance,
}

public enum BuffType
{
	Healing,
	Burning,
	Acid,
	SiegeMode,
	Haste,
	Frozen,
	EnergyShield,
}
