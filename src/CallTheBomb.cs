/*
 * A targeted bomb strike that needs no caster. A point is aimed by a graph touch or by Activated
 * picking the best victim, and for the local player a marker object shows that point. SpellAction
 * spawns a networked CallTheBombScript at the aimed point, or at the target's position if nothing
 * was aimed. It then clears the aim and runs the cooldown.
 */
using System.Collections;
using UnityEngine;

class CallTheBomb : AttackSpell
{
    public Transform AimPointPrefab;
    public CallTheBombScript CallTheBombScript;

    Transform aimPoint;
    Vector3 targetPoint;
    Vector3? aimPosition;

    public override bool CanBeTargeted(Attackable victim)
    {
        // Units with no monster pass here; units with a monster must also be active.
        return base.CanBeTargeted(victim)
            && (victim.monster == null || victim.monster.IsActive());
    }

    public override bool RequiresCaster
    {
        get { return false; }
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

    protected override IEnumerator SpellAction(Attackable target)
    {
        // The guard checks the aimed point and the target, so a remote caster's cast with no
        // target still goes ahead when aimPosition was set.
        if (!aimPosition.HasValue && target == null) {
            Debug.LogError("Aimpoint is null when calling callTheBomb. Are you X-root?");
            yield break;
        }

        // aimPosition takes priority over the target.
        targetPoint = aimPosition.HasValue ? aimPosition.Value : target.Position;

        Transform callScript = NetworkLogic.NetworkInstantiate(CallTheBombScript.transform, targetPoint, Quaternion.identity);
        callScript.GetComponent<CallTheBombScript>().ManualStart(targetPoint, config, player);

        // Clearing the marker and the aim means each cast needs a new aim.
        if (aimPoint != null) {
            Destroy(aimPoint.gameObject);
            aimPoint = null;
        }
        aimPosition = null;

        yield return StartCoroutine(DoCooldown());
    }

    public override void Activated()
    {
        var target = GetBestVictim();
        if (target != null) {
            // Aims only if some victim exists; otherwise the aim is left as it was.
            AimAt(target.graphTraveler.graphPosition);
        }
    }

    public override bool ProcessGraphTouchInput(GraphPosition position)
    {
        AimAt(position);
        // Returning true consumes the touch.
        return true;
    }

    private void AimAt(GraphPosition position)
    {
        aimPosition = position.GetRealPosition();
        // Only the local player sees the marker, but every player's aimPosition is stored so the
        // cast can use it.
        if (player == The.Players.Local) {
            //create or move aimpoint
            if (aimPoint == null) {
                aimPoint = Instantiate(AimPointPrefab, aimPosition.Value, Quaternion.identity);
            } else {
                aimPoint.transform.position = aimPosition.Value;
            }
        }
    }
}
