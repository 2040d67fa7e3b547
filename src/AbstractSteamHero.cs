/*
 * Sets up a hero-class monster entirely in its constructor. It replaces base MonsterConfig
 * defaults, such as the level cap of 20 with 85, and supplies the unit stats. The base MakeLevel
 * later passes MaxLevel and this UnitConfig to UnitConfig.MakeLevel.
 */
using UnityEngine;

public class AbstractSteamHero : MonsterConfig {
  public AbstractSteamHero() {
    MaxLevel = 85;
    // MakeLevel copies both build values into every level config unchanged.
    BuildTime = 0.0f;
    BuildCooldown = 5;
    ShowBullets = true;
    Reqs = new Requirements();
    UnitConfig = new UnitConfig {
        RotationSpeed = 10,
        Speed = 4,
        VisionRange = 14,
        MinZ = 1.5f,
        MaxZ = 1.5f,
        Race = Race.Human,
        Mass = 300,
        MaxHP = 1000,
        AutoHealSpeed = 30.000004f,
        AutoHealDelay = 2,
        HealthBarOffset = new Vector3(0, 2.3f, 0),
        HealthBarSizeScale = 1.25f,
        Category = UnitCategory.Ground | UnitCategory.Biological | UnitCategory.Mechanical | UnitCategory.Armored |
                   UnitCategory.Hero,
        DamageEffects = DamageEffect.Blood | DamageEffect.StealUnitEffect,
        Armor = 20,
        PunchResistance = 99999,
        HalfWidth = 0.25f,
        AggroRangeFront = 15,
        AggroRangeBack = 15,
        MaxEnergy = 14,
        InitialEnergy = 999,
        EnergyRegenSpeed = 0,
    };
  }
}
