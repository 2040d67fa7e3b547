/*
 * A plain holder for one level's stats. The constructor sets every field once, in parameter order,
 * and the values are then read through public fields. ToPopupList picks four of these stats and
 * pairs each localized label with its value, formatted to at most two decimals. The three drop
 * dictionaries are stored by reference, not copied, so a later change to a passed-in dictionary
 * also changes this config.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit's or building's stats at one level, made by UnitConfig.MakeLevel.
/// </summary>
public class UnitLevelConfig
{
    public int MaxAmmo;
    public float MaxHP;
    public float AutoHealSpeed;
    public float AutoHealDelay;
    public float EnergyRegenSpeed;
    public float EnergyRegenDelay;
    public float MaxEnergy;
    public float InitialEnergy;
    public float Armor;
    public float MinDamage;
    public float VisionRange;
    public float Speed;
    public float RotationSpeed;
    public bool IgnoreTeleports;
    public Vector3 HealthBarOffset;
    public Vector3 HealthBarSize;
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
    /// <summary>
    /// DropChance, DropPercent and DropAbsolute are all keyed by ResourceType. The constructor does
    /// not check them, so any of them can be null.
    /// </summary>
    public Dictionary<ResourceType, float> DropChance;
    public Dictionary<ResourceType, float> DropPercent;
    public Dictionary<ResourceType, float> DropAbsolute;
    public float MinZ;
    public float MaxZ;
    public float PunchResistance;
    public bool AlignHorizontally;
    public bool EnergyRegenDependOnHp;
    public float EnergyMult;
    public float EnergyMaxMult;

    /// <summary>
    /// Parameters map one to one onto fields in declaration order, though some names differ:
    /// egnSpeed sets EnergyRegenSpeed, maxEngergy sets MaxEnergy, autoHeal sets AutoHealSpeed and
    /// damageEffect sets DamageEffects. Many neighbouring parameters are floats, so swapping two of
    /// them at a call site still compiles without warning.
    /// </summary>
    public UnitLevelConfig(int maxAmmo, float maxHp, float autoHeal, float autoHealDelay, float egnSpeed, float regenDelay,
        float maxEngergy, float initialEnergy, float armor, float minDamage, float visionRange, float speed,
        float rotationSpeed, bool ignoreTeleports, Vector3 healthBarOffset, Vector3 healthBarSize, UnitCategory category,
        DamageEffect damageEffect, float halfWidth, Race race, float researchTime, float mass, float aggroTime,
        float aggroRangeFront, float aggroRangeBack, float aggroMemory, Vector3 positionOffset,
        Dictionary<ResourceType, float> dropChance, Dictionary<ResourceType, float> dropPercent,
        Dictionary<ResourceType, float> dropAbsolute, float minZ, float maxZ, float punchResistance,
        bool alignHorizontally, bool energyRegenDependOnHp, float energyMult, float energyMaxMult) {
        MaxAmmo = maxAmmo;
        MaxHP = maxHp;
        AutoHealSpeed = autoHeal;
        AutoHealDelay = autoHealDelay;
        EnergyRegenSpeed = egnSpeed;
        EnergyRegenDelay = regenDelay;
        MaxEnergy = maxEngergy;
        InitialEnergy = initialEnergy;
        Armor = armor;
        MinDamage = minDamage;
        VisionRange = visionRange;
        Speed = speed;
        RotationSpeed = rotationSpeed;
        IgnoreTeleports = ignoreTeleports;
        HealthBarOffset = healthBarOffset;
        HealthBarSize = healthBarSize;
        Category = category;
        DamageEffects = damageEffect;
        HalfWidth = halfWidth;
        Race = race;
        ResearchTime = researchTime;
        Mass = mass;
        AggroTime = aggroTime;
        AggroRangeFront = aggroRangeFront;
        AggroRangeBack = aggroRangeBack;
        AggroMemory = aggroMemory;
        PositionOffset = positionOffset;
        DropChance = dropChance;
        DropPercent = dropPercent;
        DropAbsolute = dropAbsolute;
        MinZ = minZ;
        MaxZ = maxZ;
        PunchResistance = punchResistance;
        AlignHorizontally = alignHorizontally;
        EnergyRegenDependOnHp = energyRegenDependOnHp;
        EnergyMult = energyMult;
        EnergyMaxMult = energyMaxMult;
    }

    /// <summary>
    /// The stats a popup shows, in a fixed order: a localized format with {0} and the value, which
    /// parses back as a number so two levels can be compared line by line.
    /// </summary>
    public List<KeyValuePair<string, string>> ToPopupList() {
        // The order of these Add calls is the display order. A line-by-line comparison of two
        // levels works only because both lists are built in this same order.
        var list = new List<KeyValuePair<string, string>>();
        Add(list, "MaxHP", MaxHP);
        Add(list, "Armor", Armor);
        Add(list, "Speed", Speed);
        Add(list, "VisionRange", VisionRange);
        return list;
    }

    private static void Add(List<KeyValuePair<string, string>> list, string name, float value) {
        // The "0.##" format rounds to at most two decimals and drops trailing zeros: 12.345 prints
        // "12.35" and 100 prints "100". With no format provider, the current culture picks the
        // decimal separator, so in some locales 1.5 prints as "1,5".
        list.Add(new KeyValuePair<string, string>(Localization.Get(name), value.ToString("0.##")));
    }
}
