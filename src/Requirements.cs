using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// What must be researched before a unit, spell or building can be unlocked: all of the listed
/// spell levels.
/// </summary>
public class Requirements : IEnumerable<SpellRequirement>
{
    private readonly List<SpellRequirement> items = new List<SpellRequirement>();

    public int Count {
        get { return items.Count; }
    }

    public void Add(SpellRequirement requirement) {
        items.Add(requirement);
    }

    public bool Fits(SessionPlayer player) {
        foreach (var item in items) {
            if (!item.Fits(player)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when nothing is required, or when at least one requirement is met.
    /// </summary>
    public bool FitsAtLeastOne(SessionPlayer player) {
        if (items.Count == 0) {
            return true;
        }
        foreach (var item in items) {
            if (item.Fits(player)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether reaching this level of that kind is one of the requirements.
    /// </summary>
    public bool IsAffectedByGeneric(SomeKind kind, int currentLevel) {
        if (kind == null || kind.spellKind == SpellKind.None) {
            return false;
        }
        foreach (var item in items) {
            if (item.spellKind == kind.spellKind && item.level == currentLevel) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The requirements not met yet, as text.
    /// </summary>
    public string Lacking(SessionPlayer player) {
        var text = new StringBuilder();
        foreach (var item in items) {
            if (!item.Fits(player)) {
                if (text.Length > 0) text.Append(", ");
                text.Append(item);
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Tells the player in a popup what is still missing; nothing when all is met.
    /// </summary>
    public void PopupLacking(SessionPlayer player) {
        foreach (var item in items) {
            if (!item.Fits(player)) {
                GuiBase.ShowSmallItemPopup(SdUtils.GetSpriteName(item.spellKind),
                    string.Format(Localization.Get("Requirements"), Lacking(player)));
                return;
            }
        }
    }

    /// <summary>
    /// The requirements, each green when met and red when not.
    /// </summary>
    public string ToString(SessionPlayer player) {
        var text = new StringBuilder();
        foreach (var item in items) {
            if (text.Length > 0) text.Append(", ");
            text.Append(item.Fits(player) ? "[00ff00]" : "[ff0000]").Append(item).Append("[-]");
        }
        return text.ToString();
    }

    public Requirements Clone() {
        var clone = new Requirements();
        foreach (var item in items) {
            clone.Add(item.Clone());
        }
        return clone;
    }

    public IEnumerator<SpellRequirement> GetEnumerator() {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
