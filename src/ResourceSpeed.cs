using System;

/// <summary>
/// Old per-unit drop setting kept only so existing unit configs still load; drops now come from
/// GoldSetup.
/// </summary>
[Serializable]
public class ResourceSpeed
{
    public ResourceSpeed Clone()
    {
        return new ResourceSpeed();
    }
}
