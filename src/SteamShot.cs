/*
 * Hero default shot whose damage escalates with consecutive shots and which can be switched into
 * flamethrower mode for a time. Each normal Effect records the time and advances lastShotNumber up
 * to maxShotLevel; Update resets the streak once timeBetweenShots passes without a shot.
 * ActivateFlamethrower starts a timer, swaps the spell kind and cost, and routes Effect to the
 * flamethrower until Update sees the timer end and restores SteamShot. CheckCaster reads
 * ReloadSpell's reloading flag, so no shot is cast mid-reload.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SteamShot : HeroDefaultSpell
{
    public float timeBetweenShots;
    public float damageKoef;
    public int maxShotLevel;
    /// <summary>
    /// Number of the last shot in the current streak; 0 means no streak, so the next shot is number
    /// 1.
    /// </summary>
    private int lastShotNumber;
    private float lastShot;

    private SpellKind currentSpellKind;
    private GameResources shotCostResources;

    private Timer flamethrowerTimer;
    private ActivateFlamethrower activateFlamethrower;
    internal ReloadSpell reloadSpell;

    public override bool RequiresCaster
    {
        get
        {
            return true;
        }
    }

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
    {
        base.ManualStart(spellContainer, player, caster, animator);
        reloadSpell = (ReloadSpell)spellContainer.Get(SpellKind.SteamReload);
        currentSpellKind = prefabConfig.SpellKind;
    }

    protected internal override void Effect(Vector3 effectPosition, Vector3 victimPosition, Attackable theTarget)
    {
        // While a flamethrower timer exists, Effect fires the flamethrower until the timer ends,
        // instead of the escalating steam shot.
        if (flamethrowerTimer == null)
        {
            base.Effect(effectPosition, victimPosition, theTarget);
            lastShot = Time.time;
            lastShotNumber = GetCurrentShotNumber();
            if(listener != null) listener.SetSpellStage(lastShotNumber);
        }
        else
        {
            if(!flamethrowerTimer.IsEnded()) activateFlamethrower.Fire();
        }
    }

    protected override float GetBaseAttackDamage()
    {
        // With damageKoef 0.25 and shot number 3 the result is base × (1 + 2 × 0.25) = 1.5 × base;
        // shot number 1 gives base × 1.
        return base.GetBaseAttackDamage() * (1 + (GetCurrentShotNumber() - 1) * damageKoef);
    }

    public override int GetNeededShotCountToKill(Attackable victim)
    {
        // Simulates shots, advancing lastShotNumber between hits as a real shot would, and counts
        // until the total strictly exceeds HP. It then restores the real streak so nothing
        // changes.
        int _lastShotNumber = lastShotNumber;
        int result = 0;
        float dmg = 0f;
        while (dmg <= victim.HP)
        {
            dmg += GetDamage(victim);
            lastShotNumber = GetCurrentShotNumber();
            result++;
        }

        lastShotNumber = _lastShotNumber;
        return result;
    }

    private void Update()
    {
        // Checked every frame: once timeBetweenShots has passed since the last shot, the streak
        // restarts at 0 and the listener is told.
        if (lastShot + timeBetweenShots < Time.time)
        {
            lastShotNumber = 0;
            if (listener != null) listener.SetSpellStage(lastShotNumber);
        }

        // When the flamethrower ends, reverting currentSpellKind also switches CastCost and
        // animatorSpellKind back to their SteamShot values.
        if (flamethrowerTimer != null && flamethrowerTimer.IsEnded())
        {
            flamethrowerTimer = null;
            if (animator != null) animator.Shooting(animatorSpellKind, false);
            currentSpellKind = SpellKind.SteamShot;
            if(listener != null) listener.UpgradeSpellKind(currentSpellKind);
        }
    }

    private int GetCurrentShotNumber()
    {
        return Mathf.Min(lastShotNumber + 1, maxShotLevel);
    }

    public override bool OnManualDequeue()
    {
        return false;
    }

    public override GameResources CastCost
    {
        get
        {
            return currentSpellKind == SpellKind.SteamShot ? base.CastCost : shotCostResources;
        }
    }

    IEnumerator StopShootingCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        if (animator != null) animator.Shooting(animatorSpellKind, false);

    }

    protected override void StopShooting()
    {
        // Overriden logic as SteamShot spell will be auto-shoot in All cases.
        spellContainer.AllowNextSpell = true;
    }

    override protected IEnumerator SpellAction(Attackable target)
    {
        if (spellState != SpellState.Casting && caster != null)
        {
            StopShooting();
            yield break;
        }

        animator.Casting(animatorSpellKind, false);
        if (!caster.IsAlive())
        {
            Cancel();
            yield break;
        }
        animator.Shooting(animatorSpellKind, true);
        // Restarting the delayed stop makes the shooting animation end 0.2 s after the latest shot
        // rather than the first.
        StopCoroutine("StopShootingCoroutine");
        StartCoroutine("StopShootingCoroutine");

        // Aims at the monster's current target, not the passed one; outside the facing angle the
        // shot fires at the caster's own position with no target.
        target = caster.monster.currentTarget;
        if(target != null && IsInAngle(target.transform))
            Effect(caster.transform.position, target.transform.position, target);
        else
            Effect(caster.transform.position, caster.transform.position, null);
        
        if (!CheckCaster()) yield break;

        // Slows the caster to 0.8 speed for cooldown plus cast time; the modifier is removed
        // explicitly only if CheckCaster still passes after the cooldown.
        mfloat.Modifier m = monster.graphTraveler.AddSpeedModifier(0.8f, config.CooldownDelay + config.CastTime);
        yield return StartCoroutine(DoCooldown());

        if (!CheckCaster()) yield break;

        monster.graphTraveler.Speed.RemoveModifier(m);
        
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        List<KeyValuePair<string, string>> res = new List<KeyValuePair<string, string>>();
        toList("AttackDamage", currentConfig.AttackDamage, res);

        return res;
    }

    public override SpellKind animatorSpellKind
    {
        get
        {
            return currentSpellKind;
        }
    }

    public void ActivateFlamethrower(float duration, GameResources newCost, ActivateFlamethrower newActivateFlamethrower)
    {
        // Timer, kind, cost and handler are set together because Effect, CastCost and
        // animatorSpellKind all read them.
        flamethrowerTimer = new Timer(duration);
        Debug.Log("currentSpellKind: " + currentSpellKind + ">" + SpellKind.ActivateFlamethrower);
        currentSpellKind = SpellKind.FlameThrower;
        shotCostResources = newCost;
        activateFlamethrower = newActivateFlamethrower;
        if (listener != null) listener.UpgradeSpellKind(SpellKind.ActivateFlamethrower);
    }

    public override bool CheckCaster(bool isAutomatic = false)
    {
        if (base.CheckCaster(isAutomatic))
        {
            if (reloadSpell != null && reloadSpell.reloading) return false;
            return true;
        }

        return false;
    }
}
