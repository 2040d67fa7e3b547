/*
 * A grenade whose effect adds an invisible region at its position, sized and timed by the config's
 * EffectPower, EffectDuration and Special1.
 */
using UnityEngine;

public class SmokeGrenadeScript : AbstractGrenadeScript
{
    protected override void Effect(SpellLevelConfig config, PlayerClass casterPlayer)
    {
        The.gameLogic.AddInvisibleRegion(transform.position, config.EffectPower, config.EffectDuration, config.Special1);
    }
}
