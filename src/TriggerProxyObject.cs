/// <summary>
/// Graph object placed at an offset along the local hero's graph from a given position and
/// registered on that edge; every walk-over is passed to a parent object, whose result it returns.
/// </summary>
public class TriggerProxyObject : GraphObject
{
	public override WalkResult OnWalked(GraphTraveler walker)
	{
		return this.parent.OnWalked(walker);
	}

	public override GraphPosition GraphPosition { get; set; }

	public void ManualStart(GraphPosition graphPosition, GraphObject parent)
	{
		this.GraphPosition = The.Players.Local.HeroGraph.GetShiftedPosition(graphPosition, this.offsetDirection, this.offsetDistance);
		this.GraphPosition.Edge.AddObject(this);
		this.parent = parent;
	}

	public GraphDirection offsetDirection;

	public float offsetDistance;

	private GraphObject parent;
}
