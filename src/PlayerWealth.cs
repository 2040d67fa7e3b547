/*
 * Declares the wallet contract for rubies, premium status, lives and bonus rubies, and the
 * transaction reasons passed with each spend or local add. Consume returns a bool and takes the
 * reason for the spend. AddLocally also takes the time of the change, and LastHeartIncrease keeps
 * a timestamp alongside the amounts.
 */
using System;

public interface PlayerWealth
{
    int Get(WealthType resourceType);

    void Set(WealthType resourceType, int amount);

    bool HasEnchant(WealthType itemType);

    void GiveEnchant(WealthType itemType);

    bool Consume(WealthType resourceType, int value,TransactionType type);

    DateTime LastHeartIncrease { get; set; }

    void AddLocally(WealthType key, int amount, TransactionType txType, DateTime when);
}

public enum WealthType
{
    RUBIES,
    PREMIUM_ACCOUNT,
    LIVES,
    BONUS_RUBIES,
}

public enum TransactionType
{
    ConvertRubies,
    PurchaseStars,
    Resurrect,
    UpgradeUnit,
    UpgradeSpell,
    UpgradeBuilding,
    UpgradeArtifact,
    RepairArtifact,
    TestConsume,
    PurchaseLives,
    PurchasePremium,
    PurchaseRubies,
    SpendLife,
    ReturnLife,
    LifeIncomeByTimer,
    ConvertRubiesWithBonus,
    RollbackRubies,
    BonusIncome,
}
