/*
 * Merges the spell lists of three classes into one dictionary keyed by SpellKind the first time
 * the class is touched. It then answers lookups for a spell's config, its max level, and a
 * per-level config built by SpellConfig.MakeLevel. A missing kind is logged and yields null from
 * GetSpellConfig or 1 from GetMaxLevel. The GetSpellLevelConfig overload without a SpellConfig
 * argument instead indexes the dictionary directly. Two nested SpellConfig subclasses preset
 * default ranged and melee attacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SpellsSetup
{
	public static Dictionary<DifficultyLevel,Dictionary<SpellKind,Dictionary<MonsterKind,Dictionary<int,SpellLevelConfig>>>> SpellLevelCache 
		= new Dictionary<DifficultyLevel,Dictionary<SpellKind,Dictionary<MonsterKind,Dictionary<int, SpellLevelConfig>>>>();
	
	public static Dictionary<SpellKind,SpellConfig> Spells = new Dictionary<SpellKind,SpellConfig>();	

	static SpellsSetup()
	{
		// Reading each class's Spells field runs that class's static constructor first; a
		// SpellKind that appears in two lists makes Dictionary.Add throw and fails initialization
		// of this type.
		AddSpells(AlienHeroSpells.Spells);
		AddSpells(ElfSpells.Spells);
		AddSpells(SteamHeroSpells.Spells);
	}
	
	
	public static SpellConfig GetSpellConfig(SpellKind spellKind)
	{
		SpellConfig spell;
		if (Spells.TryGetValue(spellKind,out spell))
		{
			return spell;
		}
		
		Debug.Log(String.Format("Cannot find spell {0} config",spellKind));
		return null;
	}
	
	public static int GetMaxLevel(SpellKind spellKind)
	{
		SpellConfig spell;
		if (Spells.TryGetValue(spellKind, out spell))
		{
			return spell.MaxLevel;
		}
		
		Debug.Log(String.Format("Cannot find spell {0} max level",spellKind));
		return 1;
	}
	
	public static SpellLevelConfig GetSpellLevelConfig(SpellKind spellKind, MonsterKind monsterKind, int level, int? monsterLevel = null)
	{
		// Spells[spellKind] throws KeyNotFoundException for an unregistered kind rather than
		// logging as the other lookups do.
		return GetSpellLevelConfig (spellKind, monsterKind, Spells [spellKind], level, monsterLevel);		
	}
	
	public static SpellLevelConfig GetSpellLevelConfig(SpellKind spellKind, MonsterKind monsterKind, SpellConfig spellConfig, int spellLevel, int? monsterLevel = null)
	{		
		return spellConfig.MakeLevel(spellLevel,monsterLevel);
	}
	
	private static void AddSpells(List<SpellConfig> spells)
	{
		foreach (var spell in spells)
		{
			Spells.Add(spell.SpellKind, spell);
		}
	}
			
	[Serializable]
	public class DefaultRangedAttack : SpellConfig
	{
		/// <summary>
		/// Presets a ranged default attack with blood effects; the melee preset below differs only
		/// in SpellRange and in MaxFireAngle, 45 instead of 10.
		/// </summary>
		public DefaultRangedAttack()
		{
			SpellRange = SpellRange.Ranged;
			Kind = SpellTarget.OnEnemy;
			DefaultAttack = true;						
			MaxFireAngle = 10;
			DamageEffects = DamageEffect.Blood;
		}
	}
	
	[Serializable]
	public class DefaultMeleeAttack : SpellConfig
	{
		public DefaultMeleeAttack()
		{
			SpellRange = SpellRange.Melee;
			Kind = SpellTarget.OnEnemy;
			DefaultAttack = true;	
			MaxFireAngle = 45;
			DamageEffects = DamageEffect.Blood;
		}		
	}
}
