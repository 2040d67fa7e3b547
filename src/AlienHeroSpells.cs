/*
 * Holds the Aliens race's hero spells as one static list of SpellConfig entries, built by object
 * initializers when the class is first used. The list runs in research tiers, and each entry's
 * Reqs names only spells placed above it, so reading top to bottom meets every prerequisite before
 * the spell that needs it. Research times rise from 10 on StealUnit to 25 on OrbitalBombardment,
 * and research costs rise from (100, 0, 0) to (300, 300, 0).
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no instance members, so callers read the spell table straight through the static field and
/// an instance of the class adds nothing. Lookups by SpellKind depend on each kind appearing once
/// here, as it does for all seven entries shown. Any code that filters spells by Race would find
/// Race.Aliens set on every entry, so copying an entry into another race's table means changing
/// that field as well as its Reqs.
/// </summary>
public class AlienHeroSpells
{
    /// <summary>
    /// There are seven entries in four tiers. AlienShot and StealUnit have an empty Requirements.
    /// InstantReinforcements and ReverseTeleportation each need both of those at 1. EnergyWall and
    /// PoisonousSmoke each need that second pair, and OrbitalBombardment needs the third pair.
    /// Renaming or removing a SpellKind here means updating every SpellRequirement that names it.
    /// AlienShot is the only entry with DefaultAttack true and a non-empty CastCost. Its cooldowns
    /// take lfloat values made from three numbers, while other entries assign plain numbers such as
    /// 20, so those fields accept both forms. The list is one shared object, so changes made
    /// through it are seen by every reader.
    /// </summary>
    public static List<SpellConfig> Spells = new List<SpellConfig>()
    {
        new SpellConfig { SpellKind = SpellKind.AlienShot, Race = Race.Aliens, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanCancelCast = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Stationary,
            Kind = SpellTarget.OnEnemy, DefaultAttack = true, MaxFireAngle = 50, DamageEffects = DamageEffect.AnyBulletDamage,
            CastCost = new GameResources(0, 0, 0, 1), ResearchCost = new GameResources(), Reqs = new Requirements(), AttackRange = 7, AttackDamage = 40,
            CooldownDelay = new lfloat(0.15f, -0.0025f, 0f), GlobalCooldown = new lfloat(0.075f, -0.00125f, 0f), IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.StealUnit, Race = Race.Aliens, SpellRange = SpellRange.Melee,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnFriend, MaxFireAngle = 360, ColldownGroup = SpellCooldownGroup.None, DamageEffects = DamageEffect.None,
            ResearchTime = 10, CastCost = new GameResources(), ResearchCost = new GameResources(100, 0, 0), Reqs = new Requirements(), AttackDamage = 40,
            AttackRange = 0, CastTime = 0, Duration = 7.5f, EffectDuration = 3, CooldownDelay = 20, GlobalCooldown = 0, Special1 = new lfloat(2f, 0.1f, 0f),
            IncludeCategory = new List<UnitCategory> { UnitCategory.Ground } },
        new SpellConfig { SpellKind = SpellKind.InstantReinforcements, Race = Race.Aliens, SpellRange = SpellRange.Ranged, RangeKind = RangeKind.Border,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 45, ResearchTime = 15, ColldownGroup = SpellCooldownGroup.None, RequiredTouchPhase = TouchPhase.Ended,
            DamageEffects = DamageEffect.Blood | DamageEffect.PoisonBlood | DamageEffect.WoodSparks, ShortKey = KeyCode.G, CastCost = new GameResources(),
            ResearchCost = new GameResources(100, 50, 0), Reqs = new Requirements { new SpellRequirement(SpellKind.AlienShot, 1), new SpellRequirement(SpellKind.StealUnit, 1) },
            CastTime = 0, Duration = 2.5f, CooldownDelay = 25, AttackRange = 9, AttackRange2 = 9, SplashAttackRadius = 4, AttackDamage = 0, MinDamage = -1, SplashAttackDamage = 600,
            SplashMaxMonsterCount = 5, PunchSpeed = 13, PunchOffset = new Vector3(0, -3, 0),
            GlobalCooldown = 0.1f, IncludeCategory = new List<UnitCategory> { UnitCategory.Ground } },
        new SpellConfig { SpellKind = SpellKind.ReverseTeleportation, Race = Race.Aliens, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 45, RequiredTouchPhase = TouchPhase.Ended, ColldownGroup = SpellCooldownGroup.None, DamageEffects = DamageEffect.None,
            ShortKey = KeyCode.S, ResearchTime = 15, CastCost = new GameResources(), ResearchCost = new GameResources(75, 25, 0),
            Reqs = new Requirements { new SpellRequirement(SpellKind.AlienShot, 1), new SpellRequirement(SpellKind.StealUnit, 1) },
            CastTime = 0.1f, Duration = 5, CooldownDelay = 20, GlobalCooldown = 0.1f, EffectPower = 3, EffectDuration = 10, Special1 = 2, AttackRange = 7,
            IncludeCategory = new List<UnitCategory>(), DisablePrediction = true },
        new SpellConfig { SpellKind = SpellKind.EnergyWall, Race = Race.Aliens, SpellRange = SpellRange.Ranged,
            ShortKey = KeyCode.C,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnEnemy, DefaultAttack = false, MaxFireAngle = 30, ResearchTime = 20, RequiredTouchPhase = TouchPhase.Stationary,
            DamageEffects = DamageEffect.None,
            CastCost = new GameResources(), ResearchCost = new GameResources(125, 125, 0),
            DamageKoef = new DamageBonus { { UnitCategory.Wooden, 2 } },
            Reqs = new Requirements { new SpellRequirement(SpellKind.InstantReinforcements, 1), new SpellRequirement(SpellKind.ReverseTeleportation, 1) },
            AttackDamage = 200, EffectPower = 200, EffectDuration = 2.5f, Duration = 5, CooldownDelay = 30, AttackRange = 10, CastTime = 0.2f,
            PunchSpeed = 0, GlobalCooldown = 0.1f, SplashMaxMonsterCount = 99,
            IncludeCategory = new List<UnitCategory> { UnitCategory.Ground } },
        new SpellConfig { SpellKind = SpellKind.PoisonousSmoke, Race = Race.Aliens, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnFriend, ResearchTime = 20, CooldownDelay = 30, Duration = 10, CastCost = new GameResources(), ResearchCost = new GameResources(50, 50, 0),
            Reqs = new Requirements { new SpellRequirement(SpellKind.InstantReinforcements, 1), new SpellRequirement(SpellKind.ReverseTeleportation, 1) },
            AttackRange = 15, AttackRange2 = 15, EffectPower = 2, Special1 = 2, IncludeCategory = new List<UnitCategory> { UnitCategory.Ground, UnitCategory.Flying } },
        new SpellConfig { SpellKind = SpellKind.OrbitalBombardment, Race = Race.Aliens, SpellRange = SpellRange.Melee, RequiredTouchPhase = TouchPhase.Ended,
            ShowInUI = true, CanCancelCast = false, CanWalkAndCast = true,
            Kind = SpellTarget.OnEnemy, DefaultAttack = false, MaxFireAngle = 360, ResearchTime = 25, DamageEffects = DamageEffect.None,
            CastCost = new GameResources(), ResearchCost = new GameResources(300, 300, 0),
            Reqs = new Requirements { new SpellRequirement(SpellKind.EnergyWall, 1), new SpellRequirement(SpellKind.PoisonousSmoke, 1) },
            CastTime = 0.1f, Duration = 0.5f, EffectDuration = 3, CooldownDelay = 35,
            AttackDamage = 0, AttackRange = 10, AttackRange2 = 0.1f, SplashAttackRadius = 8, SplashAttackDamage = 5000, PunchSpeed = 25, PunchOffset = new Vector3(0, -3, 0),
            GlobalCooldown = 0.1f,  IncludeCategory = new List<UnitCategory>() },
    };
}
