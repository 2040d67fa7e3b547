/*
 * Handles a ground-targeted area spell. A position comes from touch input or, on Activated, from
 * the best victim. AimAt stores it and, for the local player, shows a marker there. SpellAction
 * consumes the stored position, removes the marker, and network-spawns MassAttackEffect at that
 * point with this spell's config and player, then starts the cooldown. The damage comes from the
 * spawned MassAttackScript, and GetVictims estimates it as per-shot damage times ShotAmount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class MassAttackSpell : AttackSpell
{
    public Transform AimPointPrefab;

    public MassAttackScript MassAttackEffect;

    public override bool WantsTarget { get { return false; } }

    public override TouchInputKind RequiresTouchInput { get { return TouchInputKind.GraphPosition; } }

    public override bool RequiresCaster { get { return false; } }

    /// <summary>
    /// Unlike the base check, this does not test whether the victim is alive or predicted alive.
    /// </summary>
    public override bool CanBeTargeted(Attackable victim)
    {
        return player.IsEnemy(victim.player) && FitCategory(victim);
    }

    private Transform aimPoint;

    private Vector3 targetPoint;

    public override void Cancel()
    {
        // Removes any aim marker so it does not stay visible after the cast is cancelled.
        if (aimPoint != null)
        {
            GameObject.Destroy(aimPoint.gameObject);
            aimPoint = null;
        }
        base.Cancel();
    }

    protected override IEnumerator SpellAction(Attackable target)
    {
        if (aimPoint != null)
        {
            GameObject.Destroy(aimPoint.gameObject);
            aimPoint = null;
        }
        // The stored aim is used once and cleared. Without one, the code falls back to the
        // target's transform, so target must then be non-null.
        if (aimPosition != null)
        {
            targetPoint = aimPosition.Value;
            aimPosition = null;
        }
        else
        {
            targetPoint = target.transform.position;
        }
        // If casting ended while a caster exists, shooting stops and nothing is spawned.
        if (spellState != SpellState.Casting && caster != null)
        {
            StopShooting();
            yield break;
        }
        if (animator != null)
        {
            animator.Shooting(animatorSpellKind, true, null);
            animator.Casting(animatorSpellKind, false);
        }

        Transform t = NetworkLogic.NetworkInstantiate(MassAttackEffect.transform, targetPoint, Quaternion.identity);
        t.GetComponent<MassAttackScript>().ManualStart(config, player);
        
        StartCoroutine(DoCooldown(null, true, true));
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return CompareByDistanceAndHp(caster, player, a, b);
    }

    public override void Activated()
    {
        Attackable victim = GetBestVictim();
        if (victim != null)
        {
            AimAt(victim.graphTraveler.graphPosition);
        }
    }

    public override bool ProcessGraphTouchInput(GraphPosition position)
    {
        AimAt(position);
        return true;
    }

    /// <summary>
    /// Stays null until AimAt runs, and SpellAction clears it again.
    /// </summary>
    private Vector3? aimPosition;
    private void AimAt(GraphPosition position)
    {
        aimPosition = position.GetRealPosition();

        // Only the local player sees a marker. An existing marker is moved rather than created
        // again.
        if (player == The.Players.Local)
        {
            if (aimPoint == null)
            {
                aimPoint = Instantiate(AimPointPrefab, aimPosition.Value, Quaternion.identity);
            }
            else
            {
                aimPoint.transform.position = aimPosition.Value;
            }
        }
    }

    /// <summary>
    /// A point 5 units above the chosen ground point.
    /// </summary>
    protected Vector3 LaunchPoint { get { return targetPoint + Vector3.up * 5; } }
    
    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        List<KeyValuePair<Attackable, float>> result = new List<KeyValuePair<Attackable, float>>();
        foreach (Attackable other in The.Cells.GetAttackablesInRange(player.Enemies, targetPosition, config.AttackRange2))
        {
            if (CanBeTargeted(other))
            {
                // Estimated total over all shots: 10 damage per shot with ShotAmount 6 gives 60.
                result.Add(new KeyValuePair<Attackable, float>(other, GetDamage(other) * MassAttackEffect.ShotAmount));  
            }
        }
        return result;
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

        toList("AreaOfEffect", currentConfig.AttackRange2, result);
        toList("EffectDuration", currentConfig.EffectDuration, result);

        if (currentConfig.SplashAttackDamage > Single.Epsilon)
        {
            toList("SplashAttackDamage", currentConfig.SplashAttackDamage, result);
            toList("SplashAttackRadius", currentConfig.SplashAttackRadius, result);
        }

        if (currentConfig.AttackDamage > Single.Epsilon)
        {
            // Shown as shots times per-shot damage, for example "6x10".
            toList("AttackDamage", string.Format("{0}x{1}", MassAttackEffect.ShotAmount, currentConfig.AttackDamage), result);
        }

        // Uses ToPopupBase rather than base.ToPopup, so AttackSpell's splash and attack lines are
        // not added a second time.
        result.AddRange(ToPopupBase(currentConfig));
        return result;
    }
}
