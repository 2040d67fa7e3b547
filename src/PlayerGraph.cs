/*
 * Builds one player's filtered view of a shared Graph and answers movement and distance queries on
 * it. BuildGraph keeps the nodes of the right kind that the player may use, and the edges whose
 * ends both pass. It then fills shortest distances between all node pairs and the first edge of
 * each shortest route. Later calls walk a GraphPosition along edges through switches, teleports
 * and edge objects, snap points, x values or rays onto the graph, and measure distances.
 * BuildGraph or BuildAllGraph must run before any query, since queries read Nodes, Edges,
 * EdgeLength, Left and Right.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class PlayerGraph
{
	/// <summary>
	/// Sets only the node kind; BuildGraph or BuildAllGraph must still run before any query.
	/// </summary>
	public PlayerGraph(NodeKind graphKind)
	{
		this.GraphKind = graphKind;
	}

	public void ManualStart(Node spawn, Node directionNode)
	{
		// Target and Spawn are stored before the null checks, so a failing call still leaves them
		// assigned; the messages read player.player, so player must be set.
		this.Target = directionNode;
		this.Spawn = spawn;
		if (spawn == null)
		{
			throw new Exception(string.Format("Start node for player {0} is not defined", this.player.player));
		}
		if (directionNode == null)
		{
			throw new Exception(string.Format("Target node for player {0} is not defined", this.player.player));
		}
	}

	public void BuildGraph()
	{
		this.Nodes.Clear();
		foreach (Node node in this.Graph.nodes)
		{
			if (this.Fits(node))
			{
				this.Nodes.Add(node, new PlayerNode
				{
					Node = node
				});
			}
		}
		// Fewer than two matching nodes throws, so Left and Right below always get a value.
		if (this.Nodes.Count < 2)
		{
			throw new Exception(string.Format("Graph (type {0}) has only {1} nodes", this.GraphKind, this.Nodes.Count));
		}
		Node leftmost = null;
		bool first = true;
		foreach (Node candidate in this.Nodes.Keys)
		{
			if (first)
			{
				first = false;
				leftmost = candidate;
			}
			else
			{
				// The test is strict, so on equal x the later candidate wins.
				leftmost = ((leftmost.transform.position.x < candidate.transform.position.x) ? leftmost : candidate);
			}
		}
		this.Left = leftmost;
		Node rightmost = null;
		bool firstRight = true;
		foreach (Node candidate in this.Nodes.Keys)
		{
			if (firstRight)
			{
				firstRight = false;
				rightmost = candidate;
			}
			else
			{
				rightmost = ((rightmost.transform.position.x > candidate.transform.position.x) ? rightmost : candidate);
			}
		}
		this.Right = rightmost;
		// An edge is kept only when both ends passed Fits; its left end files it under Right and
		// its right end under Left, so each node's directional lists lead away from it.
		this.EdgeLength.Clear();
		foreach (Edge edge in this.Graph.edges)
		{
			if (this.Own(edge.left) && this.Own(edge.right))
			{
				this.Edges.Add(edge);
				this.Nodes[edge.left].AllEdges.Add(edge);
				this.Nodes[edge.right].AllEdges.Add(edge);
				this.Nodes[edge.right].Edges[GraphDirection.Left].Add(edge);
				this.Nodes[edge.left].Edges[GraphDirection.Right].Add(edge);
				this.EdgeLength.Add(edge, edge.Length);
			}
		}
		foreach (KeyValuePair<Node, PlayerNode> entry in this.Nodes)
		{
			if (entry.Value.AllEdges.Count == 0)
			{
				Debug.LogError(string.Format("Node {0} for player {1} has no edges", entry.Key.name, (this.player != null) ? this.player.player.ToString() : "None"));
			}
			// Seeds the table with 0 to the node itself and the edge length to each direct
			// neighbour; with two edges to the same neighbour, the last one listed wins.
			entry.Value.NearestDistance[entry.Key] = 0f;
			foreach (Edge neighbourEdge in entry.Value.AllEdges)
			{
				Node other = neighbourEdge.GetOther(entry.Key);
				entry.Value.NearestDistance[other] = neighbourEdge.Length;
			}
		}
		// Floyd–Warshall with the intermediate node in the outer loop, and a missing key counting
		// as infinity; afterwards each node holds shortest distances to every node it can reach.
		// With A–B 3 and B–C 4, A reaches C at 7 through B.
		foreach (KeyValuePair<Node, PlayerNode> via in this.Nodes)
		{
			foreach (KeyValuePair<Node, PlayerNode> from in this.Nodes)
			{
				foreach (KeyValuePair<Node, PlayerNode> to in this.Nodes)
				{
					if (from.Value.NearestDistance.ContainsKey(via.Key) && via.Value.NearestDistance.ContainsKey(to.Key))
					{
						float current = float.PositiveInfinity;
						if (from.Value.NearestDistance.ContainsKey(to.Key))
						{
							current = from.Value.NearestDistance[to.Key];
						}
						float throughVia = from.Value.NearestDistance[via.Key] + via.Value.NearestDistance[to.Key];
						if (throughVia < current)
						{
							from.Value.NearestDistance[to.Key] = throughVia;
						}
					}
				}
			}
		}
		// For each known destination, picks an incident edge where the neighbour's distance plus
		// the edge length matches the total within 0.001, and the last match wins. For A above,
		// the path to C is the A–B edge, since 4 + 3 = 7.
		foreach (KeyValuePair<Node, PlayerNode> entry in this.Nodes)
		{
			foreach (KeyValuePair<Node, float> dist in entry.Value.NearestDistance)
			{
				foreach (Edge pathEdge in entry.Value.AllEdges)
				{
					Node id = pathEdge.GetOther(entry.Key);
					if (Math.Abs(dist.Value - (this.Nodes[id].NearestDistance[dist.Key] + pathEdge.Length)) < 0.001f)
					{
						entry.Value.NearestPath[dist.Key] = pathEdge;
					}
				}
			}
		}
	}

	public float GetGraphWidth()
	{
		// Left and Right are only set by BuildGraph, so calling this earlier throws.
		return this.Right.position.x - this.Left.position.x;
	}

	public void BuildAllGraph(Graph graph)
	{
		this.Graph = graph;
		// AllGraph makes Fits skip per-player access and keep every node of the kind.
		this.AllGraph = true;
		this.BuildGraph();
	}

	/// <summary>
	/// The kind must match first; then AllGraph accepts the node, otherwise its access for player
	/// decides. OnlyMobs nodes go only to non-hero graphs, and any access value outside the three
	/// handled throws.
	/// </summary>
	private bool Fits(Node node)
	{
		if (node.NodeKind != this.GraphKind)
		{
			return false;
		}
		if (this.AllGraph)
		{
			return true;
		}
		NodeAccess access = node.GetAccess(this.player);
		switch (access)
		{
		case NodeAccess.None:
			return false;
		case NodeAccess.OnlyMobs:
			return !this.ForHero;
		case NodeAccess.All:
			return true;
		}
		throw new Exception("Unknown node access " + access);
	}

	public bool Own(Node node)
	{
		return this.Nodes.ContainsKey(node);
	}

	/// <summary>
	/// Only edges that BuildGraph kept are in EdgeLength, meaning both their ends are in Nodes.
	/// </summary>
	public bool Own(Edge edge)
	{
		return this.EdgeLength.ContainsKey(edge);
	}

	public void RotateSwitch(Node node, GraphDirection direction)
	{
		if (this.Nodes.ContainsKey(node))
		{
			this.Nodes[node].RotateSwitch(direction);
		}
	}

	/// <summary>
	/// Starts at spawnNode, or at the first node the dictionary yields after logging an error.
	/// Faces the first step toward Target, or the far end of the node's first edge when there is
	/// none. Then asks the node's switch for an edge in that direction and throws if it gets none.
	/// </summary>
	internal GraphPosition GetStartPosition(out GraphDirection outDirection, Node spawnNode)
	{
		PlayerNode playerNode;
		if (!this.Nodes.TryGetValue(spawnNode, out playerNode))
		{
			Debug.LogError("Cannot find start node " + spawnNode + " for player " + this.player);
			KeyValuePair<Node, PlayerNode> firstEntry = default(KeyValuePair<Node, PlayerNode>);
			foreach (KeyValuePair<Node, PlayerNode> item in this.Nodes)
			{
				firstEntry = item;
				break;
			}
			playerNode = firstEntry.Value;
		}
		Node target = this.Target;
		Node nearestPath = playerNode.GetNearestPath(target);
		if (nearestPath == null)
		{
			Edge edge = null;
			foreach (Edge candidate in playerNode.AllEdges)
			{
				edge = candidate;
				break;
			}
			nearestPath = edge.GetOther(playerNode.Node);
		}
		outDirection = Graph.GetDirection(playerNode.Node, nearestPath);
		Edge nextEdge = playerNode.GetNextEdge(outDirection);
		if (nextEdge == null)
		{
			throw new Exception(string.Format("Cannot find next node for player {0}", this.player.player));
		}
		return new GraphPosition(nextEdge, playerNode.Node, 0f);
	}

	public GraphPosition GetShiftedPosition(GraphPosition startPosition, GraphDirection direction, float distance)
	{
		// Owned start edge: walks along the graph with no target, teleport or objects. Otherwise
		// it shifts the real position straight along x (2 to the left adds (-2,0,0)) and snaps the
		// result back with GetNearestPosition.
		if (this.Own(startPosition.Edge))
		{
			bool stopped;
			return this.GetShiftedPosition(startPosition, direction, distance, null, false, null, out stopped);
		}
		return this.GetNearestPosition(startPosition.GetRealPosition() + distance * ((direction != GraphDirection.Left) ? new Vector3(1f, 0f, 0f) : new Vector3(-1f, 0f, 0f)), direction);
	}

	/// <summary>
	/// Before moving on each edge, checks edge objects and the target, and WalkToNextEdge carries
	/// leftover distance across nodes. stoppedBeforeWalkedFullPath is true when the target, a
	/// blocking object or a dead end cuts the walk short.
	/// </summary>
	public GraphPosition GetShiftedPosition(GraphPosition startPosition, GraphDirection direction, float distance, GraphPosition? targetPosition, bool allowTeleport, GraphTraveler graphTraveler, out bool stoppedBeforeWalkedFullPath)
	{
		GraphPosition result = startPosition;
		// Without a target, the position is flipped so its travel runs in the requested direction;
		// with a target it is kept as given.
		if (targetPosition == null && direction != startPosition.GetDirection())
		{
			result = startPosition.GetInversed();
		}
		for (;;)
		{
			float edgeLength = result.GetEdgeLength();
			// travel is a 0..1 fraction of the edge: on edge length 10 with distance 4 and travel
			// 0.3, delta is 0.4 and the walk ends at 0.7.
			float travelDelta = distance / edgeLength;
			// A blocking object returns the position from before this edge's move, not the
			// object's own spot.
			if (graphTraveler != null && PlayerGraph.CheckEdgeObjects(graphTraveler, out stoppedBeforeWalkedFullPath, result, travelDelta))
			{
				return result;
			}
			if (targetPosition != null && result.IsSameEdge(targetPosition.Value))
			{
				// The target's travel is measured from its own a; when that node is result's b,
				// the target runs the other way, so 1 - travel is compared. Inside the span, the
				// walk ends exactly on the target.
				if ((targetPosition.Value.a == result.a && MathUtils.IsBetween(targetPosition.Value.travel, result.travel, result.travel + travelDelta)) || (targetPosition.Value.a == result.b && MathUtils.IsBetween(1f - targetPosition.Value.travel, result.travel, result.travel + travelDelta)))
				{
					stoppedBeforeWalkedFullPath = true;
					return targetPosition.Value;
				}
			}
			// Overshoot: at travel 0.8 on edge 10 with distance 4, 0.8 + 0.4 exceeds 1, so 2 is
			// spent reaching the node and the loop goes on with 2 on the next edge.
			if (result.travel + travelDelta > 1f)
			{
				if (this.WalkToNextEdge(direction, ref distance, targetPosition, allowTeleport, out stoppedBeforeWalkedFullPath, edgeLength, ref result))
				{
					return result;
				}
			}
			else
			{
				result.travel += travelDelta;
				break;
			}
		}
		stoppedBeforeWalkedFullPath = false;
		return result;
	}

	/// <summary>
	/// Walks the rest of result's edge to its far node and takes away that length from distance,
	/// then puts result at the start of the next edge (through the node's teleport when allowed).
	/// Returns true, standing at the node, where the graph ends there.
	/// </summary>
	private bool WalkToNextEdge(GraphDirection direction, ref float distance, GraphPosition? targetPosition, bool allowTeleport, out bool stoppedBeforeWalkedFullPath, float edgeLength, ref GraphPosition result)
	{
		distance -= (1f - result.travel) * edgeLength;
		Node node = result.b;
		stoppedBeforeWalkedFullPath = false;
		if (allowTeleport && this.IsTeleport(node))
		{
			// The remaining distance carries over, and the walk goes on from the destination at
			// travel 0.
			result = this.DoTeleport(node);
			return false;
		}
		// A node outside this graph counts as a dead end.
		Edge next = this.Own(node) ? this.GetNextNode(direction, targetPosition, node) : null;
		if (next == null)
		{
			result.travel = 1f;
			stoppedBeforeWalkedFullPath = true;
			return true;
		}
		result = new GraphPosition(next, node, 0f);
		return false;
	}

	public bool IsTeleport(Node node)
	{
		// Teleports apply only to a set player that is neither Human nor HumanAlly, and only at
		// nodes with a Teleport destination.
		return this.player != null && this.player.player != Player.Human && this.player.player != Player.HumanAlly && node.Teleport != null;
	}

	public GraphPosition DoTeleport(Node node)
	{
		// Lands at travel 0 on the first link of the destination node; AllLinks comes from the
		// node, not from this player's filtered edges.
		Node teleport = node.Teleport;
		Edge edge = null;
		foreach (Edge link in teleport.AllLinks)
		{
			edge = link;
			break;
		}
		return new GraphPosition(edge, teleport, 0f);
	}

	/// <summary>
	/// Checks only objects whose travel, aligned to pos, lies between travel and travel +
	/// tickTravelDistance. A copy is iterated because Destroyed objects are removed from the edge
	/// inside the loop. The first Blocked object ends the scan, after earlier objects in the list
	/// have already been walked.
	/// </summary>
	private static bool CheckEdgeObjects(GraphTraveler graphTraveler, out bool stop, GraphPosition pos, float tickTravelDistance)
	{
		stop = false;
		foreach (GraphObject graphObject in pos.Edge.objects.ToArray())
		{
			if (MathUtils.IsBetween(graphObject.GraphPosition.GetAlignedTravel(pos), pos.travel, pos.travel + tickTravelDistance))
			{
				switch (graphObject.OnWalked(graphTraveler))
				{
				case WalkResult.Blocked:
					stop = true;
					return true;
				case WalkResult.Destroyed:
					pos.Edge.RemoveObject(graphObject);
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With a target, takes the target's own edge if it touches currentNode; else the edge whose
	/// far node is nearest the target, with the first one kept on ties. Falls back to the switch
	/// when there is no target or every candidate is infinitely far.
	/// </summary>
	private Edge GetNextNode(GraphDirection direction, GraphPosition? targetPosition, Node currentNode)
	{
		Edge edge = null;
		if (targetPosition != null)
		{
			foreach (Edge candidate in this.Nodes[currentNode].AllEdges)
			{
				if (candidate == targetPosition.Value.Edge)
				{
					edge = targetPosition.Value.Edge;
					break;
				}
			}
			if (edge == null)
			{
				float bestDistance = float.PositiveInfinity;
				foreach (Edge candidate in this.Nodes[currentNode].AllEdges)
				{
					float distanceFromNodeToGraphPosition = this.GetDistanceFromNodeToGraphPosition(candidate.GetOther(currentNode), targetPosition.Value);
					if (distanceFromNodeToGraphPosition < bestDistance)
					{
						bestDistance = distanceFromNodeToGraphPosition;
						edge = candidate;
					}
				}
			}
		}
		if (edge == null)
		{
			edge = this.GetNextEdge(currentNode, direction);
		}
		return edge;
	}

	internal Edge GetNextEdge(Node currentNode, GraphDirection newDirection)
	{
		// Computer players at RandomComputerSwitch nodes get a random edge in that direction, and
		// all others follow the node's switch; currentNode must be in Nodes or the indexer throws.
		if (this.player != null && this.player.Control == PlayerControl.Computer && currentNode.RandomComputerSwitch)
		{
			return this.Nodes[currentNode].GetRandomEdge(newDirection);
		}
		return this.Nodes[currentNode].GetNextEdge(newDirection);
	}

	/// <summary>
	/// Edges whose x-span holds position.x compete by distance to the line through them. Nodes then
	/// compete by straight distance, and a closer node supplies its GetAnyEdge. Throws when nothing
	/// qualifies.
	/// </summary>
	public GraphPosition GetNearestPosition(Vector3 position, GraphDirection direction = GraphDirection.Right)
	{
		Edge edge = null;
		float nearestDistance = float.PositiveInfinity;
		foreach (Edge candidate in this.Edges)
		{
			Node left = candidate.left;
			Node right = candidate.right;
			if (MathUtils.IsBetween(position.x, left.position.x, right.position.x))
			{
				Ray line = new Ray(left.position, right.position - left.position);
				float distanceToLine = MathUtils.DistanceToLine(line, position);
				if (distanceToLine < nearestDistance)
				{
					edge = candidate;
					nearestDistance = distanceToLine;
				}
			}
		}
		foreach (KeyValuePair<Node, PlayerNode> entry in this.Nodes)
		{
			Node key = entry.Key;
			float distanceToNode = Vector3.Distance(key.position, position);
			if (distanceToNode < nearestDistance)
			{
				edge = key.GetAnyEdge();
				nearestDistance = distanceToNode;
			}
		}
		if (edge == null)
		{
			throw new Exception("Cannot find nearest graph position for " + position);
		}
		// Pythagoras from edge.left: with left (0,0), right (10,0) and point (4,3), the distance
		// is 3 and along is sqrt(25 - 9) = 4, so travel is 0.4. Max keeps a slightly negative
		// difference from reaching Sqrt.
		float alongEdge = Mathf.Sqrt(Mathf.Max(0f, (position - edge.left.position).sqrMagnitude - nearestDistance * nearestDistance));
		float travel = alongEdge / edge.Length;
		if (direction == Graph.GetDirection(edge.left, edge.right))
		{
			return new GraphPosition(edge, edge.left, travel);
		}
		return new GraphPosition(edge, edge.right, 1f - travel);
	}

	/// <summary>
	/// Off the same edge, both positions are turned to face from a toward b. The result sums a's
	/// remaining part, the node distance from a.b to b.a, and b's covered part: 3 + 6 + 1 = 10. An
	/// unowned a.b or no route gives infinity.
	/// </summary>
	public float GetMeleeDistance(GraphPosition a, GraphPosition b)
	{
		if (a.IsSameEdge(b))
		{
			return Vector3.Distance(a.GetRealPosition(), b.GetRealPosition());
		}
		GraphDirection direction = Graph.GetDirection(a.GetRealPosition(), b.GetRealPosition());
		if (a.GetDirection() != direction)
		{
			a = a.GetInversed();
		}
		if (b.GetDirection() != direction)
		{
			b = b.GetInversed();
		}
		if (!this.Own(a.b))
		{
			return float.PositiveInfinity;
		}
		if (a.b != b.a && !this.Nodes[a.b].NearestPath.ContainsKey(b.a))
		{
			return float.PositiveInfinity;
		}
		return this.Nodes[a.b].NearestDistance[b.a] + (1f - a.travel) * a.GetEdgeLength() + b.travel * b.GetEdgeLength();
	}

	/// <summary>
	/// Candidates, each scored by its distance to the ray line: nodes within maxRange of the caster
	/// (travel 0 on their first edge), each edge's closest approach to the ray when it falls within
	/// 0..1 and in range, and each edge's crossing with the maxRange circle. Throws if there are
	/// none.
	/// </summary>
	public List<KeyValuePair<GraphPosition, float>> GetNearesetPositionToRay(Ray ray, Vector3 casterPosition, float maxRange)
	{
		List<KeyValuePair<GraphPosition, float>> list = new List<KeyValuePair<GraphPosition, float>>();
		foreach (KeyValuePair<Node, PlayerNode> keyValuePair in this.Nodes)
		{
			float num = MathUtils.DistanceToLine(ray, keyValuePair.Key.position);
			if (Vector3.Distance(keyValuePair.Key.position, casterPosition) <= maxRange)
			{
				Edge edge = null;
				using (List<Edge>.Enumerator enumerator2 = keyValuePair.Value.AllEdges.GetEnumerator())
				{
					if (enumerator2.MoveNext())
					{
						Edge current2 = enumerator2.Current;
						edge = current2;
					}
				}
				GraphPosition key = new GraphPosition(edge, keyValuePair.Key, 0f);
				list.Add(new KeyValuePair<GraphPosition, float>(key, num));
			}
		}
		float num2 = 0f;
		float num3 = 0f;
		foreach (Edge edge2 in this.Edges)
		{
			Vector3 origin = edge2.GetOrigin();
			Vector3 vector = edge2.GetDirection();
			float num4 = MathUtils.ClosestTimeOfApproach(ray.origin, ray.direction, origin, vector);
			if (num4 >= 0f && num4 <= 1f)
			{
				Vector3 position = origin + num4 * vector;
				float num5 = MathUtils.DistanceToLine(ray, position);
				GraphPosition key2 = new GraphPosition(edge2, edge2.GetOriginNode(), num4);
				if (Vector3.Distance(key2.GetRealPosition(), casterPosition) <= maxRange)
				{
					list.Add(new KeyValuePair<GraphPosition, float>(key2, num5));
				}
			}
			float num6 = float.NaN;
			MathUtils.CrossLineSegmentAndCircle(origin, vector, casterPosition, maxRange, ref num2, ref num3);
			// When both circle crossings are valid, the first one is used.
			if (!float.IsNaN(num2) && !float.IsNaN(num3))
			{
				num6 = num2;
			}
			else if (!float.IsNaN(num3))
			{
				num6 = num3;
			}
			else if (!float.IsNaN(num2))
			{
				num6 = num2;
			}
			if (!float.IsNaN(num6))
			{
				GraphPosition key3 = new GraphPosition(edge2, edge2.GetOriginNode(), num6);
				float num7 = MathUtils.DistanceToLine(ray, key3.GetRealPosition());
				list.Add(new KeyValuePair<GraphPosition, float>(key3, num7));
			}
		}
		if (list.Count == 0)
		{
			throw new Exception(string.Format("Cannot find nearest graph position to ray {0}", ray));
		}
		// Sorts ascending by distance to the ray, so the nearest candidate comes first.
		list.Sort((KeyValuePair<GraphPosition, float> x, KeyValuePair<GraphPosition, float> y) => (x.Value <= y.Value) ? ((x.Value >= y.Value) ? 0 : -1) : 1);
		return list;
	}

	/// <summary>
	/// Returns the next node on the stored shortest route, or null when node is unowned or has no
	/// route entry for targetNode.
	/// </summary>
	public Node GetNearestPath(Node node, Node targetNode)
	{
		if (this.Nodes.ContainsKey(node) && this.Nodes[node].NearestPath.ContainsKey(targetNode))
		{
			return this.Nodes[node].NearestPath[targetNode].GetOther(node);
		}
		return null;
	}

	/// <summary>
	/// Infinity means unowned or unreachable; a node's distance to itself is 0.
	/// </summary>
	public float GetNearestPathDistance(Node node, Node targetNode)
	{
		if (this.Nodes.ContainsKey(node) && this.Nodes[node].NearestDistance.ContainsKey(targetNode))
		{
			return this.Nodes[node].NearestDistance[targetNode];
		}
		return float.PositiveInfinity;
	}

	/// <summary>
	/// Acts only on owned nodes with two or more edges in direction d. Prefers the edge to
	/// nearestPath, then to nearestPath2, else the one whose far node has the highest y (the later
	/// one on ties), and sets the switch to it.
	/// </summary>
	public void ChooseDefaultDirection(Node node, GraphDirection d, Node nearestPath, Node nearestPath2)
	{
		if (this.Nodes.ContainsKey(node))
		{
			PlayerNode playerNode = this.Nodes[node];
			if (playerNode.Edges[d].Count >= 2)
			{
				Edge edge = null;
				foreach (Edge candidate in playerNode.Edges[d])
				{
					if (candidate.GetOther(node) == nearestPath)
					{
						edge = candidate;
						break;
					}
				}
				if (edge == null)
				{
					edge = null;
					foreach (Edge candidate in playerNode.Edges[d])
					{
						if (candidate.GetOther(node) == nearestPath2)
						{
							edge = candidate;
							break;
						}
					}
				}
				if (edge == null)
				{
					edge = null;
					bool first = true;
					foreach (Edge candidate in playerNode.Edges[d])
					{
						if (first)
						{
							first = false;
							edge = candidate;
						}
						else
						{
							edge = ((edge.GetOther(node).position.y > candidate.GetOther(node).position.y) ? edge : candidate);
						}
					}
				}
				playerNode.SetSwitchTo(edge, d);
			}
		}
	}

	/// <summary>
	/// NaN or x left of Left snaps to Left at travel 0 on its first link, and x right of Right
	/// snaps to Right the same way. Otherwise the first kept edge spanning x gives a linear travel:
	/// left x 2, right x 6 and x 3 give 0.25. Throws if no edge spans x.
	/// </summary>
	public GraphPosition GetNearestPositionByX(float x)
	{
		if (float.IsNaN(x) || x < this.Left.position.x)
		{
			Edge edge = null;
			foreach (Edge link in this.Left.AllLinks)
			{
				edge = link;
				break;
			}
			return new GraphPosition(edge, this.Left, 0f);
		}
		if (x > this.Right.position.x)
		{
			Edge edge = null;
			foreach (Edge link in this.Right.AllLinks)
			{
				edge = link;
				break;
			}
			return new GraphPosition(edge, this.Right, 0f);
		}
		foreach (Edge candidate in this.Edges)
		{
			if (MathUtils.IsBetween(x, candidate.left.position.x, candidate.right.position.x))
			{
				Edge edge = candidate;
				Node origin = candidate.left;
				float offset = x - candidate.left.position.x;
				Vector3 rightPosition = candidate.right.position;
				float rightX = rightPosition.x;
				Vector3 leftPosition = candidate.left.position;
				return new GraphPosition(edge, origin, offset / (rightX - leftPosition.x));
			}
		}
		throw new Exception(string.Format("Cannot find GetNearestPositionByX for position {0}", x));
	}

	/// <summary>
	/// Takes the shorter way to n through end a (a's distance + travel × length) or end b (b's
	/// distance + the rest). An end whose first step toward n crosses this same edge is swapped for
	/// the other end's route. With length 10, travel 0.3, a at 5 and b at 8, the result is min(8,
	/// 15) = 8.
	/// </summary>
	public float GetDistanceFromNodeToGraphPosition(Node n, GraphPosition pos)
	{
		Node nearestPath = this.GetNearestPath(pos.a, n);
		Node nearestPath2 = this.GetNearestPath(pos.b, n);
		// No route from either end, or an edge outside this graph, gives infinity.
		if (nearestPath == null && nearestPath2 == null)
		{
			return float.PositiveInfinity;
		}
		float nearestPathDistance = this.GetNearestPathDistance(pos.a, n);
		float nearestPathDistance2 = this.GetNearestPathDistance(pos.b, n);
		if (!this.EdgeLength.ContainsKey(pos.Edge))
		{
			return float.PositiveInfinity;
		}
		float distance;
		if (nearestPath == pos.b)
		{
			distance = nearestPathDistance2 + this.EdgeLength[pos.Edge] * (1f - pos.travel);
		}
		else
		{
			distance = nearestPathDistance + this.EdgeLength[pos.Edge] * pos.travel;
		}
		if (nearestPath2 == pos.a)
		{
			distance = Mathf.Min(distance, nearestPathDistance + this.EdgeLength[pos.Edge] * pos.travel);
		}
		else
		{
			distance = Mathf.Min(distance, nearestPathDistance2 + this.EdgeLength[pos.Edge] * (1f - pos.travel));
		}
		return distance;
	}

	/// <summary>
	/// graphPosition's edge must be in EdgeLength or the lookup throws; forward goes through b plus
	/// the untravelled part, back through a plus the travelled part.
	/// </summary>
	public float GetDistanceToTargetGoindForward(GraphPosition graphPosition, GraphPosition target)
	{
		float distanceFromNodeToGraphPosition = this.GetDistanceFromNodeToGraphPosition(graphPosition.b, target);
		return distanceFromNodeToGraphPosition + this.EdgeLength[graphPosition.Edge] * (1f - graphPosition.travel);
	}

	public float GetDistanceToTargetGoingBack(GraphPosition graphPosition, GraphPosition target)
	{
		float distanceFromNodeToGraphPosition = this.GetDistanceFromNodeToGraphPosition(graphPosition.a, target);
		return distanceFromNodeToGraphPosition + this.EdgeLength[graphPosition.Edge] * graphPosition.travel;
	}

	public float GetDistance(GraphPosition graphPosition, GraphPosition target)
	{
		// Infinity when the target's edge isn't in this graph; otherwise the shorter of setting
		// off forward or back.
		if (!this.Own(target.Edge))
		{
			return float.PositiveInfinity;
		}
		return Mathf.Min(this.GetDistanceToTargetGoindForward(graphPosition, target), this.GetDistanceToTargetGoingBack(graphPosition, target));
	}

	public float GetDistanceToTargetGoingBack(GraphPosition graphPosition, Node traget)
	{
		return this.GetNearestPathDistance(graphPosition.a, traget) + this.EdgeLength[graphPosition.Edge] * graphPosition.travel;
	}

	public float GetDistanceToTargetGoindForward(GraphPosition graphPosition, Node traget)
	{
		// Logs the player, ForHero and the position just before the EdgeLength lookup below throws
		// for an unowned edge.
		if (!this.EdgeLength.ContainsKey(graphPosition.Edge))
		{
			Debug.Log(this.player.player);
			Debug.Log(this.ForHero);
			Debug.Log(graphPosition);
		}
		return this.GetNearestPathDistance(graphPosition.b, traget) + this.EdgeLength[graphPosition.Edge] * (1f - graphPosition.travel);
	}

	internal Graph Graph;

	/// <summary>
	/// Can be null; IsTeleport, GetNextEdge and BuildGraph's log check for that.
	/// </summary>
	internal PlayerClass player;

	/// <summary>
	/// When true, Fits leaves out OnlyMobs nodes.
	/// </summary>
	internal bool ForHero;

	internal bool AllGraph;

	internal NodeKind GraphKind;

	internal List<Edge> Edges = new List<Edge>();

	/// <summary>
	/// Keyed by kept edges, and also serves as the ownership test in Own(Edge).
	/// </summary>
	internal Dictionary<Edge, float> EdgeLength = new Dictionary<Edge, float>();

	internal Dictionary<Node, PlayerNode> Nodes = new Dictionary<Node, PlayerNode>();

	/// <summary>
	/// Destination that GetStartPosition faces toward.
	/// </summary>
	internal Node Target;

	internal Node Spawn;

	/// <summary>
	/// Lowest-x and highest-x kept nodes, set by BuildGraph.
	/// </summary>
	internal Node Left;

	internal Node Right;
}
