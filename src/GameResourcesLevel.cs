using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-resource values that depend on a level (initial resources by campaign level, upgrade costs
/// and generation by building level, drop chances and amounts). A resource without an entry, or
/// with a null value, gives nothing.
/// </summary>
public class GameResourcesLevel : IEnumerable<KeyValuePair<ResourceType, lfloat>>
{
    private readonly Dictionary<ResourceType, lfloat> values = new Dictionary<ResourceType, lfloat>();

    public GameResourcesLevel()
    {
    }

    // Cloner copies config fields through their Clone.
    public GameResourcesLevel Clone()
    {
        GameResourcesLevel clone = new GameResourcesLevel();
        foreach (var pair in values)
        {
            clone.Add(pair.Key, lfloat.Clone(pair.Value));
        }
        return clone;
    }

    /// <summary>
    /// Wood, crystal and, when given, gold; a null keeps that resource out of the table.
    /// </summary>
    public GameResourcesLevel(lfloat wood, lfloat crystal, lfloat gold = null)
    {
        Add(ResourceType.Wood, wood);
        Add(ResourceType.Crystal, crystal);
        Add(ResourceType.Gold, gold);
    }

    public void Add(ResourceType type, lfloat value)
    {
        if (value != null)
        {
            values[type] = value;
        }
    }

    public Dictionary<ResourceType, float> MakeLevel(int level)
    {
        var result = new Dictionary<ResourceType, float>();
        foreach (var pair in values)
        {
            result[pair.Key] = pair.Value.GetValue(level);
        }
        return result;
    }

    public IEnumerator<KeyValuePair<ResourceType, lfloat>> GetEnumerator()
    {
        return values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
