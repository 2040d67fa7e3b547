/*
 * Adds network replication to the animator state calls. Each override first applies the change
 * locally through the base; then, if this side owns the object, it sends the change by RPC to the
 * other clients. Their RPC handlers call the same override, which forwards again only where that
 * side is the owner. Spells travel as ints and shooting targets as NetworkViewIDs.
 */
using UnityEngine;

public class MobAnimatorNetwork : MobAnimatorSimplePassthrow
{
    public override bool SeeTarget
    {
        set
        {
            base.SeeTarget = value;

            if (attackable.IsNetworkOwner)
            {
                GetComponent<NetworkView>().RPC("SetSeeTarget", RPCMode.Others, value);
            }
        }
    }

    public override void UnderEffect(SpellKind effect, bool isUnderEffect)
    {
        base.UnderEffect(effect, isUnderEffect);
        if (attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("UnderEffectRPC", RPCMode.Others, (int)effect, isUnderEffect);
        }
    }

    [RPC]
    public void UnderEffectRPC(int spell, bool isUnderEffect)
    {
        UnderEffect((SpellKind)spell, isUnderEffect);
    }

    public override void WalkType(SpellKind spell)
    {
        base.WalkType(spell);
        if (attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("SetWalkType", RPCMode.Others, (int)spell);
        }
    }

    [RPC]
    public void SetWalkType(int spell)
    {
        WalkType((SpellKind)spell);
    }

    [RPC]
    public void SetSeeTarget(bool value)
    {
        SeeTarget = value;
    }

    public override void Casting(SpellKind spell, bool isShooting)
    {
        base.Casting(spell, isShooting);

        if (attackable.IsNetworkOwner)
        {
            GetComponent<NetworkView>().RPC("CastingRPC", RPCMode.Others, (int)spell, isShooting);
        }
    }

    [RPC]
    private void CastingRPC(int spellKind, bool isShooting)
    {
        Casting((SpellKind)spellKind, isShooting);
    }

    public override void Shooting(SpellKind spell, bool isShooting, Attackable target = null)
    {
        base.Shooting(spell, isShooting, target);

        if (attackable.IsNetworkOwner)
        {
            // unassigned means no target; ShootingRPC turns it back into null.
            NetworkViewID viewId = NetworkViewID.unassigned;
            
            if (target != null)
            {
                viewId = target.GetComponent<NetworkView>().viewID;   
            }

            GetComponent<NetworkView>().RPC("ShootingRPC", RPCMode.Others, (int)spell, isShooting, viewId);
        }
    }
    
    [RPC]
    private void ShootingRPC(int spellKind, bool isShooting, NetworkViewID id)
    {
        Attackable target = null;
        if (id != NetworkViewID.unassigned)
        {
            // Finds the local copy of the target from its view ID and takes its Attackable.
            target = NetworkView.Find(id).GetComponent<Attackable>();
        }
        
        Shooting((SpellKind)spellKind, isShooting, target);
    }
}
