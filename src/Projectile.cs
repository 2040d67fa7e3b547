/*
 * Moves a spawned projectile from a launch point to a target over several frames. On arrival it
 * applies the spell, plays the hit sound, and then either sticks the projectile to the target or
 * replaces it with an impact effect. ManualStart names the object, stores the spell and starts the
 * LaunchProjectile coroutine. RocketLaunched is an overridable hook, called once before the
 * projectile moves. The flight is a straight line when the initial velocity is zero and a curve
 * otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public List<Transform> effectPrefabs;
    private static int index = 0;
    internal Spell spell;

    public void ManualStart(
        Vector3 launchOrigin,
        GameObject launchTarget,
        float speed,
        Attackable victim,
        AudioClip hitSound,
        bool keepProjectile,
        Spell aSpell,
        Vector3 initialProjectileSpeed)
    {
        // index is static, so every projectile gets a distinct numeric suffix across all
        // instances.
        name = aSpell + "Projectile" + ++index;

        spell = aSpell;
        StartCoroutine(LaunchProjectile(launchOrigin, launchTarget, speed, victim, hitSound, keepProjectile, initialProjectileSpeed));
    }

    protected IEnumerator LaunchProjectile(Vector3 launchOrigin, GameObject launchTarget, float speed, Attackable victim, AudioClip hitSound, bool keepProjectile, Vector3 initialProjectileSpeed)
    {
        // Both flight modes aim at where the target stands at launch; a target that moves
        // afterwards is not followed.
        Vector3 targetPosition = launchTarget.transform.position;

        transform.position = launchOrigin;
        // The victim's position is also captured now, and the spell effect lands there.
        Vector3 effectPosition = victim.Position;

        RocketLaunched();

        if (initialProjectileSpeed == Vector3.zero)
        {
            transform.LookAt(launchTarget.transform.position);

            // path is the distance covered so far, and dividing it by the full distance gives the
            // Lerp fraction: 2 units covered out of 8 puts the projectile a quarter of the way
            // along. Lerp clamps the fraction, so the final step lands on the target.
            float path = 0f;
            while (path < Vector3.Distance(launchOrigin, targetPosition))
            {
                path += Time.deltaTime * speed;
                transform.position = Vector3.Lerp(launchOrigin, targetPosition, path / Vector3.Distance(launchOrigin, targetPosition));
                yield return new WaitForSeconds(0.01f);
            }
        }
        else
        {
            // time is the intended flight duration. At distance 10 and speed 5 it is 2 seconds, so
            // t grows by deltaTime / 2 each frame and reaches 1 after about 2 seconds.
            float distance = Vector3.Distance(launchOrigin, launchTarget.transform.position);
            float time = distance / speed;
            Vector3 p0 = launchOrigin;
            Vector3 p1 = launchOrigin + initialProjectileSpeed;
            Vector3 p2 = launchTarget.transform.position;
            for (float t = Time.deltaTime; t < 1; t += (1f / time) * Time.deltaTime)
            {
                Vector3 lastPosition = transform.position;
                // Quadratic Bezier from p0 to p2 with p1 as the control point: the initial
                // velocity bends the arc, but the projectile does not pass through p1.
                transform.position = (1 - t) * (1 - t) * p0 + 2 * t * (1 - t) * p1 + t * t * p2;

                Vector3 forward = transform.position - lastPosition;
                // The projectile faces along the movement of this frame; a zero step is skipped
                // because LookRotation cannot take a zero vector.
                if (forward != Vector3.zero)
                {
                    transform.rotation = Quaternion.LookRotation(forward);
                }

                yield return null;
            }
        }
        // The effect runs from the caster's current position to the victim position captured at
        // launch.
        if(spell != null)
            spell.Effect(spell.caster.transform.position, effectPosition, victim);

        SoundPool.Play(hitSound, transform.position);

        if (victim != null && victim.IsVisible())
        {
            // A kept projectile is parented to the target with a small random offset and tilt,
            // registered as a renderer with the victim, and removed after four seconds.
            if (keepProjectile && launchTarget != null)
            {
                transform.position = launchTarget.transform.position + Random.insideUnitSphere / 7;
                transform.parent = launchTarget.transform;
                victim.AddRenderer(transform);
                transform.RotateAround(launchTarget.transform.position, Vector3.forward, Random.Range(-7, 12));
                Destroy(gameObject, 4);
            }
            else
            {
                // One effect prefab is chosen at random; with an empty list the projectile simply
                // disappears.
                if (effectPrefabs.Count > 0)
                {
                    Instantiate(effectPrefabs[Random.Range(0, effectPrefabs.Count)], transform.position, Quaternion.identity);
                }
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public virtual void RocketLaunched()
    {
    }
}
