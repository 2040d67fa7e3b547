using System;
using System.Collections.Generic;

/// <summary>
/// A side's in-battle stock. Values are kept masked in memory, with a second copy under another
/// mask: reading a value whose two copies disagree means the memory was edited, and marks the game
/// as hacked (GameLogic.WasHacked). Reading and writing work as for GameResources.
/// </summary>
public class ProtectedResources : GameResources
{
    private static readonly Random maskSource = new Random();

    private int mask;
    private int checkMask;
    private Dictionary<ResourceType, int> check;

    public ProtectedResources(int wood, int crystal)
    {
        this[ResourceType.Wood] = wood;
        this[ResourceType.Crystal] = crystal;
    }

    public ProtectedResources(GameResources initial)
    {
        Increase(initial);
    }

    /// <summary>
    /// Made on first use, because the base constructor may store values before this class's field
    /// initialisers would run.
    /// </summary>
    private void EnsureMasks()
    {
        if (check != null) return;
        lock (maskSource)
        {
            mask = maskSource.Next(1, int.MaxValue);
            checkMask = maskSource.Next(1, int.MaxValue);
        }
        check = new Dictionary<ResourceType, int>();
    }

    protected override int Encode(ResourceType type, int value)
    {
        EnsureMasks();
        check[type] = ~value ^ checkMask;
        return value ^ mask;
    }

    protected override int Decode(ResourceType type, int stored)
    {
        EnsureMasks();
        int value = stored ^ mask;
        int copy;
        if (!check.TryGetValue(type, out copy) || ~(copy ^ checkMask) != value)
        {
            PintHelper.Hacking++;
        }
        return value;
    }
}
