/*
 * A global earthquake that needs no caster or target. SpellAction spawns a networked
 * EarthquakeScript with the player and config, then starts the cooldown. GetVictims scores every
 * unit that passes the category filter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Earthquake : AttackSpell
{
    public Transform EarthquakeScript;

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }

    public override bool RequiresCaster
    {
        get { return false; }
    }

    /// <summary>
    /// Left empty, so cancelling has no effect on this spell.
    /// </summary>
    public override void Cancel()
    {
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        if (spellState != SpellState.Casting && caster != null) {
            StopShooting();
            yield break;
        }    

        Transform eqscript = NetworkLogic.NetworkInstantiate(EarthquakeScript);
        eqscript.GetComponent<EarthquakeScript>().ManualStart(player, config);

        // Not yielded, so SpellAction ends at once while the cooldown runs as its own coroutine.
        StartCoroutine(DoCooldown());
    }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) 
    {
        List<KeyValuePair<Attackable, float>> victims = new List<KeyValuePair<Attackable, float>>();
        foreach (var unit in The.Cells.GetAllUnits()) {
            if (CanBeTargeted(unit)) {
                // MaxFireAngle acts as a multiplier here, the same count that ToPopup shows before
                // the damage.
                victims.Add(new KeyValuePair<Attackable, float>(unit, GetDamage(unit) * config.MaxFireAngle));
            }
        }
        return victims;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        // Always false, so no unit is ranked above another.
        return false;
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return FitCategory(victim);
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        var list = new List<KeyValuePair<string, string>>();
        // The row appears only for positive damage. For example, MaxFireAngle 3 and AttackDamage
        // 10 show as "3x10".
        if (currentConfig.AttackDamage > float.Epsilon) {
            toList("AttackDamage", string.Format("{0}x{1}", currentConfig.MaxFireAngle, currentConfig.AttackDamage), list);
        }

        list.AddRange(base.ToPopup(currentConfig, kind));
        return list;
    }

}
