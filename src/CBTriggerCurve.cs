/// <summary>
/// How many monsters a building trigger wave spawns on its triggers fromTrigger..toTrigger (the
/// n-th building of the side destroyed), and the seconds between them. Curves of one wave add up,
/// so a negative curve can cancel another on some triggers.
/// </summary>
public class CBTriggerCurve
{
    public int FromTrigger;
    public int ToTrigger;
    public int Count;
    public float Delay;

    public CBTriggerCurve(int fromTrigger, int toTrigger, int count, float delay)
    {
        FromTrigger = fromTrigger;
        ToTrigger = toTrigger;
        Count = count;
        Delay = delay;
    }

    public bool Covers(int trigger)
    {
        return FromTrigger <= trigger && trigger <= ToTrigger;
    }
}
