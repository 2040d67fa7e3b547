/*
 * Refills the caster's energy to maximum after a delay taken from the owner's ReloadSpeed skill,
 * and blocks the linked SteamShot meanwhile. This ManualStart and SteamShot's ManualStart each set
 * SteamShot's reloadSpell link, so the link holds whichever starts last. Effect raises the
 * reloading flag, and it drops when the delay ends or on Cancel; CheckCaster refuses while it is
 * raised.
 */
using System.Collections;
using UnityEngine;

class ReloadSpell : Spell
{
    internal bool reloading = false;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
    {
        base.ManualStart(spellContainer, player, caster, animator);

        SteamShot steamShot = (SteamShot)spellContainer.Get(SpellKind.SteamShot);
        if (steamShot != null)
        {
            steamShot.reloadSpell = this;
        }
    }

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }

    public override bool RequiresCaster
    {
        get
        {
            return true;
        }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return true;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        reloading = true;
        // Started by name, because the string form of StopCoroutine in Cancel only stops
        // coroutines started that way.
        StartCoroutine("ReloadWithDelay");
    }

    IEnumerator ReloadWithDelay()
    {
        float customReloadSpeed = caster.player.sessionPlayer.GetSkillValue(SkillKind.ReloadSpeed);
        yield return new WaitForSeconds(customReloadSpeed);
        caster.SetEnergy(caster.config.MaxEnergy);
        reloading = false;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return false;
    }

    public override void Cancel()
    {
        base.Cancel();
        StopCoroutine("ReloadWithDelay");
        reloading = false;
    }

    public override bool CheckCaster(bool isAutomatic = false)
    {
        if (!reloading)
        {
            if (base.CheckCaster(isAutomatic))
            {
                if (!isAutomatic)
                {
                    // Manual reload is allowed only below max energy; the 0.0001 margin keeps a
                    // full bar that differs by float error from counting as short.
                    return caster.Energy + 0.0001f < caster.config.MaxEnergy;
                }
                else
                {
                    var shoot = caster.monster.SpellContainer.Get(SpellKind.SteamShot);
                    if (shoot != null)
                    {
                        // Automatic reload happens only when energy cannot pay one shot; with cost
                        // 2, energy 1.5 reloads and 2.5 does not. Without a SteamShot it returns
                        // false.
                        bool shootReady = caster.Energy + 0.0001f < shoot.CastCost[ResourceType.Energy];
                        return shootReady;
                    }
                }
            }
        }

        return false;
    }
}
