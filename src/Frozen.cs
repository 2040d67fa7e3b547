/*
 * A HasteBuf that also freezes its owner: it swaps in a material (skipping parts tagged Shadow or
 * NoFrozen), disables the AI and stops the animation, then restores all three on expiry.
 * TryAddBuff applies the freeze on the adding side, and OnNetworkStart applies it on networked
 * copies. A copy destroyed on a peer that does not own it calls OnExpired so the owner is unfrozen
 * there too.
 */
using UnityEngine;

public class Frozen : HasteBuf {

	public Material materialToApply;
    private static string[] exceptTag = { "Shadow", "NoFrozen"};
    
    public static new HasteBuf TryAddBuff(Frozen prefab, float speedKoef, float duration, Attackable owner, BuffType type, PlayerClass caster = null)
	{
		// When a buff of this type already exists, the base call refreshes it and returns it; if
		// that buff is not a Frozen, the cast yields null.
		Frozen buff = HasteBuf.TryAddBuff(prefab, speedKoef, duration, owner, type , caster) as Frozen;
        if (buff != null)
        {
            // This also runs on a refreshed buff, reapplying the material and freeze.
            buff.DisableAnimator();            
            return buff;
        }
        return null;
    }

	
	internal override void OnOwnerDied()
	{
		// Unfreezes the owner before removing the buff from its list.
		OnExpired();
		owner.buffs.RemoveBuff(this);
	}
	protected override void OnNetworkStart(Attackable attackable)
	{
		base.OnNetworkStart(attackable);
		DisableAnimator();
	}

    private void DisableAnimator()
    {
        owner.ApplyMaterial(materialToApply, exceptTag);
        if (owner.ai != null)
        {
            owner.ai.Disable();
        }
        if (owner.animator != null)
        {
            // Zero speed pauses the animator; EnableAnimator later sets the speed to 1, not to any
            // earlier value.
            owner.animator.speed = 0;
        }
        else if (owner.GetComponent<Animation>() != null)
        {
            owner.GetComponent<Animation>().enabled = false;
        }
    }
    internal override void OnExpired()
    {
        if (owner != null)
        {
            if (owner.ai != null)
            {
                owner.ai.Enable();
            }
            owner.RestoreMaterial(materialToApply);
            EnableAnimator();
        }
        base.OnExpired();
    }
	void OnDestroy()
	{
        // The owning peer reaches OnExpired through its own expiry path, so only non-owned copies
        // call it here.
        if (!GetComponent<NetworkView>().isMine)
        {
            OnExpired();
        }
	}

    private void EnableAnimator()
    {
        if (owner.animator != null)
        {
            owner.animator.speed = 1;
        }
        else if (owner.GetComponent<Animation>() != null)
        {
            owner.GetComponent<Animation>().enabled = true;
        }
    }
}
