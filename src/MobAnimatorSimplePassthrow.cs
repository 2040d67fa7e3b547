/*
 * Forwards every animation call and flag from this animator to the other animators in the unit's
 * hierarchy, which ManualStart collects and starts with this one as their parent. Answers from
 * those animators are merged: the first non-zero state wins, any fading or fitting animator gives
 * true, floats take the largest value, and an event counts if any animator reports it. Before
 * ManualStart has run, no animator receives any call. Every loop skips entries that now read as
 * null, since destroyed Unity objects compare equal to null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit's main animator: it passes every animation call on to the other animators of the unit
/// (the animation events that play effects), which it starts with itself as their parent.
/// </summary>
public class MobAnimatorSimplePassthrow : MobAnimator {
    protected Monster monster;

    private readonly List<MobAnimator> children = new List<MobAnimator>();

    public override void ManualStart(Monster monster, Attackable attackable1, MobAnimator parent) {
        base.ManualStart(monster, attackable1, parent);
        this.monster = monster;
        // Clearing first means a second start of a pooled unit does not list the same animators
        // twice.
        children.Clear();
        // The search includes inactive objects and also the components on this object, so this
        // animator has to be dropped. The parent is dropped so that it is not restarted under its
        // own child.
        foreach (var child in GetComponentsInChildren<MobAnimator>(true)) {
            if (child != this && child != parent) {
                children.Add(child);
                child.ManualStart(monster, attackable1, this);
            }
        }
    }

    /// <summary>
    /// Puts the animators of the unit back to their start (a unit going back to the pool).
    /// </summary>
    public void ManualReset() {
        foreach (var child in children) {
            if (child != null) {
                child.Reset();
            }
        }
    }

    /// <summary>
    /// Children are asked in hierarchy order and the first non-zero state is returned, so an
    /// earlier animator's state hides later ones. The answer is 0 when every child reports 0 or
    /// there are no children.
    /// </summary>
    public override int CurrentState {
        get {
            foreach (var child in children) {
                if (child != null && child.CurrentState != 0) {
                    return child.CurrentState;
                }
            }
            return 0;
        }
    }

    public override void Casting(SpellKind spell, bool isShooting) {
        foreach (var child in children) {
            if (child != null) child.Casting(spell, isShooting);
        }
    }

    public override void Shooting(SpellKind spell, bool isShooting, Attackable target = null) {
        foreach (var child in children) {
            if (child != null) child.Shooting(spell, isShooting, target);
        }
    }

    public override void CurrentSpell(SpellKind spell) {
        foreach (var child in children) {
            if (child != null) child.CurrentSpell(spell);
        }
    }

    public override void WalkType(SpellKind spell) {
        foreach (var child in children) {
            if (child != null) child.WalkType(spell);
        }
    }

    public override void UnderEffect(SpellKind effect, bool isUnderEffect) {
        foreach (var child in children) {
            if (child != null) child.UnderEffect(effect, isUnderEffect);
        }
    }

    public override bool SeeTarget {
        set {
            foreach (var child in children) {
                if (child != null) child.SeeTarget = value;
            }
        }
    }

    public override bool Walking {
        set {
            foreach (var child in children) {
                if (child != null) child.Walking = value;
            }
        }
    }

    public override bool Running {
        set {
            foreach (var child in children) {
                if (child != null) child.Running = value;
            }
        }
    }

    public override bool Idle {
        set {
            foreach (var child in children) {
                if (child != null) child.Idle = value;
            }
        }
    }

    public override bool Death {
        set {
            foreach (var child in children) {
                if (child != null) child.Death = value;
            }
        }
    }

    /// <summary>
    /// The children are reset first and only then is the monster told; the monster is null if
    /// ManualStart has not run.
    /// </summary>
    public override void Reset() {
        ManualReset();
        if (monster != null) {
            monster.FinishReset();
        }
    }

    public override void AimAt(Vector3? target) {
        foreach (var child in children) {
            if (child != null) child.AimAt(target);
        }
    }

    public override bool IsFading() {
        foreach (var child in children) {
            if (child != null && child.IsFading()) return true;
        }
        return false;
    }

    public override float GetFloat(string s) {
        // The result starts from 0, so it is never negative: children answering -1 and 0.4 give
        // 0.4, a single child answering -1 gives 0, and no children give 0.
        float result = 0;
        foreach (var child in children) {
            if (child != null) result = Mathf.Max(result, child.GetFloat(s));
        }
        return result;
    }

    public override float GetFloat(int hash) {
        float result = 0;
        foreach (var child in children) {
            if (child != null) result = Mathf.Max(result, child.GetFloat(hash));
        }
        return result;
    }

    public override bool FitsFloat(string paramName, float value) {
        foreach (var child in children) {
            if (child != null && child.FitsFloat(paramName, value)) return true;
        }
        return false;
    }

    /// <summary>
    /// Whether an animation event came; with no animators to ask, it always has.
    /// </summary>
    public override bool GetEvent(string eventName) {
        if (children.Count == 0) {
            return base.GetEvent(eventName);
        }
        // Every child is asked, with no early exit after a true, so each child's GetEvent runs on
        // every call.
        bool result = false;
        foreach (var child in children) {
            if (child != null && child.GetEvent(eventName)) result = true;
        }
        return result;
    }
}
