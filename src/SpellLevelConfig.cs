/*
 * Holds a spell's values at one level and answers three questions for combat. It computes the
 * direct damage a target takes, the splash damage it takes at a given power, and whether the spell
 * may touch it at all. The constructor copies every argument into public fields and replaces null
 * bonus tables and category lists with empty ones, so the three methods can use them without null
 * checks. Damage is bonus first, then multiplier, with a floor; targeting checks the side first,
 * then exclusions, then inclusions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spell's values at one level (and hero level), made by SpellConfig.MakeLevel.
/// </summary>
public class SpellLevelConfig
{
    /// <summary>
    /// Damage multipliers by target category; a category not listed multiplies by 1.
    /// </summary>
    public class Multipliers : DamageBonus
    {
        /// <summary>
        /// A null table becomes an empty DamageBonus, so lookups still work and every category
        /// falls back to the default.
        /// </summary>
        public Multipliers(DamageBonus source) : base(source ?? new DamageBonus()) { }

        public float GetBonus(UnitCategory targetCategory) {
            // Passes 1 as the value for a missing category, so an unlisted category leaves damage
            // unchanged.
            return GetBonus(targetCategory, 1);
        }
    }

    public int Level;
    public float AttackDamage;
    public float MinDamage;
    public float MinSplashDamage;
    public float CooldownDelay;
    public float AttackRange;
    public float MinAttackRange;
    public float AttackRange2;
    public float CastTime;
    public float SplashAttackRadius;
    public float SplashAttackDamage;
    public float? SplashMaxMonsterCount;
    public float EffectPower;
    public float Duration;
    public float PunchSpeed;
    public float GlobalCooldown;
    public float EffectDuration;
    public int UpgradeCost;
    public SpellTarget Kind;
    public bool DefaultAttack;
    public TouchPhase RequiredTouchPhase;
    public float MaxFireAngle;
    public SpellCooldownGroup ColldownGroup;
    public DamageBonus DamageBonus;
    public DamageBonus SplashDamageBonus;
    public Multipliers DamageKoef;
    public Multipliers SplashDamageKoef;
    public DamageEffect DamageEffects;
    public KeyCode ShortKey;
    public bool ShowInUI;
    public bool CanCancelCast;
    public bool CanWalkAndCast;
    public SpellRange SpellRange;
    public GameResources CastCost;
    public GameResources ResearchCost;
    public float ResearchTime;
    public bool FriendlyFire;
    public bool UsePrediction;
    public RangeKind RangeKind;
    public Vector3 PunchOffset;
    public int AmmoCount;
    public List<UnitCategory> ExcludeCategory;
    public List<UnitCategory> IncludeCategory;
    public bool Automatic;
    public bool DisableAggro;
    public SpellConfig OriginalConfig;
    public UnitCategory PrioritizedCategory;
    public bool DisablePrediction;
    public float Special1;

    public SpellLevelConfig(int level, float attackDamage, float minDamage, float minSplashDamage, float cooldownDelay,
        float attackRange, float minAttackRange, float attackRange2, float castTime, float splashAttackRadius,
        float splashAttackDamage, float? splashMaxMonsterCount, float effectPower, float duration, float punchSpeed,
        float globalCooldown, float effectDuration, int upgradeCost, SpellTarget kind, bool defaultAttack,
        TouchPhase requiredTouchPhase, float maxFireAngle, SpellCooldownGroup colldownGroup, DamageBonus damageBonus,
        DamageBonus splashDamageBonus, DamageBonus damageKoef, DamageBonus splashDamageKoef, DamageEffect damageEffects,
        KeyCode shortKey, bool showInUI, bool canCancelCast, bool canWalkAndCast, SpellRange spellRange,
        GameResources castCost, GameResources researchCost, float researchTime, bool friendlyFire, bool usePrediction,
        RangeKind rangeKind, Vector3 punchOffset, int ammoCount, List<UnitCategory> excludeCategory,
        List<UnitCategory> includeCategory, bool automatic, bool disableAggro, SpellConfig originalConfig,
        UnitCategory prioritizedCategory, bool disablePrediction, float special1) {
        Level = level;
        AttackDamage = attackDamage;
        MinDamage = minDamage;
        MinSplashDamage = minSplashDamage;
        CooldownDelay = cooldownDelay;
        AttackRange = attackRange;
        MinAttackRange = minAttackRange;
        AttackRange2 = attackRange2;
        CastTime = castTime;
        SplashAttackRadius = splashAttackRadius;
        SplashAttackDamage = splashAttackDamage;
        SplashMaxMonsterCount = splashMaxMonsterCount;
        EffectPower = effectPower;
        Duration = duration;
        PunchSpeed = punchSpeed;
        GlobalCooldown = globalCooldown;
        EffectDuration = effectDuration;
        UpgradeCost = upgradeCost;
        Kind = kind;
        DefaultAttack = defaultAttack;
        RequiredTouchPhase = requiredTouchPhase;
        MaxFireAngle = maxFireAngle;
        ColldownGroup = colldownGroup;
        // Null bonus tables become empty ones; the multipliers are always wrapped in Multipliers,
        // which handles null itself.
        DamageBonus = damageBonus ?? new DamageBonus();
        SplashDamageBonus = splashDamageBonus ?? new DamageBonus();
        DamageKoef = new Multipliers(damageKoef);
        SplashDamageKoef = new Multipliers(splashDamageKoef);
        DamageEffects = damageEffects;
        ShortKey = shortKey;
        ShowInUI = showInUI;
        CanCancelCast = canCancelCast;
        CanWalkAndCast = canWalkAndCast;
        SpellRange = spellRange;
        CastCost = castCost;
        ResearchCost = researchCost;
        ResearchTime = researchTime;
        FriendlyFire = friendlyFire;
        UsePrediction = usePrediction;
        RangeKind = rangeKind;
        PunchOffset = punchOffset;
        AmmoCount = ammoCount;
        // Null category lists become empty lists, which FitCategory reads as no exclusions and no
        // restriction on categories.
        ExcludeCategory = excludeCategory ?? new List<UnitCategory>();
        IncludeCategory = includeCategory ?? new List<UnitCategory>();
        Automatic = automatic;
        DisableAggro = disableAggro;
        OriginalConfig = originalConfig;
        PrioritizedCategory = prioritizedCategory;
        DisablePrediction = disablePrediction;
        Special1 = special1;
    }

    /// <summary>
    /// Direct damage to this target before its armour: the attack damage plus the bonus for the
    /// target's category, times the category's multiplier, at least MinDamage. A spell without
    /// direct damage does none.
    /// </summary>
    public float GetDamage(Attackable target) {
        // A spell with no attack damage returns 0 even when MinDamage is above 0, because the
        // floor is applied only after this check.
        if (AttackDamage <= 0 || target == null) {
            return 0;
        }
        var category = target.Category;
        // Example: damage 40, a bonus of 10 for the category and a multiplier of 1.5 give (40 +
        // 10) × 1.5 = 75. With MinDamage 80 the result is 80 instead. A missing bonus adds 0.
        var damage = (AttackDamage + DamageBonus.GetBonus(category, 0)) * DamageKoef.GetBonus(category);
        return Mathf.Max(MinDamage, damage);
    }

    /// <summary>
    /// Splash damage to this target at the given share of full power (1 at the centre), at least
    /// MinSplashDamage. A spell without splash does none.
    /// </summary>
    public float GetSplashDamage(Attackable target, float power) {
        // No splash damage, no target or no power gives 0, so the floor below never applies to a
        // spell without splash.
        if (SplashAttackDamage <= 0 || target == null || power <= 0) {
            return 0;
        }
        var category = target.Category;
        // Power scales after bonus and multiplier: 30 splash damage, no bonus, multiplier 1 and
        // power 0.5 give 15. That is raised to MinSplashDamage when the floor is higher, even near
        // the edge where power is small.
        var damage = (SplashAttackDamage + SplashDamageBonus.GetBonus(category, 0)) * SplashDamageKoef.GetBonus(category) * power;
        return Mathf.Max(MinSplashDamage, damage);
    }

    /// <summary>
    /// Whether the spell may touch this target: an enemy of the caster's side (or a friend, for a
    /// spell on friends; anyone with friendly fire), of an included category and of no excluded
    /// one. An empty include list takes every category.
    /// </summary>
    public bool FitCategory(PlayerClass player, Attackable target) {
        if (target == null) {
            return false;
        }
        // The side check is skipped without a player or with friendly fire, so such calls go
        // straight to the category tests.
        if (player != null && !FriendlyFire) {
            var enemy = player.IsEnemy(target.player);
            // An OnEnemy spell rejects targets that are not enemies; every other kind rejects
            // enemies.
            if (Kind == SpellTarget.OnEnemy ? !enemy : enemy) {
                return false;
            }
        }
        var category = target.Category;
        foreach (var excluded in ExcludeCategory) {
            // Categories are compared as bit flags, and one shared bit is enough. Exclusions are
            // checked before inclusions, so a target in both lists is rejected.
            if ((category & excluded) != 0) {
                return false;
            }
        }
        if (IncludeCategory.Count == 0) {
            return true;
        }
        foreach (var included in IncludeCategory) {
            if ((category & included) != 0) {
                return true;
            }
        }
        return false;
    }
}
