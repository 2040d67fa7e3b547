using UnityEngine;

/// <summary>
/// The effect object of a mass attack (blizzard, eruption): it fires ShotAmount pulses,
/// DelayBetweenShots apart, after InitialDelay.
/// </summary>
public abstract class MassAttackScript : MonoBehaviour
{
    public float InitialDelay;
    public float DelayBetweenShots = 1f;
    public int ShotAmount = 1;

    public abstract void ManualStart(SpellLevelConfig config, PlayerClass player);

    /// <summary>
    /// True when the unit's body reaches within AttackRange2 of the centre, on the ground plane.
    /// </summary>
    protected bool InRange(SpellLevelConfig config, Attackable attackable, Vector3 center)
    {
        Vector3 delta = attackable.Position - center;
        delta.y = 0;
        float halfWidth = attackable.config != null ? attackable.config.HalfWidth : 0;
        return delta.magnitude - halfWidth <= config.AttackRange2;
    }
}
