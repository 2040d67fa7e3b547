using UnityEngine;

public class ReverseTeleportation : Spell
{
    public override bool WantsTarget
    {
        get
        {
            return false;
        }
    }

    public override bool RequiresCaster
    {
        get
        {
            return false;
        }
    }

    public override bool CanBeTargeted(Attackable victim)
    {
        return false;
    }

    protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
    {
        // Without a main base there is no destination, so the spell does nothing.
        if (player.Main == null) return;

        var list = The.Cells.GetAttackablesInRange(player.Enemies, casterPosition, config.AttackRange);
        foreach (var e in list)
        {
            // Only units not owned by this player, found among the enemies' attackables near the cast
            // point, are sent to this player's main base's graph position.
            if (e.player != player)
            {
                e.graphTraveler.SetGraphPosition(player.Main.graphTraveler.graphPosition);
            }
        }
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
    {
        return false;
    }
}
