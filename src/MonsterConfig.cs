/*
 * Holds a monster type's template settings and derives per-level configs from them. MakeLevel
 * combines UnitConfig's level data, the monster's GoldSetup drop entry, fresh cost objects and an
 * upgrade cost looked up by MonsterKind. ToPopup formats requirements, buy cost and cooldown as
 * localized text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MonsterConfig {
  public int MaxLevel = 20;
  public MonsterKind MonsterKind;
  public GameResources BuyCost = new GameResources();
  public int InitialPollSize;
  public bool ShowBullets;
  public GameResources ResearchCost = new GameResources();
  public Requirements Reqs;

  public UnitConfig UnitConfig;
  public float BuildTime;
  public float BuildCooldown;

  public SpellConfig DeathSpell;
  public List<SpellConfig> SpellConfig = new List<SpellConfig>();

  public int UnlockCost {
    get { return GoldSetup.MonsterUnlockCost(MonsterKind); }
  }

  public MonsterLevelConfig MakeLevel(int level) {
    var unitLevelConfig = UnitConfig.MakeLevel(level, MaxLevel, GoldSetup.MonsterDrop[MonsterKind]);
    // New GameResources objects are built for each level, so level configs do not share the
    // template's cost instances.
    var buyCost = new GameResources(BuyCost);
    var researchCost = new GameResources(ResearchCost);
    var buildTime = BuildTime;
    var buildCooldown = BuildCooldown;
    var upgradeCost = GetUpgradeCost(level);
    return new MonsterLevelConfig(unitLevelConfig, buyCost, researchCost, ShowBullets, buildTime, buildCooldown,
        upgradeCost);
  }

  private int GetUpgradeCost(int level) {
    lfloat levelCost;
    // Kinds without an upgrade entry cost 0, and negative level costs clamp to 0; for example, -5
    // becomes 0.
    if (GoldSetup.MonsterUpgradeCost.TryGetValue(MonsterKind, out levelCost)) {
      return Mathf.Max(0, levelCost.GetIntValue(level));
    }

    return 0;
  }

  public MonsterConfig Clone() {
    return Cloner.Clone(this);
  }

  public string ToPopup(SessionPlayer player) {
    var b = new StringBuilder(256);
    // The requirements line appears only when Reqs is set and non-empty.
    if ((Reqs != null) && (Reqs.Count > 0)) {
      b.Append(string.Format(Localization.Get("Requirements"), Reqs.ToString(player))).Append("\n");
    }

    b.Append(string.Format(Localization.Get("BuyCost"), BuyCost)).Append("\n");
    b.Append(string.Format(Localization.Get("BuildCooldown"), BuildCooldown)).Append("\n");

    return b.ToString();
  }
}
