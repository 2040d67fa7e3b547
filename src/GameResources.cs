using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An amount of each resource type (wood, crystal, energy, gold ...). A type that was never set
/// reads as 0.
/// </summary>
public class GameResources : IEnumerable<KeyValuePair<ResourceType, int>>
{
    private readonly Dictionary<ResourceType, int> values = new Dictionary<ResourceType, int>();

    public GameResources()
    {
    }

    /// <summary>
    /// Only the types with an amount get an entry. Energy comes last: the heroes' shots cost
    /// (0, 0, 0, 1), one energy (a bullet) a shot.
    /// </summary>
    public GameResources(int wood, int crystal, int gold = 0, int energy = 0)
    {
        if (wood != 0) Set(ResourceType.Wood, wood);
        if (crystal != 0) Set(ResourceType.Crystal, crystal);
        if (gold != 0) Set(ResourceType.Gold, gold);
        if (energy != 0) Set(ResourceType.Energy, energy);
    }

    public GameResources(GameResources other)
    {
        if (other != null)
        {
            Increase(other);
        }
    }

    // Cloner copies config fields through their Clone.
    public GameResources Clone()
    {
        return new GameResources(this);
    }

    /// <summary>
    /// A share of another amount, each type truncated: 100 wood at 0.25 gives 25.
    /// </summary>
    public GameResources(GameResources other, float share)
    {
        if (other != null)
        {
            foreach (var pair in other)
            {
                Set(pair.Key, (int)(pair.Value * share));
            }
        }
    }

    /// <summary>
    /// Whole amounts of a level table's values (truncated): 250.7 wood gives 250.
    /// </summary>
    public GameResources(Dictionary<ResourceType, float> amounts)
    {
        if (amounts != null)
        {
            foreach (var pair in amounts)
            {
                Set(pair.Key, (int)pair.Value);
            }
        }
    }

    /// <summary>
    /// The amounts of a level table at the given level.
    /// </summary>
    public GameResources(GameResourcesLevel levelTable, int level)
        : this(levelTable == null ? null : levelTable.MakeLevel(level))
    {
    }

    public int this[ResourceType type]
    {
        get
        {
            int value;
            return values.TryGetValue(type, out value) ? Decode(type, value) : 0;
        }
        set { Set(type, value); }
    }

    private void Set(ResourceType type, int value)
    {
        values[type] = Encode(type, value);
    }

    /// <summary>
    /// How a value is kept in memory; ProtectedResources keeps it masked.
    /// </summary>
    protected virtual int Encode(ResourceType type, int value)
    {
        return value;
    }

    protected virtual int Decode(ResourceType type, int stored)
    {
        return stored;
    }

    public void Add(ResourceType type, int value)
    {
        Increase(type, value);
    }

    public void Add(GameResources other)
    {
        Increase(other);
    }

    public bool ContainsKey(ResourceType type)
    {
        return values.ContainsKey(type);
    }

    public void Increase(ResourceType type, int value)
    {
        this[type] = this[type] + value;
    }

    public void Increase(GameResources other)
    {
        if (other == null) return;
        foreach (var pair in other)
        {
            Increase(pair.Key, pair.Value);
        }
    }

    public void Decrease(ResourceType type, int value)
    {
        this[type] = this[type] - value;
    }

    public void Decrease(GameResources other)
    {
        if (other == null) return;
        foreach (var pair in other)
        {
            Decrease(pair.Key, pair.Value);
        }
    }

    public void Clear()
    {
        foreach (var type in new List<ResourceType>(values.Keys))
        {
            Set(type, 0);
        }
    }

    public bool IsEmpty()
    {
        foreach (var pair in this)
        {
            if (pair.Value != 0) return false;
        }
        return true;
    }

    public int GetTotalResources()
    {
        int total = 0;
        foreach (var pair in this)
        {
            total += pair.Value;
        }
        return total;
    }

    /// <summary>
    /// One bit per resource type present in the set, so two sets compare equal whatever their order.
    /// </summary>
    public static int ToBitSet(IEnumerable<ResourceType> types)
    {
        int result = 0;
        if (types != null)
        {
            foreach (var type in types)
            {
                result |= 1 << (int)type;
            }
        }
        return result;
    }

    public static explicit operator Dictionary<ResourceType, int>(GameResources resources)
    {
        if (resources == null) return null;
        var result = new Dictionary<ResourceType, int>();
        foreach (var pair in resources)
        {
            result[pair.Key] = pair.Value;
        }
        return result;
    }

    public IEnumerator<KeyValuePair<ResourceType, int>> GetEnumerator()
    {
        foreach (var type in new List<ResourceType>(values.Keys))
        {
            yield return new KeyValuePair<ResourceType, int>(type, this[type]);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        foreach (var pair in this)
        {
            if (pair.Value == 0) continue;
            if (sb.Length > 0) sb.Append(", ");
            sb.Append(pair.Value).Append(' ').Append(pair.Key);
        }
        return sb.ToString();
    }
}
