using UnityEngine;
using System.Collections.Generic;

internal class PlayerNode
{
	//Actual node this player node represents
	internal Node Node;
	//All Edges connected to this node
	internal Dictionary<GraphDirection, List<Edge>> Edges;
	//The Switch for this node if there is one, else null
	internal Switch Switch;
	//Contains for each node in the graph the edge we should take to get to that final node using the shortest path.
	internal Dictionary<Node, Edge> NearestPath = new Dictionary<Node, Edge>();
	//Contains for each node in the graph the distance to that final node using the shortest path.
	internal Dictionary<Node, float> NearestDistance = new Dictionary<Node, float>();
	//Contains for each direction on the node the edge the switch has selected by default
	internal Dictionary<GraphDirection, Edge> DefaultLink = new Dictionary<GraphDirection, Edge>();
	//Contains all edges connected to this PlayerNode
	internal List<Edge> AllEdges = new List<Edge>();

	public PlayerNode()
	{
		Edges = new Dictionary<GraphDirection, List<Edge>>
		{
			{ GraphDirection.Left, new List<Edge>() },
			{ GraphDirection.Right, new List<Edge>() }
		};
	}

	/// <summary>
	/// Stores the choice before touching the sign, so the link changes even when this node has no
	/// Switch. The arrow points Down when the far end of the edge sits lower than this node,
	/// otherwise Up; equal heights give Up.
	/// </summary>
	public void SetSwitchTo(Edge edge, GraphDirection direction)
	{
		DefaultLink[direction] = edge;

		if (Switch != null)
		{
			if (Node.transform.position.y > edge.GetOther(Node).transform.position.y)
			{
				Switch.RotateArrow(direction, SwitchDirection.Down);
			}
			else
			{
				Switch.RotateArrow(direction, SwitchDirection.Up);
			}
		}
	}

	//Rotates the switch attached to this node.
	public void RotateSwitch(GraphDirection direction)
	{
		Edge DefaultEdge = GetDefaultEdge(direction);

		//Search for the first edge that is not the current default edge the arrow is pointed at
		foreach (Edge edge in Edges[direction])
		{
			// With only one edge in this direction, nothing differs from the default, so the
			// switch stays as it is. With three or more, this returns the first non-default edge,
			// so flips can bounce between two branches.
			if (edge != DefaultEdge)
			{
				SetSwitchTo(edge, direction);
				break;
			}
		}
	}

	public Edge GetDefaultEdge(GraphDirection direction)
	{
		//Is there a default set for this node? Otherwise just take the first edge in the list of available edges
		Edge DefaultEdge;
		// A stored link wins even if that edge was never added to Edges. Without one, the first
		// listed edge counts as the default.
		if (DefaultLink.TryGetValue(direction, out DefaultEdge))
		{
			return DefaultEdge;
		}
		else
		{
			if (Edges[direction].Count > 0)
			{
				return Edges[direction][0];
			}
			return null;
		}
	}

	//Gets the next edge from this node in the specified direction, The edge the switch is currently pointed at.
	public Edge GetNextEdge(GraphDirection direction)
	{
		// A single edge is returned directly, because a lone branch needs no switch choice.
		if (Edges[direction].Count > 1)
		{
			return GetDefaultEdge(direction);
		}
		else
		{
			if (Edges[direction].Count > 0)
			{
				return Edges[direction][0];
			}
			return null;
		}
	}

	public Edge GetRandomEdge(GraphDirection direction)
	{
		if (Edges[direction].Count > 1)
		{
			// Random.Range with int bounds excludes the upper bound, so every index 0 to Count-1
			// can come up.
			return Edges[direction][Random.Range(0, Edges[direction].Count)];
		}
		else
		{
			if (Edges[direction].Count > 0)
			{
				return Edges[direction][0];
			}
			return null;
		}
	}

	/// <summary>
	/// Returns the neighbour on the first step of the shortest path to directionNode, or null when
	/// no path has been recorded for it.
	/// </summary>
	public Node GetNearestPath(Node directionNode)
	{
		if (NearestPath.ContainsKey(directionNode))
		{
			return NearestPath[directionNode].GetOther(Node);
		}
		else
		{
			return null;
		}
	}
}
