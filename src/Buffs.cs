/*
 * Buffs are components attached to an Attackable and held in a BuffContainer, which keeps them in
 * an ordered list plus a per-type index. Each container Update runs every buff's ManualUpdate,
 * then expires and removes those past their expiry time. Attack and damage hooks are forwarded to
 * every buff. NetworkStart sends an RPC so other peers attach their copy to the same owner.
 * DamageOverTimeNonStack refreshes an existing buff of its type rather than adding a second one.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Buff : Script
{
	protected Attackable owner;

	protected PlayerClass enemy;

	/// <summary>
	/// Absolute Time.time after which IsExpired returns true.
	/// </summary>
	internal float expireTime;
	internal BuffType type;
	
	internal void ManualStart(Attackable anOwner, PlayerClass enemyPlayer)
	{
		owner = anOwner;
		enemy = enemyPlayer;
	}

	internal bool IsExpired()
	{
		return Time.time > expireTime; 
	}

	internal virtual void ManualUpdate()
	{
		
	}

	internal virtual void OnExpired()
	{
		
	}
	
	/// <summary>
	/// Runs the expiry logic first, then removes itself, which also calls DestroyBuff.
	/// </summary>
	internal virtual void OnOwnerDied()
	{
		OnExpired();
		owner.buffs.RemoveBuff(this);
	}

    internal virtual void OnAttack()
    {

    }

	/// <summary>
	/// Reuses or adds a FollowTarget so the effect tracks the owner, reparents this buff under the
	/// owner and registers it with the owner's renderers.
	/// </summary>
	protected internal void FollowOwner(Transform buffEffect, Attackable owner)
	{
		FollowTarget follow = buffEffect.GetComponent<FollowTarget>();
		if (follow == null)
		{
			follow = buffEffect.gameObject.AddComponent<FollowTarget>();
		}
		follow.target = owner.transform;
		
		transform.parent = owner.transform;
		
		owner.AddRenderer(transform);
	}
	
	/// <summary>
	/// The object is destroyed two seconds after removal rather than at once.
	/// </summary>
	public virtual void DestroyBuff()
	{
		Destroy(gameObject, 2);
	}
	
	/// <summary>
	/// Only in network games: other peers run NetworkStartRPC with the owner's view ID so their
	/// copy attaches to the same Attackable.
	/// </summary>
	protected internal virtual void NetworkStart(Attackable attackable, float duration)
	{
		if (NetworkLogic.IsNetworkGame())
		{
			GetComponent<NetworkView>().RPC("NetworkStartRPC", RPCMode.Others, attackable.GetComponent<NetworkView>().viewID, duration);
		}
	}
	
	[RPC]
	private void NetworkStartRPC(NetworkViewID id, float duration)
	{
		// If the view ID is not found on this peer, the call does nothing.
		NetworkView networkView = NetworkView.Find(id);
		if (networkView != null)
		{
			Attackable attackable = networkView.GetComponent<Attackable>();
			FollowOwner(transform, attackable);	
			OnNetworkStart(attackable);
		}
	}

	protected virtual void OnNetworkStart(Attackable attackable)
	{
		owner = attackable;
	}
	
	
	/// <summary>
	/// Returning true claims the hit, and updatedDamage replaces the incoming damage; the base
	/// version declines.
	/// </summary>
	public virtual bool OnAttacked(float damage, out float updatedDamage)
	{
		updatedDamage = 0;
		return false;
	}
}

public class BuffContainer
{
	internal List<Buff> buffs = new List<Buff>();

	/// <summary>
	/// A type key exists only while its list is non-empty, which HasBuff and GetFirstBuff rely on.
	/// </summary>
	internal Dictionary<BuffType, List<Buff>> buffIndex = new Dictionary<BuffType, List<Buff>>();

	public void Add(Buff value)
	{	
		buffs.Add(value);
		
		List<Buff> list;

		if (!buffIndex.ContainsKey(value.type))
		{
			list = new List<Buff>();
			buffIndex[value.type] = list;
		}
		else
		{
			list = buffIndex[value.type];
		}

		list.Add(value);
	}

	public bool HasBuff(BuffType type)
	{
		if (buffIndex.ContainsKey(type))
		{
			return true;
		}
		return false;
	}

	public Buff GetFirstBuff(BuffType type)
	{
		if (buffIndex.ContainsKey(type))
		{
			return buffIndex[type][0];
		}
		return null;
	}
	
	internal void Update()
	{
		List<Buff> removeList = null;

		// ManualUpdate runs before the expiry check, so a buff still ticks in the frame it
		// expires; removal waits until after the loop because RemoveBuff changes buffs.
		foreach(var buff in buffs)
		{
			buff.ManualUpdate();
			
			if (buff.IsExpired())
			{
				if (removeList == null)
				{
					removeList = new List<Buff>();
				}
				
				buff.OnExpired();
				removeList.Add(buff);
			}
		}

		if (removeList != null)
		{
			foreach(var buff in removeList)
			{
				RemoveBuff(buff);
			}
		}	
	}
	
	public void Died()
	{
		// A copy is iterated because OnOwnerDied removes the buff from buffs.
		List<Buff> list = new List<Buff>(buffs);
		foreach(var buff in list)
		{
			buff.OnOwnerDied();
		}
	}


    public void RemoveBuff(BuffType buffType)
	{
		List<Buff> removed = null;
		foreach(var buff in buffs)
		{
			if (buff.type == buffType)
			{
				if (removed == null)
				{
					removed = new List<Buff>();
				}
				removed.Add(buff);
			}
		}
		if (removed != null)
		{
			foreach (var buff in removed)
			{
				RemoveBuff(buff);
			}
		}
	}
	
	public void RemoveBuff(Buff buff)
	{
		buffs.Remove(buff);
		List<Buff> buffList = buffIndex[buff.type];
		buffList.Remove(buff);
		
		// An emptied type list is dropped so HasBuff reports false for that type.
		if (buffList.Count == 0)
		{
			buffIndex.Remove(buff.type);
		}

		buff.DestroyBuff();
	}
	
	public void OnAttack()
	{
		foreach(var buff in buffs)
		{
			buff.OnAttack();
		}
	}

    public float OnAttacked(float damage)
	{
	    float updatedDamage = 0;
		// The first buff that claims the hit decides the damage, and later buffs are not asked; if
		// none claims it, the damage passes through unchanged.
		foreach(var buff in buffs)
		{
			if (buff.OnAttacked(damage, out updatedDamage))
			{
				return updatedDamage;
			}
		}
		return damage;
	}
}

public class DamageOverTimeNonStack : Buff
{
	float damageOverTimePerSecond;

	float minHpLeft;

	public static bool TryAdd(DamageOverTimeNonStack prefab, float damagePerSecond, float minHpLeft, float duration, Attackable owner, BuffType type, PlayerClass attacker)
	{
		// An existing buff of this type gets its expiry reset to now plus duration and keeps the
		// higher of its old and new rates, and false is returned.
		if (owner.buffs.HasBuff(type))
		{
			Buff buff = owner.buffs.GetFirstBuff(type);
			
			buff.expireTime = Time.time + duration;

			DamageOverTimeNonStack clone = (DamageOverTimeNonStack) buff;

			if (clone != null && clone.damageOverTimePerSecond < damagePerSecond)
			{
				clone.damageOverTimePerSecond = damagePerSecond;
			}
			return false;
		}
		else
		{
			// Otherwise a networked instance is spawned, started, announced to peers, attached and
			// registered with the owner.
			Transform instance = NetworkLogic.NetworkInstantiate(prefab.transform);
			DamageOverTimeNonStack buff = instance.GetComponent<DamageOverTimeNonStack>();
			
			if (buff.ManualStart(damagePerSecond, minHpLeft, duration, owner, type, attacker))
			{
				buff.NetworkStart(owner, duration);
				buff.FollowOwner(buff.transform, owner);
				owner.AddBuff(buff);
				return true;
			}
			else
			{
				NetworkLogic.NetworkDestroy(buff.gameObject);
				return false;
			}
		}
	}
	
	/// <summary>
	/// Destroys over the network at once instead of using the base delayed local destroy.
	/// </summary>
	public override void DestroyBuff()
	{
		NetworkLogic.NetworkDestroy(gameObject);		
	}
	
	public bool ManualStart(float damagePerSecond, float minHpLeft, float duration, Attackable owner, BuffType type, PlayerClass anEnemy)
	{
		base.ManualStart(owner, anEnemy);

		this.type = type;
		this.expireTime = duration + Time.time;
		this.damageOverTimePerSecond = damagePerSecond;
		this.owner = owner;
		this.minHpLeft = minHpLeft;
		
		return true;
	}
	
	internal override void ManualUpdate()
	{
		if (owner.IsAlive())
		{
			float damage = damageOverTimePerSecond * Time.deltaTime;
			
			// The hit is capped so HpWithAccumulator stops at minHpLeft: rate 10, deltaTime 0.1,
			// HP 5.5 and floor 5 give 1, capped to 0.5.
			if (owner.HpWithAccumulator - damage < minHpLeft)
			{
				damage = owner.HpWithAccumulator - minHpLeft;
			}
			
			// At or below the floor the damage is not positive, so no hit is made.
			if (damage > 0f)
			{
				owner.Hit(damage, DamageEffect.None, null, enemy);
			}
		}
	}
	
	/// <summary>
	/// Removes itself without calling OnExpired.
	/// </summary>
	internal override void OnOwnerDied()
	{
		owner.buffs.RemoveBuff(this);
	}
}
