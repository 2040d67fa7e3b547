/*
 * Marks a target point with a networked signal effect and waits config.EffectDuration. It then
 * drops a grenade from DropHeight above the point and removes the signal once the grenade's fall
 * time has passed. The grenade prefab must carry an AbstractGrenadeScript, which receives a zero
 * starting velocity, the drop time, the config and the caster.
 */
using System.Collections;
using UnityEngine;

class CallTheBombScript : MonoBehaviour {
    public Transform SignalEffectPrefab;
    public Transform grenadePrefab;
    const float DropHeight = 15;
    const float InitialVelocity = 0f;

    public void ManualStart(Vector3 target, SpellLevelConfig config, PlayerClass caster) {
        StartCoroutine(Action(target, config, caster));
    }

    private IEnumerator Action(Vector3 target, SpellLevelConfig config, PlayerClass caster) {
        var signal = NetworkLogic.NetworkInstantiate(SignalEffectPrefab, target, Quaternion.identity);

        yield return new WaitForSeconds(config.EffectDuration);

        // The signal stops emitting here but stays in place while the grenade falls; its object is
        // destroyed only after dropTime.
        foreach (ParticleSystem particle in signal.GetComponentsInChildren<ParticleSystem>()) {
            particle.Stop();
        }

        var grenade = NetworkLogic.NetworkInstantiate(grenadePrefab, target + Vector3.up * DropHeight, Quaternion.identity);
        // The fall time is derived from the fixed 15-unit height, and it also sets how long the
        // signal lingers.
        float dropTime = MathUtils.GetDropTime(DropHeight);
        grenade.GetComponent<AbstractGrenadeScript>().ManualStart(Vector3.down * InitialVelocity, dropTime, config, caster);

        yield return new WaitForSeconds(dropTime);

        NetworkLogic.NetworkDestroy(signal.gameObject);
    }
}
