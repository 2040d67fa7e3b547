using System.Collections;
using UnityEngine;

/// <summary>
/// The effect object of a mass attack (blizzard, eruption): after InitialDelay it fires ShotAmount
/// pulses, DelayBetweenShots apart, each hitting the enemies around it, then removes itself.
/// The blizzard and the eruption add their own effects to the pulses.
/// </summary>
public class MassAttackScript : MonoBehaviour {
    public float InitialDelay;
    public float DelayBetweenShots = 1f;
    public int ShotAmount = 1;

    public virtual void ManualStart(SpellLevelConfig config, PlayerClass player) {
        StartCoroutine(Pulses(config, player));
    }

    private IEnumerator Pulses(SpellLevelConfig config, PlayerClass player) {
        yield return new WaitForSeconds(InitialDelay);
        Vector3 center = transform.position;
        for (int i = 0; i < ShotAmount; i++) {
            foreach (var a in The.Cells.GetAttackablesInRange(player.Enemies, center, config.AttackRange2)) {
                if (config.FitCategory(player, a) && InRange(config, a, center)) {
                    a.HitWithConfig(config, player);
                }
            }
            yield return new WaitForSeconds(DelayBetweenShots);
        }
        NetworkLogic.NetworkDestroy(gameObject);
    }

    /// <summary>
    /// True when the unit's body reaches within AttackRange2 of the centre, on the ground plane.
    /// </summary>
    protected bool InRange(SpellLevelConfig config, Attackable attackable, Vector3 center) {
        Vector3 delta = attackable.Position - center;
        delta.y = 0;
        float halfWidth = attackable.config != null ? attackable.config.HalfWidth : 0;
        return delta.magnitude - halfWidth <= config.AttackRange2;
    }
}
