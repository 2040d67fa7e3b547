/// <summary>
/// What an AI's attempt to cast on its target gave.
/// </summary>
public enum CastResult {
    DoNotCasting,
    Casting,
    NotInAngle,
}
