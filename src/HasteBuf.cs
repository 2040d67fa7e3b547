/*
 * A networked buff that changes the owner's movement speed through a speed modifier on the
 * monster's graph traveler. TryAddBuff does not stack buffs of the same type: it resets the
 * existing buff to expire `duration` seconds from now. Otherwise it spawns a network instance,
 * initializes it, starts it on the network, attaches it to the owner and registers it.
 */
using UnityEngine;

/// <summary>
/// Ускорение
/// </summary>
public class HasteBuf : Buff
{
	public Transform buffEffectPrefab;
	internal mfloat.Modifier modifier;

	public static new HasteBuf TryAddBuff(HasteBuf prefab, float speedKoef, float duration, Attackable owner, BuffType type, PlayerClass enemy = null)
	{
		if(owner.buffs.HasBuff(type))
		{	
			HasteBuf otherBuff = (HasteBuf)  owner.buffs.GetFirstBuff(type);
			if(otherBuff != null)
			{
				// The end time is reset rather than extended. For example, at time 3 with duration
				// 4, a buff that was ending at 5 now ends at 7.
				otherBuff.expireTime = Time.time + duration;
                otherBuff.modifier.endTime = Time.time + duration;
			}
			return otherBuff;
		}
		Transform buffObject =  NetworkLogic.NetworkInstantiate(prefab.transform) ;
		HasteBuf buf = buffObject.GetComponent<HasteBuf>();
		if(buf.ManualStart(speedKoef, duration, owner, type, enemy))
		{
			buf.NetworkStart(owner, duration);
			buf.FollowOwner(buf.transform, owner);
			owner.AddBuff(buf);
			return buf;
		}
		else
		{
			NetworkLogic.NetworkDestroy(buf.gameObject);
			return null;
		}
	}
	public override void DestroyBuff() 
	{
		NetworkLogic.NetworkDestroy(gameObject);
    }

	public bool ManualStart(float speedKoef, float duration, Attackable owner, BuffType buffType, PlayerClass enemy)
	{
		ManualStart(owner, enemy);
		type = buffType;
		expireTime = duration + Time.time;

        // Owners without a monster get no speed change and keep a null modifier.
        if(owner.monster != null)
            modifier = owner.monster.graphTraveler.AddSpeedModifier(speedKoef, duration);

        return true;
	}

	/// <summary>
	/// Nothing to undo here; the modifier was given the duration when it was created.
	/// </summary>
	internal override void OnExpired()
	{
		
	}

	internal override void ManualUpdate() {
	}
}
