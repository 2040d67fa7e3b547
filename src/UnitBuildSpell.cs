/*
 * Base for monster-building spells that need no caster or target, always pass CheckCaster and may
 * be queued more than once. Subclasses build from monsterKind and report each built monster
 * through monsterDelegate.
 */
using UnityEngine;

public abstract class UnitBuildSpell : Spell
{
    public delegate void MonsterSpawnDelegate(Monster monster);

    internal MonsterKind monsterKind;
    internal MonsterSpawnDelegate monsterDelegate;
    /// <summary>
    /// Set on each enqueue; it decides whether the spell puts itself back in the queue after an
    /// automatic dequeue.
    /// </summary>
    private bool autoEnqueue;

    public override bool AllowDuplication
    {
        get { return true; }
    }

    public override bool WantsTarget
    {
        get { return false; }
    }

    public override bool RequiresCaster
    {
        get { return false; }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return false;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return false;
    }

    public override float DelayTillNextAttack { get { return delayTillNextAttack; } set { delayTillNextAttack = value; } }

    public override bool OnEnqueue(int queueSize)
    {
        autoEnqueue = GlobalSetup.AllowAutoBuildUnits;
        // Accepted only into an empty queue.
        return queueSize == 0;
    }

    public override bool OnManualDequeue()
    {
        autoEnqueue = false;
        return base.OnManualDequeue();
    }

    public override void OnAutoDequeue()
    {
        // Re-enqueueing keeps automatic building going until a manual dequeue clears autoEnqueue.
        if (autoEnqueue)
            spellContainer.Enqueue(this);
        base.OnAutoDequeue();
    }

    public override string ToString()
    {
        return name + " " + monsterKind;
    }

    public override bool CheckCaster(bool isAutomatic = false)
    {
        return true;
    }
}
