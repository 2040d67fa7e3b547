/*
 * Builds a navigation graph from the Node objects in the scene and describes points along its
 * edges. BuildGraph gathers every Node, creates one Edge per Next or Next2 reference, registers it
 * on both end nodes, and then flattens each node's per-direction Links into AllLinks. AddPlayer
 * builds a hero graph and a mob graph for one player, can spawn minimap edges and Switch objects
 * at branching nodes, and picks default directions from paths toward the target and the spawn.
 * GraphPosition is a value type that locates a point on an edge as an origin node a, the opposite
 * end b, and travel as a 0 to 1 fraction from a to b.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Edge {
    private List<GraphTraveler> Units = new List<GraphTraveler>();
    internal List<GraphObject> objects = new List<GraphObject>();

    /// <summary>
    /// The endpoint with the smaller x becomes left, and when x is equal, b becomes left; Edge(n1
    /// at x=5, n2 at x=2) gives left n2 and right n1.
    /// </summary>
    public Edge(Node a, Node b) {
        if (a.position.x < b.position.x) {
            left = a;
            right = b;
        } else {
            left = b;
            right = a;
        }
    }

    public Node left {
        get;
        private set;
    }
    public Node right {
        get;
        private set;
    }

	public float Length {
		get { return Vector3.Distance(left.position, right.position); }
	}

	public bool AllowTouchSpells {
		get { return left.AllowTouchSpells && right.AllowTouchSpells; }
	}

	/// <summary>
	/// Any node that is not left gets left back, including a node that is not on this edge.
	/// </summary>
	public Node GetOther(Node node) {
		return node == left ? right : left;
	}

    public void Remove(GraphTraveler graphTraveler) {
		Units.Remove(graphTraveler);
    }
    public void Add(GraphTraveler graphTraveler) {
    	Units.Add(graphTraveler);
    }

    /// <summary>
    /// Returns the edge's own list, so changes made by a caller change the edge.
    /// </summary>
    public List<GraphTraveler> GetUnits() {
		return Units;
    }

    /// <summary>
    /// Leaving leftward continues from the left node's default link, and leaving rightward from the
    /// right node's; any other direction value yields null.
    /// </summary>
    public Edge GetNext(GraphDirection direction, PlayerClass player) {
        switch (direction) {
			case GraphDirection.Left: return left.GetDefaultLink(direction, player);
			case GraphDirection.Right: return right.GetDefaultLink(direction, player);
        }
        return null;
    }

	public Node GetOriginNode() {
		return left;
	}

	public Vector3 GetOrigin() {
		return GetOriginNode().position;
	}

	/// <summary>
	/// The vector runs from left to right and is not normalized, so its magnitude equals Length.
	/// </summary>
	public Vector3 GetDirection() {
		return right.position - GetOriginNode().position;
	}
	
	public override string ToString() {
		return string.Format("{0}/{1}", left.name, right.name);
	}

    public void AddObject(GraphObject value) {
		objects.Add(value);
    }
    
    public void RemoveObject(GraphObject value) {
		objects.Remove(value);
    }
}

public abstract class GraphObject : Script {
    public abstract WalkResult OnWalked(GraphTraveler walker);
    public abstract GraphPosition GraphPosition { get; set; }
}

public class Graph {
    internal Dictionary<int, Node> index;
    internal List<Node> nodes;
    internal List<Edge> edges;

    public Graph() :
    base() {
		index = new Dictionary<int, Node>();
		nodes = new List<Node>();
		edges = new List<Edge>();
	}

	internal void BuildGraph() {
		nodes.Clear();
		edges.Clear();
        // Each node is cleared before any edge is added, because AddEdge registers every new edge
        // on both of its ends.
        foreach (Node n in UnityEngine.Object.FindObjectsOfType(typeof(Node))) {
            n.Clear();
            nodes.Add(n);
        }

        // Each Next or Next2 reference makes its own Edge; two nodes that point at each other get
        // two edges.
        foreach (Node n in nodes) {
            if (n.Next != null) {
                AddEdge(n, n.Next);
            }
            if (n.Next2 != null) {
                AddEdge(n, n.Next2);
            }
        }


        // AllLinks is filled only after all edges exist, so it includes links registered from
        // either end.
        foreach (Node n in nodes) {
            foreach (KeyValuePair<GraphDirection, List<Edge>> e in n.Links) {
                n.AllLinks.AddRange(e.Value);
            }
        }
	}
	
	public void AddEdge(Node left, Node right) {
	    Edge edge = new Edge(left, right);
	    edges.Add(edge);
	    left.AddEdge(edge);
	    right.AddEdge(edge);
	}
	
    public static GraphDirection GetDirection(Vector3 from, Vector3 to) {
        // Only x is compared, so equal x gives Left.
        return (from.x < to.x) ? GraphDirection.Right : GraphDirection.Left;
    }
    

    public static GraphDirection GetDirection(Node from, Node to) {
        return GetDirection(from.transform.position, to.transform.position);
    }

    public static float GetDirection(GraphDirection direction) {
        // Gives a sign for movement along x: Left is -1 and any other value is 1.
        return (direction == GraphDirection.Left) ? -1 : 1;
    }

    public Node GetNode(int id) {
        // An id missing from index throws KeyNotFoundException.
        return index[id];
    }

    public GraphPosition GetPosition(int aId, int bId, float travel) {
        // Nodes are looked up through The.Graph rather than this instance; the result starts at a
        // heading toward b.
        Node a = The.Graph.GetNode(aId);
        Node b = The.Graph.GetNode(bId);
        return new GraphPosition(a.GetEdge(b), a, travel);
    }
    
    public static GraphDirection GetInversed(GraphDirection direction) {
        return (direction == GraphDirection.Left) ? GraphDirection.Right : GraphDirection.Left;
    }

	public void AddPlayer(PlayerClass player, bool addSwith, Transform switchPrefab) {
		PlayerGraph playerHeroGraph = new PlayerGraph(NodeKind.Waypoint) { Graph = this, player = player, ForHero = true };
		player.HeroGraph = playerHeroGraph;
		playerHeroGraph.ManualStart(player.DefaultSpawn, player.DefaultTarget);
		// Both graphs are built from the same spawn and target; the hero graph's edges later
		// become minimap edges.
		playerHeroGraph.BuildGraph();

		PlayerGraph playerGraph = new PlayerGraph(NodeKind.Waypoint) { Graph = this, player = player, ForHero = false };
		player.MobGraph = playerGraph;
		playerGraph.ManualStart(player.DefaultSpawn, player.DefaultTarget);
		playerGraph.BuildGraph();
		
		// Log if graph is not connected between spawn and target
		if (playerGraph.GetNearestPath(player.DefaultSpawn, player.DefaultTarget) == null) {
			Debug.LogError("Cannot fidn path from " + player.DefaultSpawn + " to " + player.DefaultTarget + " for player " + player.player);
		}
		
		if (addSwith) {
			foreach (Edge edge in playerHeroGraph.Edges) {
				edge.left.CreateMinimapEdge(edge.left.transform.position, edge.right.transform.position);
			}
			
			foreach (KeyValuePair<Node, PlayerNode> pair in playerGraph.Nodes) {
				if (pair.Key.AllowSwitch) {				
					foreach (GraphDirection direction in Enum.GetValues(typeof(GraphDirection))) {
						// A Switch is spawned for each direction with two or more mob-graph edges,
						// so a node that branches both ways gets two, and Switch keeps the last
						// one.
						if (pair.Value.Edges[direction].Count >= 2) {
							pair.Value.Switch = UnityEngine.Object.Instantiate(switchPrefab, pair.Key.transform.position, Quaternion.identity).GetComponent<Switch>();
							foreach (Switch switchScript in pair.Value.Switch.GetComponentsInChildren<Switch>()) {
								// Every Switch component under the spawned object receives both
								// graphs, the node and the direction.
								switchScript.graphs = new List<PlayerGraph> { playerHeroGraph, playerGraph };
								switchScript.node = pair.Key;
								switchScript.direction = direction;
							}
						}
					}
				}
			}
		}
		
		
		foreach (KeyValuePair<Node, PlayerNode> pair in playerGraph.Nodes) {
			foreach (GraphDirection direction in Enum.GetValues(typeof(GraphDirection))) {
				// These paths depend only on the node, so both directions of a node get the same
				// pair, passed to the mob graph and the hero graph alike.
				var forDefaultDirection = playerGraph.GetNearestPath(pair.Key, playerGraph.Target);
				var forNonDefaultDirection = playerGraph.GetNearestPath(pair.Key, playerGraph.Spawn);
				playerGraph.ChooseDefaultDirection(pair.Key, direction, forDefaultDirection, forNonDefaultDirection);
				playerHeroGraph.ChooseDefaultDirection(pair.Key, direction, forDefaultDirection, forNonDefaultDirection);
			}
		}
	}
}

public struct GraphPosition {
    private Edge _edge;
    public Edge Edge { get { return _edge; } private set { _edge = value; } }
    private Node _a;
    private Node _b;
    public Node a { get { return _a; } private set { _a = value; } }
    public Node b { get { return _b; } private set { _b = value; } }
    public float travel;

    public GraphPosition(GraphPosition origin) {
        travel = origin.travel;
        _edge = origin._edge;
        _a = origin._a;
        _b = origin._b;
    }


    /// <summary>
    /// b is taken as the edge's other end from origin; with a null edge, b stays null.
    /// </summary>
    public GraphPosition(Edge edge, Node origin, float _travel = 0) {
        travel = _travel;
        _edge = edge;
        _a = origin;
        if (edge != null) {
            _b = edge.GetOther(origin);
        } else {
            _b = null;
        }
    }

    /// <summary>
    /// Describes the same point seen from the other end: 0.3 from A to B becomes 0.7 from B to A.
    /// </summary>
    public GraphPosition GetInversed() {
        return new GraphPosition {
            Edge = this.Edge,
            a = b,
            b = a,
            travel = 1-travel
        };
    }

    /// <summary>
    /// Compares world positions within 0.0001 units, so positions on two edges that meet at a
    /// shared node compare equal there.
    /// </summary>
    public bool IsEqual(GraphPosition other) {
        return Vector3.Distance(GetRealPosition(), other.GetRealPosition()) < 0.0001f;
    }

    public Vector3 GetRealPosition() {
        return Vector3.Lerp(a.transform.position, b.transform.position, travel);
    }

    public Vector3 GetRealDirection() {
        return (b.transform.position - a.transform.position).normalized;
    }

    public float GetEdgeLength() {
        return Edge.Length;
    }

    public GraphDirection GetDirection() {
        return Graph.GetDirection(a.transform.position, b.transform.position);
    }

	public bool IsSameEdge(GraphPosition other) {
		return Edge == other.Edge;
	}

    /// <summary>
    /// Expresses travel in the orientation of pos by checking only a; with travel 0.25 and pos.a at
    /// the other end, the result is 0.75.
    /// </summary>
    public float GetAlignedTravel(GraphPosition pos) {
        if (pos.a == a) {
            return travel;
        }
        return 1 - travel;
    }

	public float GetSpeedK() {
		// The speed factor is interpolated linearly between the two end nodes' SpeedK values.
		return Mathf.Lerp(a.SpeedK, b.SpeedK, travel);
	}
	
	public override string ToString() {
		// The format rounds to a whole percent, as in "A->B 25%".
		return string.Format("{0}->{1} {2:0.}%", a.name, b.name, travel * 100);
	}

	public bool IsAtNode(Node node) {
		// The tolerances make a position count as being at a node when travel is within 0.0001 of
		// either end.
		return (a == node && travel < 0.0001f) || (b == node && travel > 0.9999f);
	}

	/// <summary>
	/// Flips orientation so the position faces the given direction; the world point stays the same.
	/// </summary>
	public GraphPosition LookTo(GraphDirection direction) {
		if (GetDirection() != direction) {
			return GetInversed();
		}
		return this;
	}
}
