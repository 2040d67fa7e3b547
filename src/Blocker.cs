/*
 * Blocks graph travelers heading in one direction at a point offset from the GraphTraveler on the
 * same object, with category and friendship filters deciding who is affected.
 */
using UnityEngine;

public class Blocker : GraphObject {

    public UnitCategory skipCategory;
    public UnitCategory includeCategory;
    public GraphDirection offsetDirection;
    public float offsetDistance;
    public GraphDirection blockDirection;
    public bool blockFriendlies;

    private GraphTraveler graphTraveler;

    public Blocker() {}

    public override WalkResult OnWalked(GraphTraveler walker) {
        // Walkers with every skipCategory bit pass, and so do friends of the owner unless
        // blockFriendlies is set.
        if (skipCategory != UnitCategory.None
            && (walker.config.Category & skipCategory) == skipCategory
            || !blockFriendlies && graphTraveler != null
            && graphTraveler.player.IsFriend(walker.player))
            return WalkResult.None;
        // Reaching here after the first check, walkers lacking any includeCategory bit always
        // pass.
        if (includeCategory == UnitCategory.None || 
            (walker.config.Category & includeCategory) != includeCategory) {
            if (blockFriendlies || graphTraveler == null
                || !graphTraveler.player.IsFriend(walker.player))
                return WalkResult.None;
        }
        // Only movement in blockDirection is stopped.
        if (walker.graphPosition.GetDirection() == blockDirection) return WalkResult.Blocked;
        return WalkResult.None;
    }

    public override GraphPosition GraphPosition { get; set; }

    void OnDestroy() {
        if (GraphPosition.Edge != null) {
            GraphPosition.Edge.RemoveObject(this);
        }
    }

    public void Start() {
        graphTraveler = GetComponent<GraphTraveler>();
        // Without a GraphTraveler the blocker is never added to an edge.
        if (graphTraveler != null) {
            PlayerGraph graph = graphTraveler.player.HeroGraph;
            GraphPosition = graph.GetShiftedPosition
                (graphTraveler.graphPosition, offsetDirection, offsetDistance);
            GraphPosition.Edge.AddObject(this);
        }
    }

}
