/// <summary>
/// Enumerates the distinct ways an artifact can be collected.
/// </summary>
public enum ArtifactCollectType
{
    Found,
    Bought,
    GotAsGift,
    CollectedAfterBuySlot,
    CollectedFromEquipScreen,
};
