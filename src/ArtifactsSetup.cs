using System.Collections.Generic;

/// <summary>
/// The artifacts the game names (the campaign's gift, the shop's special offers), which units drop
/// them, and how many artifacts each hero slot holds (None: the backpack's starting size). A sale
/// brings less than the shop's price (ArtifactsConfig.BuyPriceGold) at every level.
/// </summary>
public static class ArtifactsSetup
{
    public static Dictionary<ArtifactKind, ArtifactsConfig> Artifacts = new Dictionary<ArtifactKind, ArtifactsConfig> {
        {
            ArtifactKind.UltimateRuby, new ArtifactsConfig {
                Icon = "ultimate-ruby", Race = Race.Neutral, Slot = ArtifactSlot.Other, CanSell = false,
                SellPriceGold = 0, UpgradeCostGold = new lfloat(1000, 1000), RandomWeight = 0, MaxArtifactLevel = 1,
            }
        },
        {
            ArtifactKind.PlatinumReactionCatalyst, new ArtifactsConfig {
                Icon = "platinum-reaction-catalyst", Race = Race.Human, Slot = ArtifactSlot.Hand, CanSell = true,
                SellPriceGold = new lfloat(250, 50), UpgradeCostGold = new lfloat(500, 500), RandomWeight = 1,
                AddSkills = new Dictionary<SkillKind, lfloat> { { SkillKind.Luck, new lfloat(0.05f, 0.05f) } },
                MonsterDrop = new Dictionary<MonsterKind, lfloat> { { MonsterKind.SawMachineBoss, 0.2f } },
            }
        },
        {
            ArtifactKind.WisdomCrownOfTheAncients, new ArtifactsConfig {
                Icon = "wisdom-crown", Race = Race.Nature, Slot = ArtifactSlot.Head, CanSell = true,
                SellPriceGold = new lfloat(250, 50), UpgradeCostGold = new lfloat(500, 500), RandomWeight = 1,
                AddSkills = new Dictionary<SkillKind, lfloat> { { SkillKind.Wisdom, new lfloat(0.05f, 0.05f) } },
                MonsterDrop = new Dictionary<MonsterKind, lfloat> { { MonsterKind.ScorpionBoss, 0.2f } },
            }
        },
    };

    public static Dictionary<ArtifactSlot, int> SlotCount = new Dictionary<ArtifactSlot, int> {
        { ArtifactSlot.None, 3 },
        { ArtifactSlot.Head, 1 },
        { ArtifactSlot.Body, 1 },
        { ArtifactSlot.Legs, 1 },
        { ArtifactSlot.Weapon, 1 },
        { ArtifactSlot.Hand, 1 },
        { ArtifactSlot.Other, 1 },
        { ArtifactSlot.Other2, 1 },
    };

    /// <summary>
    /// For each unit kind, the artifacts it may drop and their chance, gathered from the
    /// artifacts' own drop lists.
    /// </summary>
    public static Dictionary<MonsterKind, ArtifactsDropConfig> MonsterDrop = MakeMonsterDrop();

    private static Dictionary<MonsterKind, ArtifactsDropConfig> MakeMonsterDrop() {
        var result = new Dictionary<MonsterKind, ArtifactsDropConfig>();
        foreach (var artifact in Artifacts) {
            if (artifact.Value.MonsterDrop == null) continue;
            foreach (var drop in artifact.Value.MonsterDrop) {
                ArtifactsDropConfig config;
                if (!result.TryGetValue(drop.Key, out config)) {
                    config = new ArtifactsDropConfig();
                    result.Add(drop.Key, config);
                }
                config[artifact.Key] = drop.Value;
            }
        }
        return result;
    }
}
