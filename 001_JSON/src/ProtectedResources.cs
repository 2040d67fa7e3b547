using System;

/// <summary>
/// A side's in-battle stock. Values are kept masked in memory so a memory scanner cannot find them
/// by their plain amount; reading and writing work as for GameResources.
/// </summary>
public class ProtectedResources : GameResources
{
    private static readonly Random maskSource = new Random();

    private int mask;

    public ProtectedResources(int wood, int crystal)
    {
        this[ResourceType.Wood] = wood;
        this[ResourceType.Crystal] = crystal;
    }

    public ProtectedResources(GameResources initial)
    {
        Increase(initial);
    }

    private int Mask
    {
        get
        {
            // Set on first use, because the base constructor may store values before this class's
            // field initialisers would run.
            if (mask == 0)
            {
                lock (maskSource)
                {
                    mask = maskSource.Next(1, int.MaxValue);
                }
            }
            return mask;
        }
    }

    protected override int Encode(int value)
    {
        return value ^ Mask;
    }

    protected override int Decode(int stored)
    {
        return stored ^ Mask;
    }
}
