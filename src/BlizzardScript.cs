/*
 * Runs a timed area spell as two coroutines started together. One plays the attack sound
 * SoundsCount times, SoundsDelay apart, after InitialSoundsDelay. The other waits InitialDelay,
 * then fires ShotAmount waves around the object's position. Each wave strips healing and acid
 * buffs from fitting enemies in range, tries to freeze them and hits them with the config. After
 * the last wave the listed particle systems stop, and the object is network-destroyed
 * delayBeforeDestroy seconds later.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BlizzardScript : MassAttackScript {
    public System.Collections.Generic.List<ParticleSystem> particlesToStop;
    public float delayBeforeDestroy = 5f;

    public Frozen hastePrefab;
    public SoundPool AttackSound;
    public float SoundsDelay;
    public int SoundsCount;
    public float InitialSoundsDelay;

    public override void ManualStart(SpellLevelConfig config, PlayerClass player) {
        StartCoroutine(Action(config, player));
    }

    private IEnumerator Action(SpellLevelConfig config, PlayerClass player) {
        StartCoroutine(PlaySounds());

        yield return new WaitForSeconds(InitialDelay);

        // The center is read once, so every wave is aimed at this same point.
        Vector3 center = transform.position;

        for (int i = 0; i < ShotAmount; i++) {
            foreach (var a in The.Cells.GetAttackablesInRange(player.Enemies, center, config.AttackRange2)) {
                if (config.FitCategory(player, a) && InRange(config, a, center)) {
                    // Healing and acid are removed in every wave, so a target that regains them
                    // between waves loses them again before being frozen and hit.
                    a.buffs.RemoveBuff(BuffType.Healing);
                    a.buffs.RemoveBuff(BuffType.Acid);
                    Frozen.TryAddBuff(hastePrefab, config.EffectPower, config.EffectDuration, a, BuffType.Frozen, player);
                    a.HitWithConfig(config, player);
                }
            }

            yield return new WaitForSeconds(DelayBetweenShots);
        }

        // Stopping halts emission but lets live particles fade out during delayBeforeDestroy
        // instead of vanishing with the object.
        foreach (ParticleSystem p in particlesToStop) {
            p.Stop();
        }

        yield return new WaitForSeconds(delayBeforeDestroy);

        NetworkLogic.NetworkDestroy(gameObject);
    }

    private IEnumerator PlaySounds() {
        yield return new WaitForSeconds(InitialSoundsDelay);

        for (int i = 0; i < SoundsCount; i++) {
            AttackSound.Play(gameObject);
            yield return new WaitForSeconds(SoundsDelay);
        }
    }
}
