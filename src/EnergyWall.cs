/*
 * Spawns an EnergyWall monster for the player and removes it after config.EffectDuration. The
 * start point is taken, in order, from a touched graph position, from a point shifted away from
 * the target, or from the caster's own position. The aim marker shown during touch input is
 * cleared once the wall is placed. For automatic targeting, targets are scored by how many enemies
 * versus allies stand in the stretch the wall will cover.
 */
using System;
using UnityEngine;

public class EnergyWall : AttackSpell {
    public Transform AimPointPrefab;
    public float DelayBeforeDestroy;
    Transform aimPoint;
    /// <summary>
    /// Nullable so that "no position yet" differs from any real position; Effect never resets it,
    /// so once set it takes precedence on later casts too.
    /// </summary>
    GraphPosition? startPosition;

    float monsterSpeed;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator) {
        base.ManualStart(spellContainer, player, caster, animator);
        // The wall's speed is read from the EnergyWall monster config at this spell's level and
        // feeds the coverage estimate.
        monsterSpeed = MonstersSetup.GetMonsterLevelConfig(MonsterKind.EnergyWall, config.Level).UnitLevelConfig.Speed;
    }

    public override bool WantsTarget { get { return false; } }

    public override TouchInputKind RequiresTouchInput { get { return TouchInputKind.GraphPosition; } }

    public override bool RequiresCaster { get { return false; } }

    public override bool CanBeTargeted(Attackable victim) {
        return player.IsEnemy(victim.player) && FitCategory(victim);
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        Monster energyWall = The.gameLogic.AddMonster(player, MonsterKind.EnergyWall, level: config.Level);
        // With no stored position, the wall starts AttackRange2 away from the target along the
        // target player's default direction rather than on the target itself.
        if (theTarget != null && !startPosition.HasValue) {
            startPosition = theTarget.graphTraveler.graph.GetShiftedPosition(theTarget.graphTraveler.graphPosition, theTarget.player.DefaultDirection, config.AttackRange2);
        }
        if (!startPosition.HasValue && caster != null) {
            startPosition = caster.graphTraveler.graphPosition;
        }
        if (!startPosition.HasValue) {
            throw new Exception("No target position");
        }
        energyWall.graphTraveler.SetGraphPosition(startPosition.Value);
        if (aimPoint != null) {
            Destroy(aimPoint.gameObject);
            aimPoint = null;
        }
        energyWall.RemoveMonsterIn(config.EffectDuration, DelayBeforeDestroy);
    }

    private float GetVictimEstimation(Attackable a) {
        // The distance the wall covers over config.Duration is scanned only on the player's
        // default-direction side; Duration 4 and speed 2 scan 8 units that way.
        float length = config.Duration * monsterSpeed;
        float enemy = 0;
        float ally = 0;
        float left = player.DefaultDirection == GraphDirection.Left ? length : 0;
        float right = player.DefaultDirection == GraphDirection.Right ? length : 0;
        foreach (var item in The.Cells.GetAttackablesInRangeAllPlayers(a.Position, left, right)) {
            if (item.player.IsFriend(player)) {
                ally++;
            } else if (item.player.IsEnemy(player)) {
                enemy++;
            }
        }
        // The 1 keeps the divisor non-zero. For example, 4 enemies and 1 ally score 2, while 4
        // enemies and no allies score 4; units that are neither friend nor enemy are ignored.
        return enemy/(1 + ally);
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        return GetVictimEstimation(a) > GetVictimEstimation(b);
    }

    public override bool ProcessGraphTouchInput(GraphPosition position) {
        startPosition = position;
        Vector3 pos = position.GetRealPosition();
        // The marker is created once and then moved, so repeated touches leave a single marker.
        if (aimPoint == null) {
            aimPoint = Instantiate(AimPointPrefab, pos, Quaternion.identity) as Transform;
        } else {
            aimPoint.transform.position = pos;
        }

        return true;
    }
}
