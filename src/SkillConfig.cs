/// <summary>
/// One hero skill: its value by skill level (0 at start) plus by hero level, and its top level.
/// </summary>
public class SkillConfig
{
    public int MaxLevel = 10;
    public lfloat Value = new lfloat();
    public lfloat ValueByHeroLevel = new lfloat();
    public bool LocalizeByRace;
}
