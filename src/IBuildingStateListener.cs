/*
 * Abstract base for objects that react to building events: hits, cooldown and health progress,
 * destruction or sale, upgrade start and finish, readiness and state changes.
 */
using UnityEngine;

public abstract class IBuildingStateListener : Script {
	public abstract void OnHit (BuildingKind kind, float damage);

	public abstract void UpdateCooldownPercent (float percent);

	public abstract void UpdateHealthPercent (float healthPercent);

	public abstract void OnDestroyBuilding (bool sold);

	public abstract void OnUpgradeFinish ();

	public abstract void OnUpgradeStart ();

	public abstract void OnBuildingReady (bool manually);

	public abstract void OnBuildingStateChanged (Building.State state);
}
