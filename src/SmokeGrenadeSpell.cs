using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A grenade spell whose popup shows only the effect duration and the area of effect, read from
/// EffectDuration and EffectPower.
/// </summary>
class SmokeGrenadeSpell : GrenadeSpell
{
    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        var o = new List<KeyValuePair<string, string>>();
        toList("Duration", currentConfig.EffectDuration, o);
        toList("AreaOfEffect", currentConfig.EffectPower, o);
        return o;
    }
}
