/*
 * Builds a monster of monsterKindBySpell from the player and puts it at the caster's graph
 * position; any victim is accepted as a target.
 */
using UnityEngine;

class SpawnUnitSpell : UnitBuildSpell
{
    public MonsterKind monsterKindBySpell;

    public override void ManualStart(SpellContainer spellContainer, PlayerClass player, Attackable caster, MobAnimator animator)
    {
        // Copied before the base start runs, so the inherited kind comes from this spell's field.
        monsterKind = monsterKindBySpell;
        base.ManualStart(spellContainer, player, caster, animator);
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        Monster m = player.BuildMonsterRaw(monsterKind);

        if (m != null)
        {
            m.graphTraveler.SetGraphPosition(caster.graphTraveler.graphPosition);
        }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return true;
    }
}
