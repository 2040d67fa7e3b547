using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A spell Player casts when one of the computer's buildings (not its main building) is destroyed,
/// aimed at the enemy nearest to the point Offset units along x from the fallen building. Without
/// curves it is cast on every destruction at once; with curves only on the destructions they cover,
/// after their delay.
/// </summary>
public class ComputerBuildingTriggerSpells : IEnumerable<CBTriggerSpellCurve>
{
    public SpellKind SpellKind;
    public float Offset;
    public Player Player;
    public List<CBTriggerSpellCurve> Curves = new List<CBTriggerSpellCurve>();

    public ComputerBuildingTriggerSpells(SpellKind spellKind, float offset, Player player)
    {
        SpellKind = spellKind;
        Offset = offset;
        Player = player;
    }

    public void Add(CBTriggerSpellCurve curve)
    {
        Curves.Add(curve);
    }

    /// <summary>
    /// The delay before casting on the n-th trigger, or null when it does not cast then.
    /// </summary>
    public float? GetCastDelay(int trigger)
    {
        if (Curves.Count == 0) return 0;
        float? result = null;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result = (result ?? 0) + curve.Delay;
        }
        return result;
    }

    public IEnumerator<CBTriggerSpellCurve> GetEnumerator()
    {
        return Curves.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
