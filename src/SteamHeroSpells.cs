/*
 * Builds ten SpellConfig entries once, in a static constructor, and publishes them through the
 * static Spells list, which SpellsSetup registers by SpellKind. Entries go into a local list, and
 * that list is assigned to the field only after all of them are added. Most entries are
 * Race.Human, while Healing and UltimateShot set no Race. Their Reqs form a research tree:
 * SteamShot and JetPack unlock Grenade and SmokeGrenade, those two unlock FlameThrower and Follow,
 * and those two unlock CallTheBomb. UltimateShot needs only SteamShot.
 */
using UnityEngine;
using System.Collections.Generic;

public class SteamHeroSpells
{
	public static List<SpellConfig> Spells;

	/// <summary>
	/// Runs once, the first time this class is touched, for example when SpellsSetup's static
	/// constructor reads Spells.
	/// </summary>
	static SteamHeroSpells()
	{
		var spells = new List<SpellConfig>();
		// Hidden from the UI and Automatic, with range 999, fire angle 360 and all-zero costs, so
		// among these fields only its 3 s CooldownDelay is a tight limit; it and SteamShot are the
		// only entries with CanCancelCast true.
		spells.Add (new SpellConfig() { 
			SpellKind = SpellKind.SteamReload,	
			Race = Race.Human,			
			SpellRange = SpellRange.None,
			ShowInUI = false,
			CanCancelCast = true,
			CanWalkAndCast = true,
			Kind = SpellTarget.OnFriend,
			DefaultAttack = false,
			Automatic = true,
			MaxFireAngle = 360,
			DamageEffects = DamageEffect.None,
			CastCost = new GameResources(0,0,0,0),
			CastTime = 0.1f,
			ResearchCost = new GameResources(0,0,0,0),
			Reqs = new Requirements(),
			AttackRange = 999,
			CooldownDelay = new lfloat(3),
			IncludeCategory = new List<UnitCategory>()
		});
		// The set's default attack, asking for a Stationary touch (finger held still); each cast
		// costs one unit of the fourth GameResources slot, and a 0.2 s CooldownDelay is 300 shots
		// per minute, set next to CooldownFromSkill ShotPerMinute.
		spells.Add (new SpellConfig() { 
			SpellKind = SpellKind.SteamShot,
			Race = Race.Human,
			SpellRange = SpellRange.Ranged,
			ShowInUI = true,
			CanCancelCast = true,
			CanWalkAndCast = true,
			RequiredTouchPhase = TouchPhase.Stationary,
			Kind = SpellTarget.OnEnemy,
			DefaultAttack = true,
			MaxFireAngle = 50,
			DamageEffects = DamageEffect.AnyBulletDamage,
			CastCost = new GameResources(0,0,0,1),
			ResearchCost = new GameResources(0,0,0,0),
			Reqs = new Requirements(),
			
			AttackRange = 7,
			AttackDamage = new lfloat(40),
			
			CooldownDelay = new lfloat(0.2f),
			CooldownFromSkill = SkillKind.ShotPerMinute,
			GlobalCooldown = 0f,
			
			IncludeCategory = new List<UnitCategory>()
		});
		// Friend-targeted and Ground only; Special1 uses the two-argument lfloat constructor,
		// unlike the single-value form used everywhere else.
		spells.Add (new SpellConfig() { 
			SpellKind = SpellKind.JetPack,
			Race = Race.Human,
			SpellRange = SpellRange.Melee,
			ShowInUI = true,
			CanCancelCast = false,
			CanWalkAndCast = true,
			Kind = SpellTarget.OnFriend,
			MaxFireAngle = 360,
			ColldownGroup = SpellCooldownGroup.None,
			DamageEffects = DamageEffect.None,
			ResearchTime = 10,
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(100,0,0,0),
			Reqs = new Requirements(),
			
			AttackDamage = new lfloat(40),
			AttackRange = new lfloat(0),
			
			CastTime = new lfloat(0f),
			Duration = new lfloat(7.5f),
			EffectDuration = 3f,
			CooldownDelay = new lfloat(20),
			GlobalCooldown = new lfloat(0),
			
			Special1 = new lfloat(2,0.1f),
			
			IncludeCategory = new List<UnitCategory>(){ UnitCategory.Ground}
		});
		// Direct AttackDamage is 0, so its damage sits in SplashAttackDamage 600 over radius 4
		// with SplashMaxMonsterCount 5; the only entry with RangeKind.Border, it asks for an Ended
		// touch (finger lifted), has shortcut G and ORs three DamageEffect flags together.
		spells.Add(new SpellConfig(){ 
			SpellKind = SpellKind.Grenade,			
			Race = Race.Human,
			SpellRange = SpellRange.Ranged,
			RangeKind = RangeKind.Border,
			ShowInUI = true,
			CanCancelCast = false,
			CanWalkAndCast = true,
			Kind = SpellTarget.OnEnemy,			
			MaxFireAngle = 45,
			
			ResearchTime = 15,
			ColldownGroup = SpellCooldownGroup.None,			
			RequiredTouchPhase = TouchPhase.Ended,
			DamageEffects = DamageEffect.Blood | DamageEffect.WoodSparks 
				| DamageEffect.PoisonBlood,
			ShortKey = KeyCode.G,
			
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(100,50,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.SteamShot, 1),			
				new SpellRequirement(SpellKind.JetPack, 1) 
			},
			
			CastTime = new lfloat(0),
			Duration = new lfloat(2.5f),
			
			CooldownDelay = new lfloat(25f),
			
			AttackRange = new lfloat(9),
			AttackRange2 = new lfloat(9),
			SplashAttackRadius = new lfloat(4),
			AttackDamage = new lfloat(0),
			MinDamage = -1,
			SplashAttackDamage = new lfloat(600),			
			SplashMaxMonsterCount = 5,
			
			PunchSpeed = 13,
			PunchOffset = new Vector3(0,-3,0),
			
			GlobalCooldown = new lfloat(0.1f),	
			
			IncludeCategory = new List<UnitCategory>(){ UnitCategory.Ground}
		});
		// Same prerequisites and Ended touch as Grenade, shortcut S, but no damage effects:
		// EffectPower 3 with EffectDuration 10 on a 5 s Duration; the only entry with
		// DisablePrediction true.
		spells.Add(new SpellConfig(){ 
			SpellKind = SpellKind.SmokeGrenade,
			Race = Race.Human,
			SpellRange = SpellRange.Ranged,
			ShowInUI = true,			
			CanCancelCast = false,
			CanWalkAndCast = true,			
			Kind = SpellTarget.OnEnemy,	
			MaxFireAngle = 45,
			RequiredTouchPhase = TouchPhase.Ended,
			ColldownGroup = SpellCooldownGroup.None,
			DamageEffects = DamageEffect.None,
			
			ShortKey = KeyCode.S,
			
			ResearchTime = 15,
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(75,25,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.SteamShot, 1),			
				new SpellRequirement(SpellKind.JetPack, 1) 
			},
			
			CastTime = new lfloat(0.1f),		
			Duration = new lfloat(5),
			CooldownDelay =  new lfloat(20),
			GlobalCooldown = new lfloat(0.1f),		
			
			EffectPower = new lfloat(3),
			EffectDuration = new lfloat(10),

			Special1 = new lfloat(2),
			
			AttackRange = new lfloat(7),
			
			IncludeCategory = new List<UnitCategory>(),
			
			DisablePrediction = true
		});
		// DamageKoef is a collection initializer mapping UnitCategory.Wooden to 2f alongside
		// AttackDamage 200; SplashMaxMonsterCount 99 is the largest in the set, and it has
		// shortcut C with a Stationary touch like SteamShot.
		spells.Add(new SpellConfig(){ 
			SpellKind = SpellKind.FlameThrower,
			Race = Race.Human,			
			SpellRange = SpellRange.Ranged,
			
			ShortKey = KeyCode.C,
			
			ShowInUI = true,			
			CanCancelCast = false,
			CanWalkAndCast = true,			
			Kind = SpellTarget.OnEnemy,
			DefaultAttack = false,
			MaxFireAngle = 30,
			
			ResearchTime = 20,
			
			RequiredTouchPhase = TouchPhase.Stationary,
			DamageEffects = DamageEffect.None,
			
			DamageKoef = new DamageBonus(){
				{ UnitCategory.Wooden, 2f }
			},
			
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(125,125,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.Grenade, 1),			
				new SpellRequirement(SpellKind.SmokeGrenade, 1) 
			},
			
			AttackDamage = new lfloat(200),
			
			EffectPower = new lfloat(200),
			EffectDuration = new lfloat(2.5f),
			Duration = new lfloat(5),
			
			CooldownDelay = new lfloat(30),
			
			AttackRange = new lfloat(10),
			CastTime = new lfloat(0.2f),
			
			PunchSpeed = 0,
			
			GlobalCooldown = new lfloat(0.1f),							
			
			SplashMaxMonsterCount = new lfloat(99),
			
			IncludeCategory = new List<UnitCategory>(){ UnitCategory.Ground},
		});
		// The only entry whose IncludeCategory lists Flying as well as Ground; it sets no
		// MaxFireAngle, DamageEffects or CastTime, so those keep SpellConfig's defaults, and
		// Special1 takes a plain int where other entries pass lfloat.
		spells.Add(new SpellConfig(){ 
		    SpellKind = SpellKind.Follow,		    
		    Race = Race.Human,			
		    SpellRange = SpellRange.Ranged,
			ShowInUI = true,
			CanCancelCast = false,
			CanWalkAndCast = true,
			Kind = SpellTarget.OnFriend,
			ResearchTime = 20,
			
			CooldownDelay = new lfloat(30f),
			
			Duration = new lfloat(10f),
			
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(50,50,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.Grenade, 1),			
				new SpellRequirement(SpellKind.SmokeGrenade, 1) 
			},
			
			AttackRange = new lfloat(15),
			AttackRange2 = new lfloat(15),
			
			EffectPower = new lfloat(2),
			
			Special1 = 2,
			IncludeCategory = new List<UnitCategory>(){ UnitCategory.Ground, UnitCategory.Flying }
		});			
		// Needs FlameThrower and Follow and has the highest research cost here, 300 and 300 in the
		// first two slots; AttackDamage is 0, so all damage is SplashAttackDamage 5000 over radius
		// 8, and its PunchOffset matches Grenade's.
		spells.Add(new SpellConfig(){ 
			SpellKind = SpellKind.CallTheBomb,
			Race = Race.Human,			
			SpellRange = SpellRange.Melee,
			
			RequiredTouchPhase = TouchPhase.Ended,
			ShowInUI = true,			
			CanCancelCast = false,
			CanWalkAndCast = true,			
			Kind = SpellTarget.OnEnemy,
			DefaultAttack = false,
			MaxFireAngle = 360,

			ResearchTime = 25,
			DamageEffects = DamageEffect.None,
			CastCost = new GameResources(0,0,0,0),
			ResearchCost = new GameResources(300,300,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.FlameThrower, 1),			
				new SpellRequirement(SpellKind.Follow, 1) 
			},
			
			CastTime = new lfloat(0.1f), 
			Duration = new lfloat(0.5f),
			EffectDuration = 3f,			
			CooldownDelay = new lfloat(35),
			
			AttackDamage = new lfloat(0),
			AttackRange = new lfloat(10),
			AttackRange2 = new lfloat(0.1f),
			
			SplashAttackRadius = new lfloat(8),
			SplashAttackDamage = new lfloat(5000),
			
			PunchSpeed = 25,
			PunchOffset = new Vector3(0,-3,0),
			
			GlobalCooldown = new lfloat(0.1f),	
			
			IncludeCategory = new List<UnitCategory>(){}
		});
		
		// Sets no Race, ResearchCost or IncludeCategory, leaving SpellConfig's defaults; CastCost
		// draws 100 from the third slot, and its AttackDamage of one million on a friend-targeted
		// spell far exceeds every other value here.
		spells.Add(new SpellConfig() { 		
			SpellKind = SpellKind.Healing,			
			SpellRange = SpellRange.Ranged,
			ShowInUI = false,		
			CanCancelCast = false,
			CanWalkAndCast = true,			
			Kind = SpellTarget.OnFriend,
			DefaultAttack = false,
			MaxFireAngle = 90,
			
			CastCost = new GameResources(0,0,100,0),
			AttackDamage = new lfloat(1000000f),			
			CooldownDelay = new lfloat(2),
			Duration = new lfloat(0.5f),
			
			CastTime = 0f,
			EffectDuration = 0f,
			EffectPower = 0f,
			
			Reqs = new Requirements()
		});
		// The only entry with a nonzero first-slot CastCost, equal to its 75 ResearchCost;
		// AttackDamage 150 with splash radius 1 over at most 3 monsters.
		spells.Add(new SpellConfig(){ 
			SpellKind = SpellKind.UltimateShot,
			SpellRange = SpellRange.Ranged,
			ShowInUI = true,			
			CanCancelCast = false,
			CanWalkAndCast = true,			
			Kind = SpellTarget.OnEnemy,
			DefaultAttack = false,
			MaxFireAngle = 90,
			DamageEffects = DamageEffect.AnyBulletDamage,
			
			
			CastCost = new GameResources(75,0,0,0),
			ResearchCost = new GameResources(75,0,0,0),
			Reqs = new Requirements(){
				new SpellRequirement(SpellKind.SteamShot, 1)
			},
			
			
			ResearchTime = 5,
			
			AttackDamage = new lfloat(150),
			CooldownDelay = new lfloat(4),						
			AttackRange = new lfloat(10),
			CastTime = new lfloat(0.1f),
			
			SplashAttackRadius = new lfloat(1),
			SplashMaxMonsterCount = new lfloat(3),
			
			GlobalCooldown = new lfloat(0.3f),
			
			IncludeCategory = new List<UnitCategory>()
		});
		// Assigned last, so the field refers only to the finished list of ten.
		Spells = spells;
	}	
}
