/*
 * Pairs a reward type with an amount and credits it through the integration service as bonus
 * income. Only rubies and lives are credited; other types match no case and do nothing.
 */
using System;
using Object = System.Object;

public class Reward
{
    public RewardType rewardType;
    public int amount;

    public Reward()
    {
    }

    public Reward(RewardType rewardType, int amount)
    {
        this.rewardType = rewardType;
        this.amount = amount;
    }

    public void Process(IntegrationService integrationService)
    {
        switch (rewardType)
        {
            case RewardType.RUBIES:
                integrationService.Add(WealthType.RUBIES, amount, TransactionType.BonusIncome);
                break;
            case RewardType.LIFE:
                integrationService.Add(WealthType.LIVES, amount, TransactionType.BonusIncome);
                break;
        }
    }
}

public class RubiesReward : Reward
{
    public RubiesReward(int amount)
    {
        this.rewardType = RewardType.RUBIES;
        this.amount = amount;
    }

    /// <summary>
    /// This method hides the base method rather than overriding it, so it runs only through a
    /// RubiesReward reference. It credits Session.IntegrationService as a rubies purchase and
    /// ignores the passed service.
    /// </summary>
    public void Process(IntegrationService integrationService)
    {
        Session.IntegrationService.Add(WealthType.RUBIES, amount, TransactionType.PurchaseRubies);
    }
}
