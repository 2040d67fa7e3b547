/*
 * Components that play and stop the MobAnimatorAbstractEffect components on their own GameObject
 * in response to animator callbacks inherited from MobAnimatorEmpty. Awake collects the effects
 * once, and SpellEffect applies the shared spell filter, where None accepts every spell. Each
 * subclass picks which callback drives the effects: walk type, walking, casting, shooting, or a
 * float parameter on parent that Update polls until it crosses a limit.
 */
using UnityEngine;

public abstract class AnimationEvent : MobAnimatorEmpty
{
    MobAnimatorAbstractEffect[] animationEffects;

    public SpellKind filter;

    public void Awake ()
    {
        animationEffects = GetComponents<MobAnimatorAbstractEffect>();
    }

    /// <summary>
    /// Does nothing until Awake has collected the effects. When starting, an effect plays only if
    /// its transform has no parent or that parent is active in the hierarchy; stopping reaches
    /// every effect.
    /// </summary>
    protected void SpellEffect(SpellKind spell, bool active, Attackable target)
    {
        if (animationEffects == null)
        {
            return;
        }

        if (filter == SpellKind.None || filter == spell)
        {
            if (active)
            {
                foreach (MobAnimatorAbstractEffect effect in animationEffects)
                {
                    if(effect.transform.parent == null ||
                        effect.transform.parent.gameObject.activeInHierarchy)
                        effect.Play(parent, target);
                }
            }
            else
            {
                foreach (MobAnimatorAbstractEffect effect in animationEffects)
                {
                    effect.Stop(parent, target);
                }
            }
        }
    }
}

public class AnimationEventWalkType : AnimationEvent
{
    SpellKind emittingSpell;

    /// <summary>
    /// A matching spell starts the effects and is remembered. A non-matching spell stops them using
    /// the remembered spell, so the stop passes the same filter check that the start passed.
    /// </summary>
    public override void WalkType(SpellKind spell)
    {
        if (filter == SpellKind.None || filter == spell)
        {
            emittingSpell = spell;
            SpellEffect(spell, true, null);
        }
        else
        {
            SpellEffect(emittingSpell, false, null);
        }
    }
}

public class AnimationEventWalk : AnimationEvent
{
    public SpellKind walkFilter;
    SpellKind currentWalk;

    public override void WalkType(SpellKind spell)
    {
        currentWalk = spell;
    }

    /// <summary>
    /// Effects follow the walking flag only when the last walk type passes walkFilter, and
    /// SpellEffect then applies filter as well; the base setter always runs.
    /// </summary>
    public override bool Walking
    {
        set
        {
            if (walkFilter == SpellKind.None || walkFilter == currentWalk)
            {
                SpellEffect(currentWalk, value, null);
            }

            base.Walking = value;
        }
    }
}

public class AnimationEventCast : AnimationEvent
{
    public override void Casting(SpellKind spell, bool isShooting)
    {
        SpellEffect(spell, isShooting, null);
    }
}

public class AnimationEventCastOnOnly : AnimationEvent
{
    /// <summary>
    /// Starts effects when a cast begins but never stops them from here.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (isShooting)
        {
            SpellEffect(spell, isShooting, null);
        }
    }
}

class AnimationEventCastToShot : AnimationEvent
{
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (isShooting)
        {
            SpellEffect(spell, isShooting, null);
        }
    }

    /// <summary>
    /// Casting only starts effects, while Shooting both starts and stops them and passes the target
    /// through.
    /// </summary>
    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        SpellEffect(spell, isShooting, target);
    }
}

class AnimationEventCastIfWalkTypeIsNot : AnimationEvent
{
    public SpellKind walkingType;
    SpellKind currentWalkType;

    public override void WalkType(SpellKind spell)
    {
        currentWalkType = spell;
        base.WalkType(spell);
    }

    /// <summary>
    /// Both starting and stopping are skipped while the current walk type equals walkingType.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        if (currentWalkType != walkingType)
        {
            SpellEffect(spell, isShooting, null);
        }
    }
}

public class AnimationEventCurve : AnimationEvent
{
    public string eventName;
    public float limit;
    bool received;
    SpellKind lastSpell;

    /// <summary>
    /// Throws at start-up when eventName is empty, since Update reads that parameter every frame.
    /// </summary>
    void Start()
    {
        if (eventName == string.Empty)
        {
            throw new System.Exception("EventName not set on " + name);
        }
    }

    /// <summary>
    /// A shooting cast re-arms the polling in Update; a non-shooting cast only records the spell.
    /// </summary>
    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        lastSpell = spell;
        if (isShooting)
        {
            received = false;
        }
    }

    /// <summary>
    /// While armed, reads parent's float each frame: a value above limit plays once and disarms,
    /// and anything else calls stop. With limit 0.5, values 0.2 and 0.4 each call stop, then 0.6
    /// plays and polling ends until the next shooting cast. The flag starts unset, so polling runs
    /// from the first frame.
    /// </summary>
    void Update()
    {
        if (!received)
        {
            float current = parent.GetFloat(eventName);
            if (current > limit)
            {
                SpellEffect(lastSpell, true, null);
                received = true;
            }
            else
            {
                SpellEffect(lastSpell, false, null);
            }
        }
    }
}

class AnimationEventCurveReversed : AnimationEvent
{
    public string eventName = string.Empty;
    public string animationName = string.Empty;
    public float limit;
    bool received;
    SpellKind lastSpell;

    void Start()
    {
        if (eventName == string.Empty)
        {
            throw new System.Exception("EventName not set on " + name);
        }
    }

    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);
        lastSpell = spell;
        if (isShooting)
        {
            received = false;
        }
    }

    /// <summary>
    /// Mirror of AnimationEventCurve: plays once the float is at or below limit while parent's
    /// current state equals the hash of animationName. The whole check is skipped while parent is
    /// null.
    /// </summary>
    void Update()
    {
        if (!received && parent != null)
        {
            float current = parent.GetFloat(eventName);
            if (current <= limit && parent.CurrentState == Animator.StringToHash(animationName))
            {
                SpellEffect(lastSpell, true, null);
                received = true;
            }
            else
            {
                SpellEffect(lastSpell, false, null);
            }
        }
    }
}

public class AnimationEventShot : AnimationEvent
{
    /// <summary>
    /// Forwards both the start and the stop of a shot together with its target.
    /// </summary>
    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        SpellEffect(spell, isShooting, target);
    }
}
