/// <summary>
/// As ComputerBuildingTriggerSpells, but triggered by the destruction of the human side's buildings.
/// </summary>
public class HumanBuildingTriggerSpells : ComputerBuildingTriggerSpells
{
    public HumanBuildingTriggerSpells(SpellKind spellKind, float offset, Player player)
        : base(spellKind, offset, player)
    {
    }
}
