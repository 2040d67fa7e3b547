/*
 * Holds the nature race's spell configs as static data, created when the class is first used. Reqs
 * chains them into tiers: Lightning and GlobalLightning unlock ChainLightning and BallLightning,
 * which unlock Tornado and Blizzard, which in turn unlock Earthquake and VolcanoEruption. Research
 * costs, research times and cooldowns rise tier by tier; cooldowns go 20, 25, 30 and 35 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The nature hero's spells: the lightning default attack, then per tier two spells that need both
/// spells of the tier before.
/// </summary>
public class ElfSpells
{
    public static List<SpellConfig> Spells = new List<SpellConfig>()
    {
        new SpellConfig { SpellKind = SpellKind.Lightning, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanCancelCast = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Stationary,
            Kind = SpellTarget.OnEnemy, DefaultAttack = true, MaxFireAngle = 50, DamageEffects = DamageEffect.Sparks,
            CastCost = new GameResources(), ResearchCost = new GameResources(), Reqs = new Requirements(),
            AttackRange = 7, AttackDamage = 40, CooldownDelay = 0.2f, GlobalCooldown = 0.1f, IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.GlobalLightning, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.G,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 360, DamageEffects = DamageEffect.Sparks, ResearchTime = 10,
            CastCost = new GameResources(), ResearchCost = new GameResources(100, 0), Reqs = new Requirements(),
            AttackRange = 10, AttackDamage = 0, SplashAttackRadius = 4, SplashAttackDamage = 300, MinDamage = -1,
            CastTime = 0.2f, CooldownDelay = 20, GlobalCooldown = 0.1f, IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.ChainLightning, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.C,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 45, DamageEffects = DamageEffect.Sparks, ResearchTime = 15,
            CastCost = new GameResources(), ResearchCost = new GameResources(100, 50), AttackRange = 8, AttackDamage = 150,
            SplashAttackRadius = 5, SplashMaxMonsterCount = 4, Special1 = 0.8f, CastTime = 0.1f, CooldownDelay = 20, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.Lightning, 1), new SpellRequirement(SpellKind.GlobalLightning, 1) },
            IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.BallLightning, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.B,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 360, DamageEffects = DamageEffect.Sparks, ResearchTime = 15,
            CastCost = new GameResources(), ResearchCost = new GameResources(100, 50), AttackRange = 8, AttackRange2 = 8,
            EffectDuration = 10, Special1 = 1, CastTime = 0.1f, CooldownDelay = 25, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.Lightning, 1), new SpellRequirement(SpellKind.GlobalLightning, 1) },
            IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.Tornado, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.T,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 360, DamageEffects = DamageEffect.None, ResearchTime = 20,
            CastCost = new GameResources(), ResearchCost = new GameResources(125, 125), AttackRange = 9, AttackRange2 = 9,
            Duration = 8, CastTime = 0.2f, CooldownDelay = 30, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.ChainLightning, 1), new SpellRequirement(SpellKind.BallLightning, 1) },
            IncludeCategory = new List<UnitCategory> { UnitCategory.Ground } },
        new SpellConfig { SpellKind = SpellKind.Blizzard, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.Z,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 360, DamageEffects = DamageEffect.None, ResearchTime = 20,
            CastCost = new GameResources(), ResearchCost = new GameResources(125, 125), AttackRange = 10, AttackRange2 = 5,
            AttackDamage = 50, EffectPower = 0.5f, EffectDuration = 4, CastTime = 0.2f, CooldownDelay = 30, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.ChainLightning, 1), new SpellRequirement(SpellKind.BallLightning, 1) },
            IncludeCategory = new List<UnitCategory>() },
        new SpellConfig { SpellKind = SpellKind.Earthquake, Race = Race.Nature, SpellRange = SpellRange.Melee,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.E,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 1, DamageEffects = DamageEffect.None, ResearchTime = 25,
            CastCost = new GameResources(), ResearchCost = new GameResources(300, 300), AttackRange = 10, AttackDamage = 100,
            Duration = 3, CastTime = 0.2f, CooldownDelay = 35, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.Tornado, 1), new SpellRequirement(SpellKind.Blizzard, 1) },
            IncludeCategory = new List<UnitCategory> { UnitCategory.Ground } },
        new SpellConfig { SpellKind = SpellKind.VolcanoEruption, Race = Race.Nature, SpellRange = SpellRange.Ranged,
            ShowInUI = true, CanWalkAndCast = true, RequiredTouchPhase = TouchPhase.Ended, ShortKey = KeyCode.V,
            Kind = SpellTarget.OnEnemy, MaxFireAngle = 360, DamageEffects = DamageEffect.Fire, ResearchTime = 25,
            CastCost = new GameResources(), ResearchCost = new GameResources(300, 300), AttackRange = 10, AttackRange2 = 5,
            AttackDamage = 200, EffectPower = 20, EffectDuration = 3, CastTime = 0.2f, CooldownDelay = 35, GlobalCooldown = 0.1f,
            Reqs = new Requirements { new SpellRequirement(SpellKind.Tornado, 1), new SpellRequirement(SpellKind.Blizzard, 1) },
            IncludeCategory = new List<UnitCategory>() },
    };
}
