/// <summary>
/// A spell Player casts when the computer's main building loses HP: first at HpThreshold of its max
/// HP, then every HpStep lower, at most Count times. The spell aims at the enemy nearest to the
/// point Offset units along x from the main building (negative: to its left).
/// </summary>
public class ComputerMainTriggerSpells
{
    public SpellKind SpellKind;
    public float Offset;
    public float HpThreshold;
    public float HpStep;
    public int Count;
    public Player Player;

    public ComputerMainTriggerSpells(SpellKind spellKind, float offset, float hpThreshold, float hpStep, int count, Player player)
    {
        SpellKind = spellKind;
        Offset = offset;
        HpThreshold = hpThreshold;
        HpStep = hpStep;
        Count = count;
        Player = player;
    }

    public float GetThreshold(int trigger)
    {
        return HpThreshold - HpStep * (trigger - 1);
    }
}
