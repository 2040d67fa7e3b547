/*
 * Controls the particle system on attacks, for any spell when spellMatch is 0, otherwise only for
 * the spell whose numeric value equals it. Starting an attack emits a burst of countOfEmits
 * particles, or with countOfEmits 0 plays the system and its children continuously. Ending a
 * matching attack stops the system and its children.
 */
using UnityEngine;

/// <summary>
/// Эмит при атаке
/// </summary>
class MobAnimatorEmitOnShot : MobAnimatorEmpty
{
    public int spellMatch = 0;

    public int countOfEmits = 1;

    public override void Shooting(SpellKind spell, bool isShooting, Attackable target)
    {
        // The base call runs before the spell filter, so it sees every attack.
        base.Shooting(spell, isShooting, target);
        if (spellMatch == 0 || spellMatch == (int)spell)
        {
            if (isShooting)
            {
                if (countOfEmits != 0)
                {
                    GetComponent<ParticleSystem>().Emit(countOfEmits);
                }
                else
                {
                    GetComponent<ParticleSystem>().Play(true);
                }
            }
            else
            {
                GetComponent<ParticleSystem>().Stop(true);
            }
        }
    }
}
