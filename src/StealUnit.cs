/*
 * Targeted attack spell that removes an enemy unit. The target plays the spell's hit animation and
 * loses its AI and movement. It is then given a one-second fly at lift speed 3, with a callback
 * that destroys its monster, and it still receives the normal attack effect.
 */
using UnityEngine;

public class StealUnit : AttackSpell
{
    public override bool WantsTarget
    {
        get
        {
            return true;
        }
    }

    public override TouchInputKind RequiresTouchInput
    {
        get
        {
            return TouchInputKind.Attackable;
        }
    }

    public override bool RequiresCaster
    {
        get
        {
            return false;
        }
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        theTarget.monster.animator.UnderEffect(animatorSpellKind, true);
        theTarget.ai.Disable();
        theTarget.graphTraveler.StopMove();
        theTarget.graphTraveler.FlyAndDelegate(
          flyTime: 1,
          liftSpeed: 3,
          action: delegate()
          {
              theTarget.monster.Destroy();
          }
        );
        base.Effect(casterPosition, targetPosition, theTarget);
    }

}
