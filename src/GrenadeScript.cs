using UnityEngine;

public class GrenadeScript : AbstractGrenadeScript
{
    protected override void Effect(SpellLevelConfig config, PlayerClass casterPlayer)
    {
        // Splashes at the grenade's position, hitting only targets that fit the config's category
        // for the casting player.
        AttackSpell.EffectSplash(transform.position, Quaternion.identity, null, config, null, casterPlayer, target => config.FitCategory(casterPlayer, target));
    }
}
