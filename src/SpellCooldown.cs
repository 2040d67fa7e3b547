/// <summary>
/// Declares cooldown groups, spell parameter and range kinds, spell states and two listener
/// interfaces. ISpellContainerListener hears spells added and removed. ISpellListener receives
/// cooldown progress as a fill percent plus whole seconds left, price animations, state changes
/// with old and new state, stage numbers and kind upgrades. Members of each enum are numbered by
/// position from 0.
/// </summary>
public enum SpellCooldownGroup
{
    None,
    Global,
    RifleShot,
    Hand,
    Hand2,
    MagicSpell,
    Barrel,
    Steam,
    AntAttack,
}

public enum SpellParamKind
{
    AttackDamage,
    AttackRange,
    AttackRange2,
    EffectPower,
    EffectDuration,
    Duration,
    CooldownDelay,
    CastTime,
    SplashAttackDamage,
    SplashAttackRadius,
    SplashMaxMonsterCount,
    Special1,
}

public enum SpellRange
{
    None,
    Ranged,
    Melee,
}

public enum SpellState
{
    Idle,
    Casting,
    Cooldown,
    Researching,
    Researched,
    Unlocked,
    Locked,
}

public interface ISpellContainerListener
{
    void SpellAdded(Spell spell);

    void SpellRemoved(Spell spell);
}

public interface ISpellListener
{
    void UpdateCooldownPercent(float fillPercent, int secondsLeft);

    void ShowSpellInProcess();

    void HideSpellInProcess();

    void HideQueue();

    void ResetCooldown();

    void ShowQueue();

    void AnimatePrice(GameResources cost);

    void SetState(SpellState newSpellState);

    void SpellStateChanged(SpellState oldState, SpellState newState);

    void SetSpellStage(int stage);

    void UpgradeSpellKind(SpellKind newSpellKind);
}
