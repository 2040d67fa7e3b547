using System.Collections.Generic;

/// <summary>
/// The hero skills of each campaign. A skill's value at level 0 is the hero's own stat (hit
/// points, armour ...) or the neutral multiplier, and each level adds a step. The human hero fires
/// bullets and reloads; the others spend energy that regenerates. A side without a campaign
/// (skirmish, multiplayer, developer scenes) keeps its hero's own stats, earns no experience and has
/// no skill levels: it has only the skills read during a battle, at their level-0 value.
/// </summary>
public static class SkillsSetup
{
    private static readonly Dictionary<SkillKind, SkillConfig> NoSkills = new Dictionary<SkillKind, SkillConfig>();

    public static Dictionary<Campaign, Dictionary<SkillKind, SkillConfig>> Skills = new Dictionary<Campaign, Dictionary<SkillKind, SkillConfig>> {
        { Campaign.HumanCampaign, BulletHero() },
        { Campaign.DemoCampaign, BulletHero() },
        { Campaign.NatureCampaign, EnergyHero() },
        { Campaign.AliensCampaign, EnergyHero() },
        { Campaign.None, new Dictionary<SkillKind, SkillConfig> {
            { SkillKind.ReloadSpeed, new SkillConfig { MaxLevel = 0, Value = 2f } },
            { SkillKind.Luck, new SkillConfig { MaxLevel = 0, Value = 1f } },
            { SkillKind.Wisdom, new SkillConfig { MaxLevel = 0, Value = 1f } },
            { SkillKind.UpgradeChance, new SkillConfig { MaxLevel = 0, Value = 0f } },
        } },
    };

    /// <summary>
    /// How likely each skill is offered when the hero levels up, by hero level.
    /// </summary>
    public static Dictionary<SkillKind, lfloat> SkillsWeightForLevelup = new Dictionary<SkillKind, lfloat> {
        { SkillKind.MaxHp, 1f },
        { SkillKind.AutoHealSpeed, 1f },
        { SkillKind.Armor, 1f },
        { SkillKind.Speed, 1f },
        { SkillKind.Vision, 1f },
        { SkillKind.MaxBullets, 1f },
        { SkillKind.ReloadSpeed, 1f },
        { SkillKind.ShotPerMinute, 1f },
        { SkillKind.MaxEnergy, 1f },
        { SkillKind.EnergyRegenSpeed, 1f },
        { SkillKind.Luck, 1f },
        { SkillKind.Wisdom, 1f },
        { SkillKind.UpgradeChance, 1f },
    };

    public static Dictionary<SkillKind, SkillConfig> GetSkillsForCampaign(Campaign campaign) {
        Dictionary<SkillKind, SkillConfig> skills;
        return Skills.TryGetValue(campaign, out skills) ? skills : NoSkills;
    }

    /// <summary>
    /// Null when the campaign's hero has no such skill.
    /// </summary>
    public static SkillConfig GetSkillConfig(Campaign campaign, SkillKind skillKind) {
        SkillConfig config;
        return GetSkillsForCampaign(campaign).TryGetValue(skillKind, out config) ? config : null;
    }

    public static bool ShowInUI(SessionPlayer player, SkillKind skillKind) {
        if (player == null) {
            return false;
        }
        var config = GetSkillConfig(player.CurrentCampaign, skillKind);
        return config != null && config.MaxLevel > 0;
    }

    private static Dictionary<SkillKind, SkillConfig> BulletHero() {
        var skills = CommonSkills();
        skills.Add(SkillKind.MaxBullets, Grow(14, 1));
        skills.Add(SkillKind.ReloadSpeed, Grow(2, -0.1f));
        skills.Add(SkillKind.ShotPerMinute, Grow(300, 15));
        return skills;
    }

    private static Dictionary<SkillKind, SkillConfig> EnergyHero() {
        var skills = CommonSkills();
        skills.Add(SkillKind.MaxEnergy, Grow(14, 1));
        skills.Add(SkillKind.EnergyRegenSpeed, Grow(2, 0.2f));
        return skills;
    }

    private static Dictionary<SkillKind, SkillConfig> CommonSkills() {
        return new Dictionary<SkillKind, SkillConfig> {
            { SkillKind.MaxHp, Grow(1000, 100) },
            { SkillKind.AutoHealSpeed, Grow(30, 3) },
            { SkillKind.Armor, Grow(20, 2) },
            { SkillKind.Speed, Grow(4, 0.1f) },
            { SkillKind.Vision, Grow(14, 0.5f) },
            { SkillKind.Luck, Grow(1, 0.05f) },
            { SkillKind.Wisdom, Grow(1, 0.05f) },
            { SkillKind.UpgradeChance, Grow(0, 0.02f) },
        };
    }

    /// <summary>
    /// A skill worth baseValue at level 0 and step more at each level.
    /// </summary>
    private static SkillConfig Grow(float baseValue, float step) {
        return new SkillConfig { Value = new lfloat(baseValue + step, step) };
    }
}
