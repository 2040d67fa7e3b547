/*
 * Damage effect: each Make shows an optional PoisonSmoke child until a smokeTime timer ends, then
 * Update hides it, and bursts particles from the child emitters.
 */
using UnityEngine;

public class Blood : DamageEffectPrefab 
{
	public float smokeTime = 0.2f;
	
	ParticleSystem[] emitters;
	Transform smoke;
	Timer timer;
	
	void Awake()
	{
		emitters = gameObject.GetComponentsInChildren<ParticleSystem>();
		smoke = transform.FindChild("PoisonSmoke");
		if (smoke != null)
			smoke.gameObject.SetActive(false);
	}
	
	override public void Make(Transform target, float hp)
	{
		if (smoke != null)
		{
			smoke.gameObject.SetActive(true);
			timer = new Timer(smokeTime);
		}
		
		foreach(var emitter in emitters)
		{
			if (emitter != null)
			{
				// The count is hp/20 truncated and clamped to 1–5, so hp 50 emits 2 and hp 10
				// emits 1.
				emitter.Emit(Mathf.Clamp((int) (hp / 20), 1, 5));
			}
		}
	}

	private void Update()
	{
		if (smoke != null && timer != null && timer.IsEnded())
		{
			smoke.gameObject.SetActive(false);
		}			
	}
}
