using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Defenders spawned when the computer's main building loses HP: the first trigger when its HP
/// falls to HpThreshold (a share of max HP), then one more every HpStep lower (a step of 0 triggers
/// only once). Each trigger spawns Count monsters for Player at its spawn node, Delay seconds
/// apart, Level levels above their normal level; the curves change the n-th trigger.
/// </summary>
public class ComputerMainTriggerWave : IEnumerable<CMTriggerCurve>
{
    public MonsterKind MonsterKind;
    public float HpThreshold;
    public float HpStep;
    public int Count;
    public int Level;
    public float Delay;
    public Player Player;
    public List<CMTriggerCurve> Curves = new List<CMTriggerCurve>();

    public ComputerMainTriggerWave(MonsterKind monsterKind, float hpThreshold, float hpStep, int count, int level, float delay, Player player)
    {
        MonsterKind = monsterKind;
        HpThreshold = hpThreshold;
        HpStep = hpStep;
        Count = count;
        Level = level;
        Delay = delay;
        Player = player;
    }

    public void Add(CMTriggerCurve curve)
    {
        Curves.Add(curve);
    }

    /// <summary>
    /// The HP share at which the n-th trigger (1-based) fires.
    /// </summary>
    public float GetThreshold(int trigger)
    {
        return HpThreshold - HpStep * (trigger - 1);
    }

    public int GetCount(int trigger)
    {
        int result = Count;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result += curve.Count;
        }
        return result;
    }

    public int GetLevel(int trigger)
    {
        int result = Level;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result += curve.Level;
        }
        return result;
    }

    public float GetDelay(int trigger)
    {
        float result = Delay;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result += curve.Delay;
        }
        return result;
    }

    public IEnumerator<CMTriggerCurve> GetEnumerator()
    {
        return Curves.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
