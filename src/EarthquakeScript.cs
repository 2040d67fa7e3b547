/*
 * Shakes the whole field in pulses, with config.MaxFireAngle pulses spread evenly over
 * config.Duration. Each pulse plays the sound, shakes the camera and hits every unit that fits the
 * spell's category for this player. After the last pulse the object is network-destroyed.
 */
using System.Collections;
using UnityEngine;

public class EarthquakeScript : Script {
    public SoundPool AttackSound;

    public void ManualStart(PlayerClass player, SpellLevelConfig config) {
        StartCoroutine(Action(player, config));
    }

    private IEnumerator Action(PlayerClass player, SpellLevelConfig config) {
        // Duration 3 with MaxFireAngle 6 gives a pulse every 0.5 s, and each camera shake lasts
        // one interval; with MaxFireAngle 0 the loop never runs.
        float delayBetweenShots = config.Duration / config.MaxFireAngle;

        for (int i = 0; i < config.MaxFireAngle; i++) {
            AttackSound.PlayGlobal();
            if (NetworkLogic.IsNetworkGame()) {
                // Other peers get the pulse sound through ShakeSoundRPC.
                GetComponent<NetworkView>().RPC("ShakeSoundRPC", RPCMode.Others);
            }

            The.gameLogic.cameraScroller.Shake(delayBetweenShots);
            foreach (var a in The.Cells.GetAllUnits()) {
                if (config.FitCategory(player, a)) {
                    a.Hit(config.GetDamage(a), config.DamageEffects, null, player);
                }
            }
            yield return new WaitForSeconds(delayBetweenShots);
        }

        NetworkLogic.NetworkDestroy(gameObject);
    }

    [RPC]
    void ShakeSoundRPC() {
        AttackSound.PlayGlobal();
    }
}
