/// <summary>
/// Carries the credited amount and reward type returned for an activated gift.
/// </summary>
public class ActivateGiftResponse
{
    public int amount;
    public RewardType rewardType;
    string giftName;
}
