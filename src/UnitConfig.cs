/*
 * Holds a unit's base stats and turns them into a UnitLevelConfig for a given level. MakeLevel
 * resolves lfloat stats either through lfloat.ApplyKoef, which also takes a koef field and the
 * maximum level, or through lfloat.GetValue with the level alone, and copies plain fields
 * unchanged. Drop settings come from the passed GoldSetup.DropConfig, not from fields on this
 * class. Clone returns a copy through Cloner, so a config can be altered without touching the one
 * it came from.
 */
using System;
using UnityEngine;

public class UnitConfig
{
    public lfloat Speed;
    public float SpeedKoef;
    public lfloat VisionRange;
    public lfloat MaxHP;
    /// <summary>
    /// MaxHpKoef and AutoHealSpeedKoef default to 0.05, while SpeedKoef and ArmorKoef stay 0 unless
    /// set.
    /// </summary>
    public float MaxHpKoef = 0.05f;
    public lfloat AutoHealSpeed;
    public float AutoHealSpeedKoef = 0.05f;
    public lfloat AutoHealDelay;
    public lfloat EnergyRegenSpeed;
    public lfloat EnergyRegenDelay;
    public lfloat MaxEnergy;
    public lfloat InitialEnergy;
    public lfloat Armor;
    public float ArmorKoef;
    public lfloat MinDamage;
    public lfloat PunchResistance;

    public bool IgnoreTeleports;
    public UnitCategory Category;
    public DamageEffect DamageEffects;
    public float HalfWidth;

    public Race Race;
    public float ResearchTime;
    public float Mass;

    public float AggroTime;
    public float AggroRangeFront;
    public float AggroRangeBack;

    public float AggroMemory;

    public Vector3 PositionOffset;

    public float MinZ;
    public float MaxZ;

    public int MaxAmmo;
    public bool AlignHorizontally;

    public lfloat EnergyMult = 1;
    public lfloat EnergyMaxMult = 1;

    public bool EnergyRegenDependOnHp;

    /// <summary>
    /// MakeLevel never reads these two fields; its drop values come from dropConfig.
    /// </summary>
    [Obsolete]
    public ResourceSpeed DropChance = new ResourceSpeed();
    [Obsolete]
    public ResourceSpeed DropPercent = new ResourceSpeed();

    public float RotationSpeed = 5;

    public Vector3 HealthBarOffset = new Vector3( 0, 2, 0 );
    /// <summary>
    /// The Vector2 converts implicitly to a Vector3 with z = 0, so the default size is (1, 0.1, 0).
    /// </summary>
    public Vector3 HealthBarSize = new Vector2( 1, 0.1f );
    /// <summary>
    /// MakeLevel multiplies HealthBarSize by this, so a scale of 2 turns the default into (2, 0.2,
    /// 0).
    /// </summary>
    public float HealthBarSizeScale = 1;

    public UnitLevelConfig MakeLevel(int level, int maxLevel, GoldSetup.DropConfig dropConfig)
    {
        // MaxHP, Speed, AutoHealSpeed and Armor go through ApplyKoef; energy, delays, vision, min
        // damage, punch resistance and both multipliers use GetValue by level only.
        float maxHp = lfloat.ApplyKoef(this.MaxHP, this.MaxHpKoef, level, maxLevel);
        float speed = lfloat.ApplyKoef(this.Speed, this.SpeedKoef, level, maxLevel);
        float energyGen = lfloat.GetValue(EnergyMult, level);
        // MaxAmmo is passed positionally as the first constructor argument, and every other
        // argument is named.
        return new UnitLevelConfig( this.MaxAmmo,
            maxHp: maxHp,
            autoHeal: lfloat.ApplyKoef( this.AutoHealSpeed, this.AutoHealSpeedKoef, level, maxLevel ),
            autoHealDelay: lfloat.GetValue(this.AutoHealDelay, level),
            egnSpeed: lfloat.GetValue(this.EnergyRegenSpeed, level),
            regenDelay: lfloat.GetValue(this.EnergyRegenDelay, level),
            maxEngergy: lfloat.GetValue(this.MaxEnergy, level),
            initialEnergy: lfloat.GetValue(this.InitialEnergy, level),
            armor: lfloat.ApplyKoef(this.Armor, this.ArmorKoef, level, maxLevel),
            minDamage: lfloat.GetValue(this.MinDamage, level),
            visionRange: lfloat.GetValue( this.VisionRange, level ),
            speed: speed,
            rotationSpeed: this.RotationSpeed,
            ignoreTeleports: this.IgnoreTeleports,
            healthBarOffset: this.HealthBarOffset,
            healthBarSize: this.HealthBarSize * this.HealthBarSizeScale,
            category: this.Category,
            damageEffect: this.DamageEffects,
            halfWidth: this.HalfWidth,
            race: this.Race,
            researchTime: this.ResearchTime,
            mass: this.Mass,
            aggroTime: this.AggroTime,
            aggroRangeFront: this.AggroRangeFront,
            aggroRangeBack: this.AggroRangeBack,
            aggroMemory: this.AggroMemory,
            positionOffset: this.PositionOffset,
            dropChance: dropConfig.DropChance.MakeLevel( level ),
            dropPercent: dropConfig.DropPercent.MakeLevel( level ),
            dropAbsolute: dropConfig.DropAbsolute.MakeLevel( level ),
            minZ: this.MinZ,
            maxZ: this.MaxZ,
            punchResistance: lfloat.GetValue( this.PunchResistance, level ),
            alignHorizontally: this.AlignHorizontally,
            energyRegenDependOnHp: EnergyRegenDependOnHp,
            energyMult: energyGen,
            energyMaxMult: lfloat.GetValue( EnergyMaxMult, level ) );
    }
    
    public UnitConfig Clone()
    {
        return Cloner.Clone(this);
    }
}
