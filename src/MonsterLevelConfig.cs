/// <summary>
/// Holds one monster level's settings: its unit config, buy and research costs, build time and
/// cooldown, and upgrade cost, all set once by the constructor, plus a bullet-display flag.
/// </summary>
public class MonsterLevelConfig {
  public MonsterLevelConfig(
    UnitLevelConfig unitConfig, 
    GameResources buyCost, 
    GameResources researchCost, 
    bool showBullets,
    float buildTime, 
    float buildCooldown, 
    int upgradeCost) { 
    UnitLevelConfig = unitConfig;
    BuyCost = buyCost;
    ResearchCost = researchCost;
    BuildTime = buildTime;
    BuildCooldown = buildCooldown;
    ShowBullets = showBullets;
    // The int argument goes through an explicit cast to pint, the type the property stores.
    UpgradeCost = (pint) upgradeCost;
  }

  public UnitLevelConfig UnitLevelConfig { get; private set; }

  public GameResources BuyCost { get; private set; }

  public GameResources ResearchCost { get; private set; }

  public float BuildTime { get; private set; }

  public float BuildCooldown { get; private set; }

  public pint UpgradeCost { get; private set; }

  /// <summary>
  /// Unlike the properties, this is a public field, so any caller can change it after construction.
  /// </summary>
  public bool ShowBullets;
}
