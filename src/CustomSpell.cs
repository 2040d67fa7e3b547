/*
 * A spell with no target and no caster whose behavior is supplied from outside through two
 * callbacks. Effect calls EffectCallback and OnEnqueue calls EnqueueCallback. Both must be
 * assigned before use, since neither call checks for null.
 */
using UnityEngine;

public class CustomSpell : Spell
{
    public delegate void Callback();
    internal Callback EffectCallback;
    public Callback EnqueueCallback;

    public override bool WantsTarget { get { return false; } }

    public override bool RequiresCaster { get { return false; } }

    public override bool CanBeTargeted(Attackable victim) {
        return false;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget) {
        EffectCallback();
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b) {
        return false;
    }

    public override bool OnEnqueue(int queueSize) {
        EnqueueCallback();
        return false;
    }

    public override bool AllowDuplication { get { return true; } }
}
