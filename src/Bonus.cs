/*
 * Defines bonus kinds that pair an id and a type tag with a reward source and a Process step that
 * hands the bonus to the integration service. ChainedBonus picks one reward per consecutive day
 * from the stored history, while VipBonus and OneTimeBonus carry a single reward. Process is what
 * BonusSetup calls. The chained and one-time variants append a response to the login data and show
 * the gifts popup, and the VIP and one-time variants credit their reward.
 */
using System;
using System.Collections.Generic;
public abstract class Bonus
{
    public string bonusId;
    public BonusType bonusType;

    /// <summary>
    /// Each subclass answers only one of the two overloads and returns null or throws from the
    /// other; BonusSetup.GetAsBonusResponse turns a null into an exception.
    /// </summary>
    public abstract Reward GetReward();
    public abstract Reward GetReward(int day);
    public abstract void Process(IntegrationService integrationService, BonusHistoryHolder historyHolder);
}


public class ChainedBonus : Bonus
{
    public List<Reward> rewards;//rewards lenght should be equal to days number
    public int days;

    public ChainedBonus(string bonusId, List<Reward> rewards, int days)
    {
        this.bonusType = BonusType.PER_DAY_CHAINED;
        this.bonusId = bonusId;
        this.rewards = rewards;
        this.days = days;
    }

    public override Reward GetReward()
    {
        return null;
    }

    public override Reward GetReward(int day)
    {
        return rewards[day];
    }

    public override void Process(IntegrationService integrationService, BonusHistoryHolder historyHolder)
    {
        // Day stays 0 unless the stored chainedUse is from 1 to days minus 1. With days 7,
        // chainedUse 3 picks rewards[3] and chainedUse 7 falls back to rewards[0].
        int day = 0;
        BonusHistory history = historyHolder.GetHistory(bonusId);
        if (history != null)
        {
            if (history.chainedUse > 0)
            {
                if (history.chainedUse < days)
                {
                    day = history.chainedUse;
                }
            }
            
        }
        integrationService.LoginData.bonuses.Add(BonusSetup.GetAsBonusResponse(this, day));
        integrationService.ShowGiftsAndBonusesPopup(null);
    }
}

public class VipBonus : Bonus
{
    public Reward reward;

    public VipBonus(string bonusId, Reward reward)
    {
        this.bonusType = BonusType.VIP; 
        this.bonusId = bonusId;
        this.reward = reward;
    }

    public override Reward GetReward()
    {
        return reward;
    }

    public override Reward GetReward(int day)
    {
        return null;
    }

    public override void Process(IntegrationService integrationService, BonusHistoryHolder historyHolder)
    {
        reward.Process(integrationService);
    }
}

public class OneTimeBonus : Bonus
{
    public Reward reward;

    public OneTimeBonus(string bonusId, Reward reward)
    {
        this.bonusType = BonusType.ONE_TIME; 
        this.bonusId = bonusId;
        this.reward = reward;
    }

    public override Reward GetReward()
    {
        return reward;
    }

    public override Reward GetReward(int day)
    {
        throw new NotImplementedException();
    }

    public override void Process(IntegrationService integrationService, BonusHistoryHolder historyHolder)
    {
        integrationService.LoginData.bonuses.Add(BonusSetup.GetAsBonusResponse(this));
        integrationService.ShowGiftsAndBonusesPopup(null);
        reward.Process(integrationService);
    }
}
