/*
 * Drives a mob unit's behaviour through two Unity coroutines. Idle polls for victims at half
 * distance until something is found, the unit is hit, or it can no longer idle. AI is the main
 * loop: it picks a target, casts spells, then chases, stops to attack or walks toward its default
 * position. SearchVictim and SearchTarget choose targets, preferring monsters over buildings
 * across castable spells and then scanning enemy players' units by aggro range. CastSpells reads
 * the chosen target and a per-spell map of secondary targets. ManualStart builds the waits and
 * launches the coroutines, and every target change goes through SetTarget so the old and new
 * targets are unpredicted or predicted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Mob monster’ AI. With idle state. Executes attacks when casters-type spell is selected.
/// </summary>
public class MobAI : AbstractAI
{
    /// <summary>
    /// Idle polling interval in seconds. ManualStart multiplies it by QualityDetection.DelayScale,
    /// so with a scale of 2 the idle loop waits 0.5 s.
    /// </summary>
    protected const float ReactionTimeIdle = 0.25f;
    /// <summary>
    /// Reaction period of the active loop, about one fifteenth of a second before the same scaling.
    /// </summary>
    protected const float ReactionTime = 0.066666669f;
    protected Attackable target;
    /// <summary>
    /// Time after which AI searches again even while a target is held. It starts at negative
    /// infinity so the first check passes, and CheckAggro sets it AggroTime seconds ahead.
    /// </summary>
    private float nextTargetTime;
    /// <summary>
    /// True when the current target should be chased. SearchVictim reads it first to decide which
    /// target to remember, then clears it before searching.
    /// </summary>
    private bool goToTarget;
    protected Spell defaultSpell;
    internal bool isIdle;
    // Memory about our previous target. We should continue attacking it for aggroMemory seconds
    private float? nextMemoryTime;
    internal bool allowAggro;

    /// <summary>
    /// Secondary targets per spell, rebuilt by each SearchVictim for spells that cannot hit the
    /// main target. A value may be null.
    /// </summary>
    private Dictionary<Spell, Attackable> specialTarget;
    /// <summary>
    /// Wait objects created once in ManualStart and reused by every yield instead of allocating new
    /// ones.
    /// </summary>
    protected YieldInstruction Delay;
    protected YieldInstruction DelayIdle;

    public override AiType GetAI()
    {
        return AiType.MobAI;
    }

    public override void ManualAwake()
    {
        base.ManualAwake();
        target = null;
        nextTargetTime = float.NegativeInfinity;
        goToTarget = false;
        defaultSpell = null;
        isIdle = false;
        nextMemoryTime = null;
        allowAggro = false;
        specialTarget = new Dictionary<Spell, Attackable>();
    }

    public override void ManualStart(bool isIdle)
    {
        base.ManualStart(isIdle);
        defaultSpell = SpellContainer.DefaultSpell;
        this.isIdle = isIdle;
        allowAggro = The.gameLogic.AllowAggro;
        Delay = new WaitForSeconds(QualityDetection.DelayScale * ReactionTime);
        DelayIdle = new WaitForSeconds(QualityDetection.DelayScale * ReactionTimeIdle);
        RunAI();
    }

    public override void RunAI()
    {
        // The AiRunning flag stops repeated calls from launching a second loop. Coroutines are
        // started by name so OnHit and Idle can stop or start them with the same string.
        if (!AiRunning)
        {
            AiRunning = true;
            if (isIdle)
                StartCoroutine("Idle");
            else
                StartCoroutine("AI");
        }
    }

    // idle when we need to wait for players' to arrive while scanning field
    public override bool IsIdle()
    {
        return isIdle;
    }

    public override void OnHit(float damage)
    {
        // Being hit wakes an idle mob at once. On an active mob nothing changes.
        if (isIdle)
        {
            StopCoroutine("Idle");
            isIdle = false;
            StartCoroutine("AI");
        }
    }

    IEnumerator Idle()
    {
        // if we are idle, do not read any special actions, such as movement -- simply idle near the tower
        while (isIdle && IsAlive() && enabled && monster.followTraveler == null)
        {
            // The idle scan uses half distance, so with AggroRangeFront of 10 an enemy must be
            // within 5 units in front to wake the mob.
            SearchVictim(.5f);
            bool any = false;
            foreach (var pair in specialTarget)
            {
                if (pair.Value != null)
                {
                    any = true;
                    break;
                }
            }
            // Either a main target or any non-null special target ends idling.
            if (target != null || any)
            {
                isIdle = false;
                break;
            }

            yield return DelayIdle;
        }
        // Also reached when the loop condition fails (death, disabled, or a follow traveler set),
        // so AI starts in those cases too.
        StartCoroutine("AI");
        yield break;
    }

    /// <summary>
    /// Walks each castable spell in order and stops as soon as one yields a monster. It keeps the
    /// building from the first spell that found any, so later spells never replace it.
    /// </summary>
    private void SearchTargetForAllSpells(float distancek, ref Attackable resultMonster, ref Attackable resultBuilding)
    {
        foreach (var spell in SpellContainer.allSpells)
        {
            if (!spell.CanCast())
                continue;
            // A fresh local per spell, so each spell ranks buildings on its own rather than
            // against an earlier spell's pick.
            Attackable currentBuilding = null;
            SearchTargetForSpell(spell, distancek, ref resultMonster, ref currentBuilding);
            if (resultMonster != null)
            {
                return;
            }

            if (resultBuilding == null)
            {
                resultBuilding = currentBuilding;
            }
        }
    }
    /// <summary>
    /// Keeps the best monster and the best building separately using the spell's IsBetterTarget
    /// ranking. The ref values passed in take part in the comparison, so a caller can seed them.
    /// </summary>
    private void SearchTargetForSpell(Spell spell, float distancek, ref Attackable resultMonster, ref Attackable resultBuilding)
    {
        // Candidates come from cells within the spell's AttackRange, then are filtered by
        // CanBeTargeted and by range and vision scaled with distancek.
        var attackables = The.Cells.GetAttackablesInRange(spell.TargetPlayers, attackable.Position, spell.config.AttackRange);
        foreach (var next in attackables)
        {
            if (!spell.CanBeTargeted(next))
                continue;

            if (!spell.IsInRangeAndVision(next, distancek))
                continue;

            if (next.monster != null)
            {
                if (resultMonster == null || spell.IsBetterTarget(next, resultMonster))
                {
                    resultMonster = next;
                }
            }
            else if (resultBuilding == null || spell.IsBetterTarget(next, resultBuilding))
            {
                resultBuilding = next;
            }
        }
    }

    /// <summary>
    /// Checks if "target" is visible and is in aggro range.
    /// </summary>
    private bool IsInAggroRange(Attackable victim, float distancek)
    {
        // Melee mobs reject a victim unless it is on an edge of this unit's own graph or within
        // melee range. Ranged mobs skip this test.
        if (defaultSpell.config.SpellRange == SpellRange.Melee)
        {
            if (!attackable.graphTraveler.graph.Own(victim.graphTraveler.graphPosition.Edge) && !defaultSpell.IsInRange(victim, 0, distancek))
                return false;
        }
        // Front and back use separate ranges. With front 8, back 4 and distancek 0.5, a victim
        // must be within 4 in front or 2 behind.
        var dist = monster.IsTargetInFront(victim) ? monster.config.UnitLevelConfig.AggroRangeFront : monster.config.UnitLevelConfig.AggroRangeBack;

        return Vector3.Distance(attackable.Position, victim.Position) <= dist * distancek;
    }

    /// <summary>
    /// Repeats every Delay while the result stays Casting or NotInAngle. Any other result gives a
    /// single pass that tries each special target instead.
    /// </summary>
    IEnumerator CastSpells()
    {
        CastResult result;
        do
        {
            Spell currentSpell;
            result = TryCastSpells(target, out currentSpell);
            if (result == CastResult.Casting || result == CastResult.NotInAngle)
            {
                // Stops moving when a spell that cannot be cast while walking is being cast, or
                // when a non-hero target is already in range. Here && binds tighter than ||.
                if (result == CastResult.Casting && !currentSpell.config.CanWalkAndCast || !target.IsHero() && currentSpell.IsInRange(target, 0, 1))
                    monster.StopMove();
                monster.StartLookAtTarget(target);
            }
            // no main spell, cast special
            else
            {
                foreach (var pair in specialTarget)
                {
                    if (pair.Value != null)
                    {
                        // Fresh flags per special target, since TryCastSpell takes them by ref.
                        bool first = true;
                        bool second = true;
                        TryCastSpell(pair.Value, pair.Key, ref first, ref second);
                    }
                }
            }
            // On DoNotCasting the loop ends without waiting, so AI goes on in the same frame.
            if (result != CastResult.DoNotCasting)
            {
                yield return Delay;
            }
        }
        while (enabled && IsAlive() && target != null && target.IsAlive() && (result == CastResult.Casting || result == CastResult.NotInAngle));
    }

    /// <summary>
    /// Priority order: a monster found by any castable spell; then a monster in the default spell's
    /// range when that spell cannot be cast; then the best visible aggro-able enemy monster;
    /// finally the building from the spell search, which may be null.
    /// </summary>
    private void SearchTarget(float distancek)
    {
        Attackable monsterResult = null, buildingResult = null;
        // First try to search spells
        SearchTargetForAllSpells(distancek, ref monsterResult, ref buildingResult);
        if (monsterResult != null)
        {
            SetTarget(monsterResult);
            CheckAggro(monsterResult, distancek);
            return;
        }

        // Ok, if there are no spells aiming to melee units, try to search any aggro-unit
        if (defaultSpell != null && !defaultSpell.CanCast())
        {
            SearchTargetForSpell(defaultSpell, distancek, ref monsterResult, ref buildingResult);
            if (monsterResult != null)
            {
                SetTarget(monsterResult);
                CheckAggro(monsterResult, distancek);
                return;
            }
        }

        if (defaultSpell != null)
        {
            //Otherwise search visible monster to aggro
            Attackable bestMonster = null;
            foreach (var enemy in attackable.player.Enemies)
            {
                // Candidates are gathered per enemy player using the front and back aggro radii.
                // They are then filtered again by IsInAggroRange, visibility and being a monster.
                var allNearest = The.Cells.GetAttackablesInRangeFrontBack(enemy.player, attackable,
                    monster.config.UnitLevelConfig.AggroRangeFront * distancek, monster.config.UnitLevelConfig.AggroRangeBack * distancek);

                foreach (var next in allNearest)
                {
                    if (IsInAggroRange(next, distancek) && SpellContainer.CanBeAggroed(next)
                        && The.gameLogic.IsVisible(attackable.player, next, attackable) && next.monster != null
                        && (bestMonster == null || Spell.CompareByDistanceAndHp(attackable, attackable.player, next, bestMonster)))
                    {
                        bestMonster = next;
                    }
                }
            }

            if (bestMonster != null)
            {
                SetTarget(bestMonster);
                CheckAggro(bestMonster, distancek);
                return;
            }
        }
        SetTarget(buildingResult);
    }

    /// <summary>
    /// Chasing is switched on only when game logic allows aggro, the current target can be aggroed
    /// and the chosen monster is in aggro range. Either way the target is then held for AggroTime
    /// seconds before AI searches again.
    /// </summary>
    private void CheckAggro(Attackable bestMonster, float distancek)
    {
        if (allowAggro && SpellContainer.CanBeAggroed(target) && IsInAggroRange(bestMonster, distancek))
        {
            goToTarget = true;
        }

        nextTargetTime = Time.time + monster.config.UnitLevelConfig.AggroTime;
    }

    private void GoToTarget()
    {
        bool isInFront = monster.IsTargetInFront(target);
        float timeToCast = 0;
        // When the target is behind, the default spell's cast time is added to the range check.
        if (!isInFront && defaultSpell != null)
        {
            timeToCast = defaultSpell.config.CastTime;
        }

        if (defaultSpell != null && defaultSpell.IsInRange(target, timeToCast, 1))
        {
            monster.StopMove();
            monster.StartLookAtTarget(target);
        }
        else
        {
            // Out of range, the mob walks toward the target's current graph position. AI calls
            // this every Delay, so the destination follows the target.
            monster.StartMove(target.graphTraveler.graphPosition);
        }
    }

    protected virtual void SearchVictim(float distancek)
    {
        // Save our previous target
        var prevTarget = goToTarget ? target : null;
        goToTarget = false;

        SearchTarget(distancek);
        specialTarget.Clear();
        if (target != null)
        {
            foreach (var spell in SpellContainer.allSpells)
            {
                // Special targets are searched only for spells that cannot hit the main target.
                if (spell.CanBeTargeted(target))
                    continue;
                Attackable currentMonster = null, currentBuilding = null;
                SearchTargetForSpell(spell, distancek, ref currentMonster, ref currentBuilding);
                specialTarget[spell] = currentMonster ?? currentBuilding;
            }
        }

        if (target == null && prevTarget != null)
        {
            // The target is null now (because the tower is destroyed, maybe) 
            // But we are still remember about the previous one. Then unit should continue attacking it.
            nextMemoryTime = nextMemoryTime ?? (Time.time + monster.config.UnitLevelConfig.AggroMemory);
            if (nextMemoryTime != null && Time.time < nextMemoryTime)
            {
                SetTarget(prevTarget);
                goToTarget = true;
            }
            else
            {
                nextMemoryTime = null;
            }
        }
        // Any search ending with no target or a different one resets the window. A restored
        // previous target keeps it running.
        if (target == null || target != prevTarget)
        {
            // We are in the normal state or we've found a new target
            nextMemoryTime = null;
        }
    }

    public virtual bool MoveToDefaultPosition()
    {
        // if there are a target to follow, chase it
        if (monster.ContinueToFollowTarget())
            return true;
        // go to place, where respectful "lane" have it's own exit and let us to move forward/backward or we still arrive there.
        monster.MoveToDefaultTarget();
        return true;
    }

    protected GraphPosition GetDefaultTargetPosition()
    {
        return monster.attackable.graphTraveler.graph.Target.GetAnyGraphPosition();
    }

    // main AI coroutine
    IEnumerator AI()
    {
        // Waits one frame before the first decision.
        yield return null;
        while (IsAlive() && enabled)
        {
            // if we are initially walking, do not read any special actions, such as movement -- only toward target and make melee/range attack if able
            if (!monster.IsInitialWalking())
            {
                // search target
                if (target == null || nextTargetTime < Time.time)
                {
                    // Runs only outside initial walking, when there is no target or the AggroTime
                    // hold from CheckAggro has ended. It uses full distance, unlike the half
                    // distance of Idle.
                    SearchVictim(1);
                }
            }

            if (target == null)
            {
                MoveToDefaultPosition();
                monster.SeeTarget = false;
                yield return DelayIdle;
            }
            else
            {
                //cast spells
                yield return StartCoroutine(CastSpells());

                // CastSpells can span several frames, so the unit may have died meanwhile.
                if (!IsAlive())
                    yield break;

                if (target == null || !target.IsAlive())
                {
                    monster.StopLookAt();
                    // SetTarget(null) also removes this attacker from the dead target's
                    // predictions.
                    SetTarget(null);
                }
                else if (goToTarget)
                {
                    // go to target
                    GoToTarget();
                    monster.SeeTarget = true;
                    yield return Delay;
                }
                else if (defaultSpell != null && defaultSpell.IsInRange(target, 0, 1) && defaultSpell.CanBeTargeted(target))
                {
                    //stop and attack
                    monster.StopMove();
                    monster.StartLookAtTarget(target);
                    monster.SeeTarget = true;

                    // Waits for the next attack. A negative value just ends the wait early.
                    float time = SpellContainer.GetDelayTillNextAttack() - Time.time;
                    yield return new WaitForSeconds(time);
                }
                else
                {
                    // Probably special spell can be cast. But for now go to target is the best we can.
                    if (MoveToDefaultPosition())
                    {
                        SetTarget(null);
                    }
                    else
                    {
                        Attackable currentMonster = null, currentBuilding = null;
                        SearchTargetForSpell(defaultSpell, 1, ref currentMonster, ref currentBuilding);
                        SetTarget(currentMonster ?? currentBuilding);
                    }
                    yield return Delay;
                }
            }
        }
    }

    /// <summary>
    /// Calls with the same target are ignored so PredictTarget is not repeated. Otherwise the old
    /// target is unpredicted before the new one is predicted, keeping each target's registration
    /// paired.
    /// </summary>
    private void SetTarget(Attackable newTarget)
    {
        if (target == newTarget)
            return;
        if (target != null)
            target.UnpredictTarget(attackable);
        target = newTarget;
        if (target != null)
            target.PredictTarget(attackable);
    }

    /// <summary>
    /// Releases the prediction on the held target when the object is destroyed, so the target is
    /// not left registered to this attacker.
    /// </summary>
    private void OnDestroy()
    {
        if (target != null)
            target.UnpredictTarget(attackable);
    }
}
