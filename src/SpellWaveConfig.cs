/// <summary>
/// A spell the computer casts StartTime seconds after the level starts and then every Interval
/// seconds (0: once), while wave spells are allowed.
/// </summary>
public class SpellWaveConfig
{
    public SpellKind SpellKind;
    public float StartTime;
    public float Interval;

    public SpellWaveConfig(SpellKind spellKind, float startTime, float interval)
    {
        SpellKind = spellKind;
        StartTime = startTime;
        Interval = interval;
    }
}
