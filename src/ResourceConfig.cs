using System;

/// <summary>
/// Wood and crystal amounts set in the inspector (a slot's generation limit, a weapon's shot cost).
/// </summary>
[Serializable]
public class ResourceConfig
{
    public int Wood;
    public int Crystals;

    public GameResources Resources
    {
        get { return new GameResources(Wood, Crystals); }
    }
}
