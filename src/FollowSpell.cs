/*
 * Makes nearby friendly non-hero monsters trail the caster for config.Duration. The action starts
 * the cooldown at once, then polls at roughly tenth-of-a-second intervals scaled by
 * QualityDetection.DelayScale. Each eligible ally in the front/back range that has not yet joined
 * follows the caster's graph traveler, switches its animator to running and gets a haste buff.
 * When the time runs out, the caster check fails or the spell is cancelled, every enlisted monster
 * is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FollowSpell : Spell {
    public HasteBuf HasteBufPrefab;
    /// <summary>
    /// Entries are only ever added, so an ally released by Unfollow is not enlisted again by the
    /// same instance.
    /// </summary>
    List<Monster> followers = new List<Monster>();

    public override bool WantsTarget { get { return false; } }

    public override bool RequiresCaster { get { return true; } }

    public override bool CanBeTargeted(Attackable victim) {
        return Attackable.IsAlive(victim) && victim.player == player && FitCategory(victim) && victim.monster != null && !victim.IsHero();
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        // Returns true for any pair, so targets are not ranked.
        return true;
    }

    protected override IEnumerator SpellAction(Attackable target) {
        // The cooldown runs alongside the follow period rather than after it.
        StartCoroutine(DoCooldown(expires: true, ignoreWithdrawTime: true));
        Timer t = new Timer(config.Duration);
        while (!t.IsEnded()) {
            if (!CheckCaster(false)) { Unfollow(); yield break; }
            // The range query is copied into a list first, so the loop walks a fixed snapshot
            // across its per-ally yields; the caster is rechecked before each ally.
            var isAllyInRangeFrontBack = new List<Attackable>(The.Cells.GetAttackablesInRangeFrontBack(player.player, caster, config.AttackRange, config.AttackRange2));
            foreach (var victim in isAllyInRangeFrontBack) {
                if (!CheckCaster(false)) { Unfollow(); yield break; }
                Monster m = victim.monster;
                // The followers check keeps an ally from being made to follow or buffed twice.
                if (m != null && CanBeTargeted(victim) && IsInRangeAndVision(victim, 1) && !followers.Contains(m)) {
                    followers.Add(m);
                    m.Follow(caster.graphTraveler, config.Special1);
                    if (m.animator != null)
                        m.animator.Running = true;
                    Transform hasteBufTransform = Instantiate(HasteBufPrefab.transform) as Transform;
                    var hasteBuf = hasteBufTransform.GetComponent<HasteBuf>();
                    // Haste lasts a full config.Duration from the moment an ally joins, so for
                    // late joiners it can outlast the follow period.
                    hasteBuf.ManualStart(config.EffectPower, config.Duration, victim, BuffType.Haste, caster.player);
                    victim.AddBuff(hasteBuf);
                }
                // One ally is handled per frame, which spreads the work of a large group over
                // several frames.
                yield return null;
            }
            yield return new WaitForSeconds(QualityDetection.DelayScale * 0.1f);
        }
        Unfollow();
    }

    public override void Cancel() {
        // Cancelling also releases the followers.
        Unfollow();
        base.Cancel();
    }

    private void Unfollow() {
        foreach (Monster m in followers) {
            // The null check skips followers that have been destroyed in the meantime.
            if (m != null) {
                if (m.animator != null) m.animator.Running = false;
                m.Unfollow();
            }
        }
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind) {
        List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
        toList("Duration", currentConfig.Duration, result);
        toList("AccelerationPower", currentConfig.EffectPower, result);
        return result;
    }
}
