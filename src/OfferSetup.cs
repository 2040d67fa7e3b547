using System;
using System.Collections.Generic;

/// <summary>
/// Special offers: what an offer sells, each offer id's offer, the ids each offer event offers, and
/// how many 32-bit words of shown-offer flags a save keeps for each offer event.
/// </summary>
public static class OfferSetup
{
    public enum OfferKind
    {
        None,
        PremiumAccount,
        Artifact,
        Monster,
        Spell,
        Building,
        Gold,
    }

    public static int OfferMaskCount = 1;

    /// <summary>
    /// The ids each event offers, in the order they are offered.
    /// </summary>
    public static Dictionary<OfferEvent, OfferId[]> EventOffers = new Dictionary<OfferEvent, OfferId[]> {
        { OfferEvent.GameStart, new[] { OfferId.PremiumAccount, OfferId.Jetpack, OfferId.Hammer, OfferId.Boiler, OfferId.PlatinumReactionCatalyst } },
        { OfferEvent.LevelLose, new[] { OfferId.Gold, OfferId.ChainLightning, OfferId.ElfArcher, OfferId.PredatorFlower, OfferId.WisdomCrownOfTheAncients } },
    };

    /// <summary>
    /// Each id's offer, from its name: the premium account, a gold pack, or the unit, building,
    /// spell or artifact of that name, with its race. An id that names none of them has no offer.
    /// </summary>
    public static Dictionary<OfferId, Offer> Offers = MakeOffers();

    private static Dictionary<OfferId, Offer> MakeOffers() {
        var result = new Dictionary<OfferId, Offer>();
        foreach (OfferId id in Enum.GetValues(typeof(OfferId))) {
            string name = id.ToString();
            var offer = new Offer();
            if (Enum.TryParse(name, out offer.OfferKind)) {
                // The premium account and gold are kinds of their own (None names nothing).
            } else if (Enum.TryParse(name, out offer.MonsterKind)) {
                offer.OfferKind = OfferKind.Monster;
                offer.Race = MonstersSetup.GetMonsterConfig(offer.MonsterKind).UnitConfig.Race;
            } else if (Enum.TryParse(name, out offer.BuildingKind)) {
                offer.OfferKind = OfferKind.Building;
                offer.Race = BuildingsSetup.GetBuildingConfig(offer.BuildingKind).UnitConfig.Race;
            } else if (Enum.TryParse(name, out offer.SpellKind)) {
                offer.OfferKind = OfferKind.Spell;
                offer.Race = SpellsSetup.GetSpellConfig(offer.SpellKind).Race;
            } else if (Enum.TryParse(name, out offer.ArtifactKind)) {
                // Level 1: the shop's roll of a level follows the session player, which the main menu has not.
                offer.OfferKind = OfferKind.Artifact;
                offer.ArtifactLevel = 1;
                offer.Race = ArtifactsSetup.Artifacts[offer.ArtifactKind].Race;
            }
            if (offer.OfferKind != OfferKind.None) result.Add(id, offer);
        }
        return result;
    }

    public class Offer
    {
        public OfferKind OfferKind;
        public MonsterKind MonsterKind;
        public SpellKind SpellKind;
        public BuildingKind BuildingKind;
        public GoldPack GoldPack;
        public ArtifactKind ArtifactKind;
        public int ArtifactLevel;
        /// <summary>
        /// The race of what is offered (None for the premium account and gold).
        /// </summary>
        public Race Race;

        /// <summary>
        /// The offered artifact as a shop item (its level rolled by the shop when 0).
        /// </summary>
        public ArtifactInShop GetArtifactInShop() {
            ArtifactsConfig config;
            if (!ArtifactsSetup.Artifacts.TryGetValue(ArtifactKind, out config)) {
                return null;
            }
            return new ArtifactInShop { ArtifactKind = ArtifactKind, Config = config, Level = ArtifactLevel };
        }

        public override string ToString() {
            return OfferKind + " " + MonsterKind + " " + SpellKind + " " + BuildingKind + " " + GoldPack + " " + ArtifactKind;
        }
    }
}
