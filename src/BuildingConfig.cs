/*
 * Building settings are held per kind, with some values varying by level. MakeLevel resolves those
 * values for a single level into a read-only BuildingLevelConfig. Both classes turn their data
 * into localized popup text. BuildingLevelLimit pairs a building kind with a numeric limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

public class BuildingLevelConfig
{
    public BuildingLevelConfig(UnitLevelConfig unitConfig, float upgradeTime, GameResources resourceGenerationSpeed, GameResources upgradeIngameCost, BuildingRole buildingRole, int researchUnlockCost)
    {
        UnitLevelConfig = unitConfig;

        UpgradeTime = upgradeTime;
        ResourceGenerationSpeed = resourceGenerationSpeed;
        UpgradeIngameCost = upgradeIngameCost;
        

        // The int is converted through pint's cast; MakeLevel has already floored it at 0.
        ResearchUnlockCost = (pint)researchUnlockCost;

        BuildingRole = buildingRole;
    }

    public UnitLevelConfig UnitLevelConfig { get; private set; }

    /// <summary>
    /// How much time does upgrading to the next level.
    /// </summary>
    public float UpgradeTime { get; private set; }

    /// <summary>
    /// How much resource generates every 60sec by current level.
    /// </summary>
    public GameResources ResourceGenerationSpeed { get; private set; }

    public GameResources UpgradeIngameCost { get; private set; }

    public pint ResearchUnlockCost { get; private set; }

    /// <summary>
    /// Additional info for buildings that has unique roles (for precise AI).
    /// </summary>
    public BuildingRole BuildingRole { get; private set; }

    /// <summary>
    /// Builds localized name/value pairs. Only resource generation is listed, and only when its
    /// total is positive, so a level that produces nothing gives an empty list.
    /// </summary>
    public List<KeyValuePair<string, string>> ToPopup()
    {
        var paramList = new List<KeyValuePair<string, string>>();

        if (ResourceGenerationSpeed.GetTotalResources() > 0)
        {
            toList("ResourceGenerationSpeed", ResourceGenerationSpeed.ToString(), paramList);
        }

        return paramList;
    }

    /// <summary>
    /// The key is the localized text for paramName; the value is passed through unchanged.
    /// </summary>
    public static void toList(string paramName, string value, List<KeyValuePair<string, string>> paramList)
    {
        paramList.Add(new KeyValuePair<string, string>(Localization.Get(paramName), value));
    }
}

public class BuildingConfig
{
    public BuildingKind BuildingKind;

    public BuildingRole BuildingRole;

    public UnitConfig UnitConfig;

    public List<SpellConfig> SpellConfig = new List<SpellConfig>();

    public float Zoffset;

    public float ConstructionTime;

    public GameResources ConstructionCost = new GameResources();

    public GameResourcesLevel UpgradeIngameCost = new GameResourcesLevel();

    public lfloat UpgradeTime;

    public GameResourcesLevel ResourceGenerationSpeed = new GameResourcesLevel();

    public Requirements Reqs;

    public int MaxLevel = 1;

    public float ResourceGenerationPeriod = 60;

    public bool AllowInverseForRightPlayer;

    /// <summary>
    /// Resolves every level-dependent value for the given level. Costs and generation go through
    /// GameResources' level constructor and upgrade time through lfloat.GetValue. Unit stats come
    /// from UnitConfig.MakeLevel with MaxLevel and the kind's GoldSetup drop entry. The research
    /// cost comes from the kind's GoldSetup entry, clamped to at least 0.
    /// </summary>
    public BuildingLevelConfig MakeLevel(int level)
    {
        var cost = new GameResources(UpgradeIngameCost, level);

        return new BuildingLevelConfig(UnitConfig.MakeLevel(level, MaxLevel, GoldSetup.BuildingDrop[BuildingKind]), lfloat.GetValue(UpgradeTime, level),
            new GameResources(ResourceGenerationSpeed, level), cost, BuildingRole, 
            Mathf.Max(0, lfloat.GetIntValue(GoldSetup.BuildingResearchUnlockCost[BuildingKind], level)));
    }

    /// <summary>
    /// Each localized string is a format pattern that receives one value; every line ends with a
    /// newline.
    /// </summary>
    public string ToPopup(SessionPlayer player)
    {
        StringBuilder stringBuilder = new StringBuilder(128);

        stringBuilder.AppendFormat(Localization.Get("MaxLevel"), MaxLevel).Append("\n");
        stringBuilder.AppendFormat(Localization.Get("ConstructionTime"), ConstructionTime).Append("\n");
        stringBuilder.AppendFormat(Localization.Get("ConstructionCost"), ConstructionCost).Append("\n");
        
        // The requirements line appears only when Reqs has entries and is rendered for the given
        // player.
        if (Reqs.Count > 0)
        {
            stringBuilder.Append(string.Format(Localization.Get("Reqs"), Reqs.ToString(player))).Append("\n");
        }

        return stringBuilder.ToString();
    }
}

/// <summary>
/// Instances are serializable as a kind-and-limit pair.
/// </summary>
[Serializable]

public class BuildingLevelLimit
{
    public BuildingKind building;

    public int limit;
}
