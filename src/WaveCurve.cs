/// <summary>
/// Changes a timed wave on its repeats fromWave..toWave (1 is the first run): adds monsters,
/// monster levels and seconds between monsters. Curves of one wave add up.
/// </summary>
public class WaveCurve
{
    public int FromWave;
    public int ToWave;
    public int Count;
    public int Level;
    public float Delay;

    public WaveCurve(int fromWave, int toWave, int count, int level, float delay)
    {
        FromWave = fromWave;
        ToWave = toWave;
        Count = count;
        Level = level;
        Delay = delay;
    }

    public bool Covers(int wave)
    {
        return FromWave <= wave && wave <= ToWave;
    }
}
