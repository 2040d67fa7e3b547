/// <summary>
/// Needs the hero spell researched to at least the given level.
/// </summary>
public class SpellRequirement
{
    public SpellKind spellKind;
    public int level;

    public SpellRequirement(SpellKind spellKind, int level) {
        this.spellKind = spellKind;
        this.level = level;
    }

    public bool Fits(SessionPlayer player) {
        return player != null && player.GetSpellLevel(spellKind) >= level;
    }

    public SpellRequirement Clone() {
        return new SpellRequirement(spellKind, level);
    }

    public override string ToString() {
        return Localization.Get(spellKind.ToString()) + " " + level;
    }
}
