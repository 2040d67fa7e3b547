/// <summary>
/// As ComputerBuildingTriggerWave, but triggered by the destruction of the human side's buildings.
/// </summary>
public class HumanBuildingTriggerWave : ComputerBuildingTriggerWave
{
    public HumanBuildingTriggerWave(MonsterKind monsterKind, int level, float startDelay, Player player)
        : base(monsterKind, level, startDelay, player)
    {
    }
}
