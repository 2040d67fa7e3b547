/*
 * Moves a thrown grenade along a gravity arc for a set duration, then runs the subclass Effect,
 * spawns the Explosion prefab at the landing spot and destroys the grenade. In network games other
 * peers receive only the launch velocity and duration through the Fly RPC.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public abstract class AbstractGrenadeScript : Script
{
    public Transform Explosion;

    protected abstract void Effect(SpellLevelConfig config, PlayerClass casterPlayer);

    public void ManualStart(Vector3 velocity, float duration, SpellLevelConfig config, PlayerClass caster, Spell spell = null)
    { 
        if (NetworkLogic.IsNetworkGame())
        {
            GetComponent<NetworkView>().RPC("Fly", RPCMode.Others, velocity, duration);
        }

        StartCoroutine(GrenadeProcess(velocity, duration, config, caster, spell));
    }


    [RPC]
    private IEnumerator Fly(Vector3 velocity, float duration)
    {
        Timer t = new Timer(duration);
        while (!t.IsEnded())
        {
            // Velocity gains gravity before the position step each frame, until the timer ends.
            velocity += Physics.gravity * Time.deltaTime;
            transform.position += velocity * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator GrenadeProcess(Vector3 velocity, float duration, SpellLevelConfig config, PlayerClass caster, Spell spell)
    {
        yield return StartCoroutine(Fly(velocity, duration));

		if (spell != null) {
			spell.UnpredictAllTargets ();
		}
        Effect(config, caster);

        // Effect runs before the destroy, while transform.position still holds the landing spot.
        NetworkLogic.NetworkInstantiate(Explosion, transform.position, Quaternion.identity);
        NetworkLogic.NetworkDestroy(gameObject);
    }
}
