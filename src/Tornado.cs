/*
 * Places a player-owned tornado monster on the battle graph and picks where it starts. The start
 * point is an aimed graph position from touch input or auto-aim, or else a point next to the
 * chosen target, or else the caster's own position. SetAim stores the aimed position in
 * startPosition and, for the local player only, shows a marker there. Effect reads that position
 * once, then clears it and removes the marker. Auto-targeting takes the nearest eligible enemy,
 * while IsBetterTarget compares targets by how many enemies versus friends lie along the tornado's
 * expected path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tornado : AttackSpell
{
    public Transform AimPointPrefab;
    public float DelayBeforeDestroy;
    /// <summary>
    /// Aim marker, created only for the local player's casts; Effect and Cancel destroy it.
    /// </summary>
    private Transform aimPoint;

    /// <summary>
    /// Chosen start point; when null, Effect derives one from the target or the caster.
    /// </summary>
    private GraphPosition? startPosition;
    private float monsterSpeed;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
    {
        base.ManualStart(spellContainer, player, caster, animator);
        // Cached tornado speed at this spell's level; GetVictimEstimation multiplies it by
        // Duration to get the path length.
        monsterSpeed = MonstersSetup.GetMonsterLevelConfig(MonsterKind.Tornado, config.Level).UnitLevelConfig.Speed;
    }

    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }

    public override TouchInputKind RequiresTouchInput
    {
        get
        {
            return TouchInputKind.GraphPosition;
        }
    }

    public override bool RequiresCaster
    {
        get
        {
            return false;
        }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return player.IsEnemy(victim.player) && FitCategory(victim);
    }

    public override void Activated()
    {
        // Pre-aims at the nearest eligible enemy so the marker appears before the cast.
        var target = GetBestVictim();
        if (target != null)
        {
            SetAim(target.graphTraveler.graphPosition);
        }
    }

    public override void ToggleCast()
    {
        var target = GetBestVictim();
        if (target != null)
        {
            AllowAction(target);
        }
    }

    protected override Attackable GetBestVictim()
    {
        // Strict "<" keeps the first candidate on distance ties; returns null when nothing is
        // targetable in range and vision.
        float minDistance = float.PositiveInfinity;
        Attackable bestTarget = null;

        foreach (var item in The.Cells.GetEnemiesInRange(caster, config.AttackRange))
        {
            if (CanBeTargeted(item) && IsInRangeAndVision(item))
            {
                float dist = Vector3.Distance(caster.Position, item.Position);
                if (dist < minDistance)
                {
                    bestTarget = item;
                    minDistance = dist;
                }
            }
        }

        return bestTarget;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        Monster monster = The.gameLogic.AddMonster(player, MonsterKind.Tornado, level: config.Level);
        monster.graphTraveler.graph = The.AllGraph;

        // A target only sets the start when nothing was aimed, so a touch or auto-aim choice wins.
        if (theTarget != null && !startPosition.HasValue)
        {
            // Starts AttackRange2 away from the target along its owner's default direction.
            startPosition = monster.graphTraveler.graph.GetShiftedPosition(theTarget.graphTraveler.graphPosition, theTarget.player.DefaultDirection, config.AttackRange2);
        }
        if (!startPosition.HasValue && caster != null)
        {
            startPosition = caster.graphTraveler.graphPosition;
        }
        if (!startPosition.HasValue)
        {
            throw new Exception("No target for Tortnado");
        }

        monster.graphTraveler.SetGraphPosition(startPosition.Value);
        // Cleared so the next cast does not reuse this cast's aim.
        startPosition = null;

        if (aimPoint != null)
        {
            Destroy(aimPoint.gameObject);
            aimPoint = null;
        }

        // The tornado lasts for Duration, with DelayBeforeDestroy as extra time before it is
        // destroyed.
        monster.RemoveMonsterIn(config.Duration, DelayBeforeDestroy);
    }

    private float GetVictimEstimation(Attackable a)
    {
        var totalDistance = config.Duration * monsterSpeed;
        var enemyCount = 0f;
        var friendCount = 0f;

        // The scan covers one side only. A player facing Left scans totalDistance to the right,
        // and one facing Right scans to the left; for any other direction both reaches are zero.
        var r = player.DefaultDirection == GraphDirection.Left ? totalDistance : 0;
        var l = player.DefaultDirection == GraphDirection.Right ? totalDistance : 0;

        var victims = The.Cells.GetAttackablesInRangeAllPlayers(a.Position, r, l);
        foreach (var victim in victims)
        {
            if (victim.player.IsFriend(player))
            {
                friendCount++;
            }
            else if (victim.player.IsEnemy(player))
            {
                enemyCount++;
            }
        }

        // Friends reduce the score: 4 enemies and 1 friend give 4/2 = 2, while 3 enemies and no
        // friends give 3/1 = 3.
        return enemyCount / (1f + friendCount);
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return GetVictimEstimation(a) > GetVictimEstimation(b);
    }

    public override bool ProcessGraphTouchInput(GraphPosition position)
    {
        // Returning true reports the touch as handled.
        SetAim(position);

        return true;
    }

    private void SetAim(GraphPosition position)
    {
        startPosition = position;
        var aimPos = position.GetRealPosition();

        // Only the local player sees a marker; other players still get startPosition set.
        if (player == The.Players.Local)
        {
            if (aimPoint == null)
            {
                aimPoint = Instantiate(AimPointPrefab, aimPos, Quaternion.identity);
            }
            else
            {
                aimPoint.transform.position = aimPos;
            }
        }
    }

    public override List<KeyValuePair<Attackable, float>> GetVictims(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        // Victims are counted from the target's position using the tornado monster's walk and its
        // TornadoAttack spell.
        return CalculateWalkDistanceVictims(theTarget.Position, MonsterKind.Tornado, SpellKind.TornadoAttack);
    }

    public override void Cancel()
    {
        if (aimPoint != null)
        {
            Destroy(aimPoint.gameObject);
            aimPoint = null;
        }
        base.Cancel();
    }

    public override List<KeyValuePair<string, string>> ToPopup(SpellLevelConfig currentConfig, SpellKind kind)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        SpellConfig tornadoLevelUpgrade = null;

        foreach (var spell in MonstersSetup.GetMonsterConfig(MonsterKind.Tornado, true).SpellConfig)
        {
            if (spell.SpellKind == SpellKind.TornadoAttack)
            {
                tornadoLevelUpgrade = spell;
                break;
            }
        }

        // Damage shown is the tornado's own TornadoAttack at this spell's current level; Duration
        // comes from this spell's config.
        var nextConfig = tornadoLevelUpgrade.MakeLevel(currentConfig.Level);

        toList("AttackDamage", nextConfig.AttackDamage, list);
        toList("Duration", currentConfig.Duration, list);

        list.AddRange(ToPopupBase(currentConfig));

        return list;
    }
}
