/*
 * Damage kinds, plus combinable hit-effect flags and masks.
 */
using System;

public enum DamageType
{
    Fire,
    Projectile
}

[Flags]
public enum DamageEffect
{
    None = 0,
    Blood = 1,
    Fire = 2,
    Sparks = 4,
    StealUnitEffect = 16,
    PoisonBlood = 1 << 5,
    WoodSparks = 1 << 6,
    Any = Blood | Fire | Sparks | StealUnitEffect | PoisonBlood | WoodSparks,
    /// <summary>
    /// AnyDamage drops StealUnitEffect from Any (119 to 103), and AnyBulletDamage also drops Fire,
    /// leaving 101.
    /// </summary>
    AnyDamage = Any & ~StealUnitEffect,
    AnyBulletDamage = AnyDamage & ~Fire
}
