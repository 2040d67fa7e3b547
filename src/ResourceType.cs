/// <summary>
/// Kinds of resource the game names, with None as the last value.
/// </summary>
public enum ResourceType
{
    Wood,
    Crystal,
    Energy,
    Gold,
    Ruby,
    Life,
    Star,
    PremiumAccount,
    Gift,
    None,
}
