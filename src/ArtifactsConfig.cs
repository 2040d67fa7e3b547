/*
 * Holds per-artifact settings: drop weights keyed by artifact kind, and a config whose prices,
 * costs, probabilities, skill bonuses and spell parameters are lfloat values read at a given
 * artifact level. The constructor sets defaults, and the price and description methods read these
 * values at a given level. ArtifactDescription walks the skill bonuses and then the spell
 * parameters, formatting each value for that level under a localized name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ArtifactsDropConfig : Dictionary<ArtifactKind, lfloat>
{
    public ArtifactsDropConfig()
        : base()
    { }
}

public class ArtifactsConfig
{
    public string Icon;
    public Race Race;
    internal lfloat ShopArtifactLevelMax;
    internal lfloat ShopArtifactLevelMin;
    internal lfloat RandomWeight;
    public Dictionary<SkillKind, lfloat> AddSkills;
    public lfloat SellPriceGold;
    public bool CanSell;
    public lfloat BuyPriceGold;
    public lfloat UpgradeCostGold;
    public lfloat UpgradeProbability;
    public lfloat RepairCostRubies;
    public lfloat RepairCostGold;
    public ArtifactSlot Slot;
    public float DurabilityLifeTime;
    public int MaxArtifactLevel;
    
    public float? ExpireSeconds;
    public Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>> SpellParams;
    public Dictionary<MonsterKind, lfloat> MonsterDrop;

    public Action<Artifact> OnCollectCallback;
    public bool Obsolete;

    public ArtifactsConfig()
    { 
        ShopArtifactLevelMax = new lfloat();
        ShopArtifactLevelMax.Add(new Curve(1, 22, 5f, 0.25f));
        ShopArtifactLevelMax.Add(new Curve(23, int.MaxValue, 10f, 0f));
        
        ShopArtifactLevelMin = new lfloat();
        ShopArtifactLevelMin.Add(new Curve(1, 22, 1f, 0.25f));
        ShopArtifactLevelMin.Add(new Curve(23, int.MaxValue, 10f, 0f));
        
        BuyPriceGold = 1000f;
        UpgradeProbability = new lfloat(0.9f, -0.1f);
        RepairCostRubies = new lfloat(1f, 1f);
        RepairCostGold = new lfloat(1000f, 1000f);
        // 60 * 60 gives 3600.
        DurabilityLifeTime = 60 * 60;
        MaxArtifactLevel = 10;
        // SpellParams and MonsterDrop start as empty dictionaries, while AddSkills is left null
        // until assigned, which is why ArtifactDescription checks it for null.
        SpellParams = new Dictionary<SpellKind, Dictionary<SpellParamKind, lfloat>>();
        MonsterDrop = new Dictionary<MonsterKind, lfloat>();
    }

    internal int GetArtifactBuyPrice(int artifactLevel)
    {
        // The buy price is read from the BuyPriceGold lfloat at the given level as an integer.
        return BuyPriceGold.GetIntValue(artifactLevel);
    }

    public string ArtifactDescription(ArtifactKind kind, int lvl, SessionPlayer player)
    {
        var sb = new StringBuilder();
        if (AddSkills != null)
        {
            foreach (var addition in AddSkills)
            {
                // The suffix stays empty without a player; with one, skills whose config localizes
                // by race append the player's race name to the localization key.
                var suffix = string.Empty;
                if (player != null)
                {
                    var skillConfig = SkillsSetup.GetSkillConfig(player.CurrentCampaign, addition.Key);
                    if (skillConfig.LocalizeByRace)
                        suffix = player.Race.ToString();

                }
                // Each skill line pairs the localized skill name with its level value wrapped in
                // bracket markup, and the value is formatted by GetArtifactVisualSkillUpgrade.
                sb.AppendFormat("{0}: [aaaaaa]{1}[-]", 
                    Localization.Get(addition.Key + suffix),
                    GetArtifactVisualSkillUpgrade(lvl, addition.Key, addition.Value.GetValue(lvl)));
                sb.AppendLine();
            }
        }
        
        if (SpellParams != null)
        {
            foreach (var spell in SpellParams)
            {
                sb.AppendFormat("[aaaaaa]{0}[-]", Localization.Get(spell.Key.ToString()));
                sb.AppendLine();
                var spellConfig = PrefabLibrary.GetSpellPrefabConfig(spell.Key, true);
                var sp = spellConfig.GetComponent<Spell>();
                // When the prefab lacks a Spell or its prefabConfig, an error is logged and that
                // spell's parameters are skipped, though its name line has already been appended.
                if (sp == null || sp.prefabConfig == null)
                {
                    Debug.LogError("No spell for artifact " + kind + " and Spell " + spell.Key);
                    continue;
                }
                foreach (var param in spell.Value)
                {
                    var descParam = sp.GetPopupParam(param.Key, param.Value.GetValue(lvl));
                    sb.AppendLocalizeFormatLine(descParam.Key, descParam.Value);
                }
                
            }
        }
       
        // Trim drops the newline left by the last AppendLine.
        return sb.ToString().Trim();
    }

    private static string GetArtifactVisualSkillUpgrade(int lvl, SkillKind skill, float value)
    {
        switch (skill)
        {
            // Luck and Wisdom values are scaled to whole numbers, so 0.153 becomes 15.3 and rounds
            // to 15; other skills are shown unscaled.
            case SkillKind.Luck:
            case SkillKind.Wisdom:
                return (Mathf.Round(value*100)).NormSigned();
            default:
                return value.NormSigned();
        }
    }
}
