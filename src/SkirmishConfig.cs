/// <summary>
/// Settings holder whose float fields have defaults, such as an initial tier of 1.5 and a maximum
/// of 4, and whose two flags default to false.
/// </summary>
public class SkirmishConfig
{
	public float InitialTier = 1.5f;

	public float MaxAllowedTier = 4f;

	public float BuildingReconstructionDelay = 5f;

	public bool UnitsBuildingDisabled;

	public bool ResearchTierDisabled;

	public float WoodCrystalsRatio = 2.5555556f;

	public float UnitPriorityCheckInterval = 3f;

	public float GoalImplementorInterval = 0.5f;

	public float StrategyCheckInterval = 1f;

	public float NextTierCheckInterval = 1f;
}
