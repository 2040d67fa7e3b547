/*
 * Holds a spell's tunable data and turns it into a per-level SpellLevelConfig. DamageBonus maps
 * unit category flags to multipliers and matches a target by bitwise overlap. MakeLevel evaluates
 * each lfloat field at the requested level, scaling some of them through lfloat.ApplyKoef with
 * their Koef factor and MaxLevel. It adds hero-level terms only when a hero level is given.
 * Upgrade and unlock costs come from GoldSetup keyed by SpellKind.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DamageBonus : Dictionary<UnitCategory, float>
{
	public DamageBonus(Dictionary<UnitCategory, float> b) : base(b) { }
	public DamageBonus() : base() { }

	/// <summary>
	/// Returns the value of the first entry whose key shares any flag with targetCategory, for
	/// example a Flying target against a Flying|Ground key. When several keys overlap, dictionary
	/// enumeration order decides which one wins. With no overlap, defaultValue is returned.
	/// </summary>
	public float GetBonus(UnitCategory targetCategory, float defaultValue)
	{
		foreach (var item in this)
			if ((targetCategory & item.Key) != 0)
				return item.Value;
		return defaultValue;
	}

	/// <summary>
	/// Copies the entries, so adding to or removing from the clone leaves this instance unchanged.
	/// </summary>
	public DamageBonus Clone()
	{
		return new DamageBonus(this);
	}

	public override string ToString()
	{
		// Produces one "key - value" line per entry, or an empty string when there are no entries.
		string res = string.Empty;
		foreach (var item in this)
			res += item.Key + " - " + item.Value + "\n";
		return res;
	}
}

public class SpellConfig
{
	public int AmmoCount;

	public lfloat AttackDamage;
	/// <summary>
	/// Each Koef factor is passed to lfloat.ApplyKoef along with the level and MaxLevel.
	/// </summary>
	public float AttackDamageKoef = 0.05f;
	public lfloat AttackDamageByHeroLevel;
	public lfloat AttackRange;
	public lfloat AttackRange2;
	public bool Automatic;
	public bool CanCancelCast;
	public bool CanWalkAndCast;
	public GameResources CastCost = new GameResources();
	public lfloat CastTime;
	public SpellCooldownGroup ColldownGroup;
	public lfloat CooldownDelay;
	public lfloat CooldownDelayByHeroLevel;
	public DamageBonus DamageBonus = new DamageBonus();
    public DamageEffect DamageEffects;
    public DamageBonus DamageKoef = new DamageBonus();
	public bool DefaultAttack;
	public bool DisableAggro;
	public lfloat Duration;
	public float DurationKoef = 0.05f;
	public lfloat EffectDuration;
	public float EffectDurationKoef = 0.05f;
	public lfloat Special1;
	public lfloat EffectPower;
	public float EffectPowerKoef = 0.05f;
	/// <summary>
	/// Invul units are excluded unless this list is replaced.
	/// </summary>
	public List<UnitCategory> ExcludeCategory = new List<UnitCategory> { UnitCategory.Invul };
	public bool FriendlyFire;
	public lfloat GlobalCooldown = 0.1f;
	public List<UnitCategory> IncludeCategory = new List<UnitCategory>();
	/// <summary>
	/// 优先攻击的目标
	/// </summary>
	public UnitCategory PrioritizedCategory = UnitCategory.Flying;
	public SpellTarget Kind;
	public float MaxFireAngle;
	public int MaxLevel = 20;
	public float MinAttackRange;
	public float MinDamage = 10f;
	public float MinSplashDamage = 1f;
	public Vector3 PunchOffset;
	public float PunchSpeed;
	public RangeKind RangeKind;
	public TouchPhase RequiredTouchPhase;
	public GameResources ResearchCost = new GameResources();
	public Requirements Reqs;

	public float ResearchTime;
	public KeyCode ShortKey;
	public bool ShowInUI;
	public SpellKind SpellKind;
	public SpellRange SpellRange;
	public lfloat SplashAttackDamage;
	public float SplashAttackDamageKoef = 0.05f;
	public lfloat SplashAttackRadius;
	public DamageBonus SplashDamageBonus = new DamageBonus();
	public DamageBonus SplashDamageKoef = new DamageBonus();
	public lfloat SplashMaxMonsterCount;
	public bool UsePrediction = true;
    public bool DisablePrediction;

	public Race Race;

	/// <summary>
	/// Recomputed from GoldSetup on every read.
	/// </summary>
	public int UnlockCost { get { return GoldSetup.SpellUnlockCost(SpellKind); } }

    public SkillKind CooldownFromSkill;

	public SpellLevelConfig MakeLevel(int level, int? heroLevel = null)
	{
		// The hero-level term is evaluated at heroLevel rather than at the spell level, and
		// contributes 0 when heroLevel is null.
		var attackDamage = lfloat.ApplyKoef(AttackDamage, AttackDamageKoef, level, MaxLevel) +
		                   (heroLevel != null ? lfloat.GetValue(AttackDamageByHeroLevel, heroLevel.Value) : 0);
		var effectPower = lfloat.ApplyKoef(EffectPower, EffectPowerKoef, level, MaxLevel);
        // MinDamage serves as the floor only when splash damage at this level is at most 0.0001. A
        // spell that deals splash gets 0 here.
        var defaultAttack = lfloat.GetValue(SplashAttackDamage, level) > (float)0.0001 ? 0 : MinDamage;
        // Arguments are positional and must follow SpellLevelConfig's constructor order.
        // DamageKoef, SplashDamageKoef, the costs and the category lists are passed as new copies.
        // DamageBonus, SplashDamageBonus and DamageEffects are passed as the same instances. A
        // null SplashMaxMonsterCount stays null instead of being evaluated.
        return new SpellLevelConfig(
			level,
			attackDamage,
            defaultAttack,
            MinSplashDamage,
			lfloat.GetValue(CooldownDelay, level) + (heroLevel != null ? lfloat.GetValue(CooldownDelayByHeroLevel, heroLevel.Value) : 0),
			lfloat.GetValue(AttackRange, level),
			MinAttackRange,
			lfloat.GetValue(AttackRange2, level),
			lfloat.GetValue(CastTime, level),
			lfloat.GetValue(SplashAttackRadius, level),
			lfloat.ApplyKoef(SplashAttackDamage, SplashAttackDamageKoef, level, MaxLevel),
			SplashMaxMonsterCount == null ? (float?)null : lfloat.GetValue(SplashMaxMonsterCount, level),
			effectPower,
			lfloat.ApplyKoef(Duration, DurationKoef, level, MaxLevel),
			PunchSpeed,
			lfloat.GetValue(GlobalCooldown, level),
			lfloat.ApplyKoef(EffectDuration, EffectDurationKoef, level, MaxLevel),
			GetUpgradeCost(level),
			Kind,
			DefaultAttack,
			RequiredTouchPhase,
			MaxFireAngle,
			ColldownGroup,
			DamageBonus,
			SplashDamageBonus,
			new DamageBonus(DamageKoef),
			new DamageBonus(SplashDamageKoef),
            DamageEffects,
			ShortKey,
			ShowInUI,
			CanCancelCast,
			CanWalkAndCast,
			SpellRange,
			new GameResources(CastCost),
			new GameResources(ResearchCost),
			ResearchTime,
			FriendlyFire,
			UsePrediction,
			RangeKind,
			PunchOffset,
			AmmoCount,
			new List<UnitCategory>(ExcludeCategory),
			new List<UnitCategory>(IncludeCategory),
			Automatic,
			DisableAggro,
			this,
			PrioritizedCategory,
            DisablePrediction,
			lfloat.GetValue(Special1, level));
	}

	public int GetUpgradeCost(int level)
	{
		// A spell kind with no entry costs 0, and negative configured values are clamped to 0.
		if (!GoldSetup.SpellUpgradeCost.ContainsKey(SpellKind))
			return 0;
		return Mathf.Max(0, GoldSetup.SpellUpgradeCost[SpellKind].GetIntValue(level));
	}

	public SpellConfig Clone()
	{
		return Cloner.Clone(this);
	}

	public string ToPopup(SessionPlayer player)
	{
		var res = new StringBuilder(256);

	    // Each section is added only when it has content, and each ends with a newline. When
	    // neither applies, the result is an empty string.
	    if (Reqs.Count > 0)
	    {
	        res.Append(string.Format(Localization.Get("Requirements"), Reqs.ToString(player))).Append("\n");
	    }
	    if (!CastCost.IsEmpty())
	    {
	        res.Append(string.Format(Localization.Get("CastCost"), CastCost, string.Empty))
	            .Append("\n");
	    }
		return res.ToString();
	}
}
