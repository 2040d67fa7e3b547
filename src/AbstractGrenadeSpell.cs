/*
 * Base class for spells that throw a networked grenade in an arc from the caster's launch point to
 * a point ahead of the caster along its graph. SpellAction starts the throw, waits the cast time
 * and stops if casting was interrupted. It then runs the subclass's waits on either side of
 * starting the cooldown, and finally launches the grenade with a velocity chosen to reach
 * TargetPoint after config.Duration. ManualStart must run before a cast, because it finds the
 * rightHand transform that LaunchPoint reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class AbstractGrenadeSpell : AttackSpell
{
	public Transform grenadePrefab;
    public Transform Explosion;
    protected Transform weaponSlot;
    protected Transform grenadeTransform;
    protected Transform rightHand;

    public override bool WantsTarget
    {
        get { return false; }
    }
    /// <summary>
    /// Prediction is on only when the config enables it and does not also disable it.
    /// </summary>
    protected override bool UsePrediction
    {
        get { return config.UsePrediction && !config.DisablePrediction; }
    }

    protected abstract System.Collections.IEnumerator WaitBeforeCooldown();
    protected abstract System.Collections.IEnumerator WaitAfterCooldown();    
    protected abstract void StartThrowing();

    protected override IEnumerator SpellAction(Attackable target)
    {
        yield return StartCoroutine(AbstractGrenadeSpellAction(target));
    }
    protected IEnumerator AbstractGrenadeSpellAction(Attackable target)
    {
        StartThrowing();

        yield return new WaitForSeconds(config.CastTime);        

        // An interrupted cast stops shooting and throws nothing; with a null caster the sequence
        // carries on.
        if(spellState != SpellState.Casting && caster != null)
        {
            StopShooting();
            yield break;
        }

        yield return StartCoroutine(WaitBeforeCooldown());
        // The cooldown coroutine is started without being awaited, so it runs alongside
        // WaitAfterCooldown.
        StartCoroutine(DoCooldown(comboCharge:true));

        yield return StartCoroutine(WaitAfterCooldown());

        // If the caster died during the waits, no grenade is launched and the shooting animation
        // is not wound down here.
        if (!Attackable.IsAlive(caster))
        {
            yield break;
        }

        OnLaunch();
        Vector3 c_velocity = GetVelocity();
        // By default GetTime returns the same Duration that GetVelocity solved for.
        LaunchGrenade(c_velocity, GetTime(c_velocity,TargetPoint));

        //Свернуть анимацию выстрела
        if (caster != null)
        {
            StartCoroutine(StopShootingRoutine());
        }
    }
    protected virtual void LaunchGrenade(Vector3 velocity, float flightTime)
    {
        Transform t = NetworkLogic.NetworkInstantiate(grenadePrefab, LaunchPoint, Quaternion.identity);
        var script = t.GetComponent<AbstractGrenadeScript>();
        
        script.ManualStart(velocity, flightTime, config, player, this);
    }
    protected virtual float GetTime(Vector3 velocity, Vector3 targetPoint)
    {
        return config.Duration;
    }
    protected virtual Vector3 GetVelocity()
    {
        var vector3 = TargetPoint - LaunchPoint;

        // Solves d = v*T + g*T²/2 for v. For d = (10,0,0), T = 2 and g = (0,-9.81,0), v = (5,
        // 9.81, 0).
        return vector3 / config.Duration - Physics.gravity * config.Duration / 2;
    }
    protected Vector3 LaunchPoint
    {
        get { return  rightHand.position; }
    }
    protected virtual Vector3 TargetPoint
    {
        // The target is a position shifted AttackRange2 along the caster's WantDirection, not the
        // location of any enemy.
        get { return  caster.graphTraveler.GetFakeShiftedPosition(config.AttackRange2, caster.graphTraveler.WantDirection); }
    }
    protected virtual void OnLaunch()
    {
        //Анимация выстрела
        if (animator != null)
        {
            animator.Shooting(animatorSpellKind);
            animator.Casting(animatorSpellKind, false);
        }
    }

    //устанавливаем правильную точку старта
    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
	{
        base.ManualStart(spellContainer, player, caster, animator);

        if (caster != null)
        {   
            // The search includes the caster's own transform; if several children match, the last
            // one found wins.
            Transform[] childs = caster.GetComponentsInChildren<Transform>();
            for (int i = 0; i < childs.Length; i++)
            {
                Transform child = childs[i];
                if (child.tag == "launchPoint")
                {
                    rightHand = child;
                }
                if (child.tag == "weaponSlot1")
                {
                    weaponSlot = child;
                }
                if (child.name == "Grenade_Grp")
                {
                    grenadeTransform = child;
                }
            }
            // Without a tagged launch point, grenades start from the caster's root position.
            if (rightHand == null)
            {
                Debug.LogError("Failed to find object with TagLaunchPoint!!! Expect NPE at GrenadeSpell");
                rightHand = caster.transform;
            }
        }
    }
}
