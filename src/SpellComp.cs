/// <summary>
/// Spell target kinds by effect: a positive (attacking) spell spares friends unless friendly fire
/// is on.
/// </summary>
public static class SpellComp {
    public const SpellTarget Positive = SpellTarget.OnEnemy;
}
