/*
 * Starts the attached particle system when a cast begins and stops it otherwise. With spellMatch 0
 * it reacts to any spell; otherwise only to the spell whose numeric value equals spellMatch. While
 * the attackable is not visible in the stack, casts are ignored entirely, including the base call.
 */
using UnityEngine;

/// <summary>
/// Эмитит частицы при касте
/// </summary>
class MobAnimatorEmitOnCast : MobAnimatorEmpty
{
    public int spellMatch = 0;

    public int countOfEmits = 1;

    public override void Casting(SpellKind spell, bool isShooting)
    {
        var attackable = GetAttackable();

        if (!attackable.IsVisibleInStack())
        {
            return;
        }

        base.Casting(spell, isShooting);
        if (isShooting && (spellMatch == 0 || spellMatch == (int)spell))
        {
            GetComponent<ParticleSystem>().Play();
        }
        else
        {
            GetComponent<ParticleSystem>().Stop();
        }
    }
}
