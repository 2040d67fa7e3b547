/*
 * A graph point placed in the scene. It caches its Slot, holds its edges sorted by direction, maps
 * each player to an access setting, and gets a shared id that every networked peer registers in
 * The.Graph.index. Clear must run before any edge is added or looked up, because it creates the
 * lists and dictionaries those methods index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Точка на графе
/// </summary>
[System.Serializable]
public class Node : Script
{
    [SerializeField]
    public Node Next; // По часовой
    [SerializeField]
    public Node Next2; // Против часовой
    public Node Teleport; // Порт
    public NodeAccess HumanAccess; // Доступ для одного игрока
    public NodeAccess ComputerAccess; // Доступ для другого игрока
    public bool RandomComputerSwitch;
    public NodeKind NodeKind;
    public bool AllowSwitch = true;
    public bool AllowTouchSpells = true;
    public float SpeedK = 1;
    public float CameraFollowK;
    public Vector3 CameraFollowBias;
    public float CameraSize;
    public Vector3 CameraAngle;

    internal int Id { get; private set; }
    internal Slot slot;
    Dictionary<GraphDirection, Dictionary<PlayerClass, Edge>> DefaultLink;
    internal Dictionary<GraphDirection, List<Edge>> Links;
    internal List<Edge> AllLinks;

    public Vector3 position { get { return transform.position; } }
    private void Awake()
    {
        // This is null when the object has no Slot.
        slot = GetComponent<Slot>();
    }
    /// <summary>
    /// Only the Left and Right entries are created, so any other direction passed to AddEdge,
    /// GetDefaultLink or GetAnyEdge(direction) throws KeyNotFoundException.
    /// </summary>
    public void Clear()
    {
        AllLinks = new List<Edge>();
        DefaultLink = new Dictionary<GraphDirection, Dictionary<PlayerClass, Edge>>
        {
            {GraphDirection.Left, new Dictionary<PlayerClass, Edge>()},
            {GraphDirection.Right, new Dictionary<PlayerClass, Edge>()}
        };
        Links = new Dictionary<GraphDirection, List<Edge>>
        {
            {GraphDirection.Left, new List<Edge>()},
            {GraphDirection.Right, new List<Edge>()}
        };
    }
    /// <summary>
    /// Shared by every node in this process; ids start at 1 and grow by one with each SyncronizeId
    /// call.
    /// </summary>
    static int indexer;
    /// <summary>
    /// Registers the new id locally, then the RPC sends it only to the other peers, which store and
    /// register the same id through ReceiveId. index.Add throws if the id is already registered.
    /// </summary>
    public void SyncronizeId()
    {
        Id = ++indexer;
        The.Graph.index.Add(Id, this);
        GetComponent<NetworkView>().RPC("ReceiveId", RPCMode.Others, Id);
    }
    [RPC]
    void ReceiveId(int id) {
        Id = id;
        The.Graph.index.Add(Id, this);
    }
    public void CreateMinimapEdge(Vector3 a, Vector3 b) {
        var edge = new GameObject { name = "Edge" };
        edge.transform.parent = transform;
    }
    /// <summary>
    /// Linear search of AllLinks for the edge whose other end is toNode; returns null when there is
    /// none.
    /// </summary>
    public Edge GetEdge(Node toNode)
    {
        foreach (Edge outerEdge in AllLinks)
        {
            if (outerEdge.GetOther(this) == toNode)
            {
                return outerEdge;
            }
        }
        return null;

    }

    public void AddEdge(Edge edge)
    {
        var other = edge.GetOther(this);
        // The edge is filed under the direction from this node to its other end; it is not added
        // to AllLinks here.
        var direction = Graph.GetDirection(this, other);
        Links[direction].Add(edge);
    }


    public Edge GetDefaultLink(GraphDirection direction, PlayerClass player)
    {
        // Returns null when no default edge is set for this player in that direction.
        if (!DefaultLink[direction].ContainsKey(player)) return null;
        return DefaultLink[direction][player];
    }
    public NodeAccess GetAccess(PlayerClass player) {
        // Human-side players share HumanAccess, computer-side players share ComputerAccess,
        // Neutral and AgainstAll get NodeAccess.All, and any other value throws.
        switch (player.player)
        {
            case Player.Human:
            case Player.Network1:
            case Player.HumanAlly:
                return HumanAccess;
            case Player.Computer:
            case Player.Network2:
            case Player.ComputerAlly:
                return ComputerAccess;
            case Player.Neutral:
            case Player.AgainstAll:
                return NodeAccess.All;
            default:
                throw new System.Exception("Unknown access for player "+player.player);
        }
    }
    /// <summary>
    /// Возвращает ребро, выходящее из узла
    /// </summary>    
    public Edge GetAnyEdge()
    {
        if (AllLinks.Count > 0)
        {
            return AllLinks[0];
        }
        return null;
    }
    public GraphPosition GetAnyGraphPosition()
    {
        // This is position 0 on the first edge; on a node with no links the edge passed in is
        // null.
        return new GraphPosition(GetAnyEdge(), this, 0);
    }
    public Edge GetAnyEdge(GraphDirection direction)
    {
        if (Links[direction].Count > 0)
        {
            return Links[direction][0];
        }
        return null;
    }
}
