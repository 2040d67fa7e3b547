/*
 * Chooses the artifacts for one campaign's shop and keeps the choice in static fields. The first
 * call filters ArtifactsSetup.Artifacts, then draws up to maxItemsCount of them by weight without
 * repeats. Later calls for the same campaign return that same dictionary until ClearCache drops
 * it, whatever level or count they pass.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the artifacts the shop offers: of the campaign's race or neutral, not obsolete, with a
/// price and a shop weight, drawn by weight without repeats. The pick stays until ClearCache.
/// </summary>
public static class ShopSetup
{
    private static Dictionary<int, ArtifactInShop> cache;
    private static Campaign cachedCampaign;

    public static void ClearCache() {
        cache = null;
    }

    public static Dictionary<int, ArtifactInShop> GetListOfAvailableArtifacts(Campaign campaign, int maxUnlockedLevel, int maxItemsCount) {
        // The cache is keyed only by campaign; a call for another campaign builds a new pick and
        // replaces the cached one.
        if (cache != null && cachedCampaign == campaign) {
            return cache;
        }
        // An unknown campaign, or one without an initial human player, keeps Race.None, so only
        // neutral and race-less artifacts pass the race filter.
        var race = Race.None;
        CampaignConfig campaignConfig;
        if (CampaignSetup.Campaigns.TryGetValue(campaign, out campaignConfig) && campaignConfig.InitialHumanPlayer != null) {
            race = campaignConfig.InitialHumanPlayer.Race;
        }

        var candidates = new List<KeyValuePair<ArtifactKind, ArtifactsConfig>>();
        foreach (var artifact in ArtifactsSetup.Artifacts) {
            var config = artifact.Value;
            if (config.Obsolete || config.BuyPriceGold == null || config.GetArtifactBuyPrice(Mathf.Max(1, maxUnlockedLevel)) <= 0) continue;
            if (config.Race != Race.Neutral && config.Race != Race.None && config.Race != race) continue;
            if (config.RandomWeight == null || config.RandomWeight.GetValue(Mathf.Max(1, maxUnlockedLevel)) <= 0) continue;
            candidates.Add(artifact);
        }

        var result = new Dictionary<int, ArtifactInShop>();
        while (result.Count < maxItemsCount && candidates.Count > 0) {
            var total = 0f;
            foreach (var candidate in candidates) {
                total += candidate.Value.RandomWeight.GetValue(Mathf.Max(1, maxUnlockedLevel));
            }
            // Roulette draw: with weights 2, 3 and 5 the total is 10, and a ticket of 4.2 drops to
            // 2.2 and then to -0.8, picking the second candidate. If rounding leaves the ticket at
            // or above zero after the loop, the last candidate is taken.
            var ticket = Random.Range(0f, total);
            var index = candidates.Count - 1;
            for (int i = 0; i < candidates.Count; i++) {
                ticket -= candidates[i].Value.RandomWeight.GetValue(Mathf.Max(1, maxUnlockedLevel));
                if (ticket < 0) {
                    index = i;
                    break;
                }
            }
            var picked = candidates[index];
            // The picked artifact leaves the candidates, so none appears twice; the result's keys
            // run 0, 1, 2 in draw order.
            candidates.RemoveAt(index);
            result.Add(result.Count, new ArtifactInShop { ArtifactKind = picked.Key, Config = picked.Value });
        }

        cache = result;
        cachedCampaign = campaign;
        return result;
    }
}
