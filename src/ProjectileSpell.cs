/*
 * Abstract base for attacks that fly a projectile to a target and apply the spell's effect when it
 * arrives. LaunchProjectile runs as a coroutine: it spawns the prefab, calls RocketLaunched,
 * records the projectile in a set that CancelRemove later clears, and moves it each frame. On
 * arrival it applies the effect and sound, then pins the projectile to a visible victim or swaps
 * it for an optional effect prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ProjectileSpell : NormalAttack {
	public Transform effectPrefab;
	public Transform projectilePrefab;

	public bool keepProjectile = true;

	HashSet<GameObject> projectiles = new HashSet<GameObject>();

	protected override bool UsePrediction
	{
		get {
			return config.UsePrediction && !config.DisablePrediction;
		}
	}
	
	protected IEnumerator LaunchProjectile (Vector3 launchOrigin, GameObject launchTarget, Vector3 launchTargetPosition, Vector3 offset, float speed, Attackable victim, AudioClip hitSound)
	{
		GameObject launchTargetgameObject = launchTarget != null ? launchTarget.gameObject : null;

		GameObject projectile = Object.Instantiate(projectilePrefab, launchOrigin, Quaternion.identity).gameObject;
		RocketLaunched (projectile);
		projectiles.Add (projectile);
        projectile.transform.LookAt(launchTargetPosition);
		
		// The projectile is destroyed after twice the flight time plus four seconds, whatever else
		// happens. For example, a distance of 10 at speed 5 gives 10 / 5 * 2 + 4 = 8 seconds.
		Object.Destroy(projectile.gameObject, Vector3.Distance(launchOrigin, launchTargetPosition) / speed * 2 + 4);

		float path = 0;
		while (path < Vector3.Distance(launchOrigin, launchTargetPosition))
		{
			// The target's current position is read again on every frame, and launchTargetPosition
			// is overwritten, so the loop condition follows a moving target. If the target is
			// gone, its last known position is used.
			Vector3 targetPosition = launchTargetPosition = (launchTargetgameObject != null ? launchTargetgameObject.transform.position : launchTargetPosition);
			targetPosition += offset;
			path += Time.deltaTime * speed;

			Vector3 position;
			// The fraction travelled is path divided by the distance to the target without the
			// offset. At path 5 over a distance of 10, the projectile sits halfway to the offset
			// point.
			position = Vector3.Lerp(launchOrigin, targetPosition, path / Vector3.Distance(launchOrigin, launchTargetPosition));
			position = new Vector3(position.x, position.y, position.z);
			
			// This ends the coroutine once the projectile has been destroyed, either by the
			// lifetime timer or by CancelRemove.
			if (projectile == null)
				yield break;

			projectile.transform.position = position;

			yield return null;
		}

		// The effect runs only if both the target and the projectile still exist. Otherwise the
		// projectile is simply destroyed.
		if (launchTargetgameObject != null && projectile != null)
		{
			Effect (caster.transform.position, launchTarget.transform.position, victim);

			SoundPool.Play (hitSound, projectile.transform.position);

			if (victim.IsVisible()) {
				if (keepProjectile)
				{
					projectile.transform.position = launchTarget.transform.position + Random.insideUnitSphere/7;
					projectile.transform.parent = launchTarget.transform;
					victim.AddRenderer(projectile.transform);
					projectile.transform.RotateAround(launchTarget.transform.position, Vector3.forward, Random.Range(-7, 12));
					Object.Destroy (projectile, 4);
				}
				else {
					if (effectPrefab != null)
						Object.Instantiate(effectPrefab, projectile.transform.position, Quaternion.identity);
					Destroy(projectile);
				}
			} 
			else
				Destroy(projectile.gameObject);

			projectiles.Remove(projectile);
		}
		else
			Object.Destroy(projectile.gameObject);
	}

	public virtual void RocketLaunched (GameObject projectile)
	{}

	/// <summary>
	/// Every projectile still being tracked is destroyed before the base cancel runs.
	/// </summary>
	public override void CancelRemove ()
	{
		foreach (var projectile in projectiles) {
			Destroy(projectile);
		}
		base.CancelRemove ();
	}

	internal override bool IsBetterTarget (Attackable a, Attackable b)
	{
		return DefaultIsBetterTarget (a, b);
	}
}
