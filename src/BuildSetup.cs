/*
 * Builds the scene catalogue when the type is first used. InstantScenes is filled inline, with
 * each scene mapped to itself. The static constructor then assembles OtherPacks from each
 * campaign's level list and from every multiplayer scene set, in the listed order.
 */
using System.Collections.Generic;

/// <summary>
/// Which scenes ship with the build and which come in packs that are fetched later: each campaign's
/// levels (level name to scene) and the skirmish and multiplayer maps.
/// </summary>
public static class BuildSetup
{
    public static ScenesPack InstantScenes = new ScenesPack(Pack.Instant, false) {
        { "LoadingVersus", "LoadingVersus" },
        { "UpgradeScreen", "UpgradeScreen" },
        { "FinalScreen", "FinalScreen" },
    };

    public static List<ScenesPack> OtherPacks;

    static BuildSetup() {
        OtherPacks = new List<ScenesPack> {
            CampaignPack(Campaign.HumanCampaign, Pack.HumanCampaign),
            MultiplayerPack(),
            CampaignPack(Campaign.NatureCampaign, Pack.NatureCampaign),
            CampaignPack(Campaign.DemoCampaign, Pack.DemoCampaign),
        };
    }

    private static ScenesPack CampaignPack(Campaign campaign, Pack pack) {
        var result = new ScenesPack(pack, false);
        CampaignConfig config;
        // A campaign missing from CampaignSetup, or one with no level list, yields an empty pack
        // instead of failing.
        if (CampaignSetup.Campaigns.TryGetValue(campaign, out config) && config.Levels != null) {
            foreach (var level in config.Levels) {
                var name = level.GetLevelName();
                // Levels without a name or a scene are skipped. A repeated level name keeps its
                // first scene, so Add never meets a duplicate key.
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(level.Scene) && !result.ContainsKey(name)) {
                    result.Add(name, level.Scene);
                }
            }
        }
        return result;
    }

    private static ScenesPack MultiplayerPack() {
        var result = new ScenesPack(Pack.Network, false);
        foreach (var set in MultiplayerSetup.ScenesSets.Values) {
            foreach (var scene in set) {
                // A scene listed in several sets is added once, keyed by its own name.
                if (!result.ContainsKey(scene)) {
                    result.Add(scene, scene);
                }
            }
        }
        return result;
    }
}
