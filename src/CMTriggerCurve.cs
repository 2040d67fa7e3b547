/// <summary>
/// Changes a main-building trigger wave on its triggers fromTrigger..toTrigger (1 is the first):
/// adds monster levels, monsters and seconds between monsters. Curves of one wave add up.
/// </summary>
public class CMTriggerCurve
{
    public int FromTrigger;
    public int ToTrigger;
    public int Level;
    public int Count;
    public float Delay;

    public CMTriggerCurve(int fromTrigger, int toTrigger, int level, int count, float delay)
    {
        FromTrigger = fromTrigger;
        ToTrigger = toTrigger;
        Level = level;
        Count = count;
        Delay = delay;
    }

    public bool Covers(int trigger)
    {
        return FromTrigger <= trigger && trigger <= ToTrigger;
    }
}
