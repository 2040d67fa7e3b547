/*
 * Area eruption that waits InitialDelay, pulses ShotAmount times every DelayBetweenShots seconds,
 * and after delayBeforeDestroy removes itself over the network. Each pulse emits a particle and
 * plays a delayed sound, mirrors both to other peers through an RPC, and hits each fitting enemy
 * in range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VolcanoEruptionScript : MassAttackScript
{
    public DamageOverTimeNonStack effectPrefab;
    public SoundPool AttackSound;
    public ParticleSystem particlesToStop;
	public float delayBeforeDestroy = 5f;
    public float SoundDelay = 1.5f;

    public override void ManualStart(SpellLevelConfig config, PlayerClass player)
    {
        StartCoroutine(Action(config, player));
    }

    private IEnumerator Action(SpellLevelConfig config, PlayerClass player)
    {
        yield return new WaitForSeconds(InitialDelay);
        Vector3 center = transform.position;

        for (int i = 0; i < ShotAmount; i++)
        {
            particlesToStop.Emit(1);
            NetworkEmit();
            StartCoroutine(PlaySoundIn());
            // The cell query is a coarse range filter; FitCategory and InRange then pick the units
            // actually hit.
            foreach (Attackable a in The.Cells.GetAttackablesInRange(player.Enemies, transform.position, config.AttackRange2))
            {
                if (config.FitCategory(player, a) && InRange(config, a, center))
                {
                    // Burning is added only when the config has a positive duration, with 0 passed
                    // as the minimum HP left.
                    if (config.EffectDuration > 0.0001f)
                    {
                        DamageOverTimeNonStack.TryAdd(effectPrefab, config.EffectPower, 0, config.EffectDuration, a, BuffType.Burning, player);
                    }
                    a.HitWithConfig(config, player);
                }
            }
            yield return new WaitForSeconds(DelayBetweenShots);
        }
        yield return new WaitForSeconds(delayBeforeDestroy);
        NetworkLogic.NetworkDestroy(gameObject);
    }

    private void NetworkEmit()
    {
        if (NetworkLogic.IsNetworkGame())
        {
            // RPCMode.Others excludes the sender, which has already emitted and queued its sound
            // locally.
            GetComponent<NetworkView>().RPC("NetworkEmitRPC", RPCMode.Others);
        }
    }

    [RPC]
    public void NetworkEmitRPC()
    {
        particlesToStop.Emit(1);
        StartCoroutine(PlaySoundIn());
    }
    private IEnumerator PlaySoundIn()
    {
        yield return new WaitForSeconds(SoundDelay);
        AttackSound.Play(gameObject);
    }
}
