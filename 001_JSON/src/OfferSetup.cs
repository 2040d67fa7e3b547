/// <summary>
/// Special offers: what an offer sells, and how many 32-bit words of shown-offer flags a save
/// keeps for each offer event.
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
