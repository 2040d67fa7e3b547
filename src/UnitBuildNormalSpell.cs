/*
 * Builds a monster of monsterKind directly from the player and hands any built monster to
 * monsterDelegate.
 */
using UnityEngine;

public class UnitBuildNormalSpell : UnitBuildSpell
{
    protected internal override void Effect(Vector3 effectPosition, Vector3 targetPosition, Attackable theTarget)
    {
        Monster m = player.BuildMonsterRaw(monsterKind);

        if (m != null)
        {
            monsterDelegate(m);
        }
    }

    
}
