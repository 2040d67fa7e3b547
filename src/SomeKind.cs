/// <summary>
/// One unit, spell or building kind; the other two kinds stay None.
/// </summary>
public class SomeKind
{
    public MonsterKind monsterKind;
    public SpellKind spellKind;
    public BuildingKind buildingKind;

    public SomeKind(MonsterKind monsterKind) {
        this.monsterKind = monsterKind;
    }

    public SomeKind(BuildingKind buildingKind) {
        this.buildingKind = buildingKind;
    }

    public override string ToString() {
        if (buildingKind != BuildingKind.None) return buildingKind.ToString();
        if (spellKind != SpellKind.None) return spellKind.ToString();
        return monsterKind.ToString();
    }
}
