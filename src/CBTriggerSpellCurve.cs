/// <summary>
/// Makes a building trigger spell cast on triggers fromTrigger..toTrigger, Delay seconds after the
/// building falls.
/// </summary>
public class CBTriggerSpellCurve
{
    public int FromTrigger;
    public int ToTrigger;
    public float Delay;

    public CBTriggerSpellCurve(int fromTrigger, int toTrigger, float delay)
    {
        FromTrigger = fromTrigger;
        ToTrigger = toTrigger;
        Delay = delay;
    }

    public bool Covers(int trigger)
    {
        return FromTrigger <= trigger && trigger <= ToTrigger;
    }
}
