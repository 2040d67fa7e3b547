/*
 * Damage effects share the Make(position, hp) entry point. One spawns an explosion object at the
 * position with no rotation; another emits a fixed particle count and ignores hp.
 */
using UnityEngine;

public abstract class DamageEffectPrefab : Script
{
	public DamageEffect DamageEffect;
	/// <summary>
	/// Place hp between 1-100   
	/// </summary>
	public abstract void Make(Transform position, float hp);
}

public class SpawnExplosionDamageEffect : DamageEffectPrefab
{
	public Transform explosion;
	
	public override void Make(Transform position, float hp)
	{
		Instantiate(explosion, position.position, Quaternion.identity);
	}
}


class SimpleDamageEffects : DamageEffectPrefab
{
	public int count;
	
	public override void Make(Transform position, float hp)
	{
		GetComponent<ParticleSystem>().Emit(count);
	}
}
