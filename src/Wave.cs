using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A timed wave: at StartTime seconds after the level starts, Count monsters of one kind are
/// spawned for Player at its spawn node, Delay seconds apart, LevelAdd levels above their normal
/// level. With RepeatInterval above 0 the wave runs again that many seconds after it ends; the
/// WaveCurves change later runs.
/// </summary>
public class Wave : IEnumerable<WaveCurve>
{
    public MonsterKind MonsterKind;
    public Player Player;
    public float StartTime;
    public int Count;
    public float Delay;
    public int LevelAdd;
    public float RepeatInterval;
    public List<WaveCurve> Curves = new List<WaveCurve>();

    public Wave(MonsterKind monsterKind, Player player, float startTime, int count, float delay, int levelAdd, float repeatInterval)
    {
        MonsterKind = monsterKind;
        Player = player;
        StartTime = startTime;
        Count = count;
        Delay = delay;
        LevelAdd = levelAdd;
        RepeatInterval = repeatInterval;
    }

    public void Add(WaveCurve curve)
    {
        Curves.Add(curve);
    }

    public int GetCount(int wave)
    {
        int result = Count;
        foreach (var curve in Curves)
        {
            if (curve.Covers(wave)) result += curve.Count;
        }
        return result;
    }

    public int GetLevelAdd(int wave)
    {
        int result = LevelAdd;
        foreach (var curve in Curves)
        {
            if (curve.Covers(wave)) result += curve.Level;
        }
        return result;
    }

    public float GetDelay(int wave)
    {
        float result = Delay;
        foreach (var curve in Curves)
        {
            if (curve.Covers(wave)) result += curve.Delay;
        }
        return result;
    }

    public IEnumerator<WaveCurve> GetEnumerator()
    {
        return Curves.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
