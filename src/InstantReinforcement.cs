/*
 * A spell that needs neither a caster nor a target. The player picks a graph position by touch,
 * which is marked by an aim-point object. On Effect, the spell spawns monsterCount monsters of
 * monsterToSpawn for the player, all placed at the same graph position nearest the chosen point.
 */
using UnityEngine;


class InstantReinforcement : Spell
{
	public Transform AimPointPrefab;
	public MonsterKind monsterToSpawn;
	public int monsterCount;

    private Transform aimPoint;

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
    public override TouchInputKind RequiresTouchInput
	{
        get
        {
            return TouchInputKind.GraphPosition;
        }        
	}

	protected internal override void Effect(Vector3 casterPosition, Vector3 targetPosition, Attackable theTarget)
	{
        Vector3 pos = Vector3.zero;
        // With no touch yet, the spell falls back to the targetPosition it was given.
        if (aimPoint == null)
        {
            pos = targetPosition;
        }
        else
        {
            pos = aimPoint.transform.position;
        }

        // Snaps the point to the caster's graph, or to the player's hero graph when cast without a caster.
        GraphPosition destination = (this.caster != null ? this.caster.graphTraveler.graph : player.HeroGraph).GetNearestPosition(pos,player.DefaultDirection);

		// A monsterCount of zero or less spawns nothing.
		for (int i = 0; i < monsterCount; i++)
		{
			var monster = The.gameLogic.AddMonster(player, monsterToSpawn);
            monster.graphTraveler.SetGraphPosition(destination);
		}
	}

    public override bool ProcessGraphTouchInput(GraphPosition position)
    {
        Vector3 pos = position.GetRealPosition();
        // The first touch creates the marker, and later touches only move it.
        if (aimPoint == null)
        {
            aimPoint = Instantiate(AimPointPrefab, pos, Quaternion.identity) as Transform;
        }
        else
        {
            aimPoint.transform.position = pos;
        }
        // Always accepts the touched position.
        return true;
    }

    internal override bool IsBetterTarget(Attackable a, Attackable b)
	{
		return false;
	}
}
