using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Monsters spawned for Player each time one of the computer's buildings (not its main building) is
/// destroyed: on the n-th destruction the curves covering n give the count and the seconds between
/// monsters. They appear at the fallen building's node, StartDelay seconds later, Level levels above
/// their normal level.
/// </summary>
public class ComputerBuildingTriggerWave : IEnumerable<CBTriggerCurve>
{
    public MonsterKind MonsterKind;
    public int Level;
    public float StartDelay;
    public Player Player;
    public List<CBTriggerCurve> Curves = new List<CBTriggerCurve>();

    public ComputerBuildingTriggerWave(MonsterKind monsterKind, int level, float startDelay, Player player)
    {
        MonsterKind = monsterKind;
        Level = level;
        StartDelay = startDelay;
        Player = player;
    }

    public void Add(CBTriggerCurve curve)
    {
        Curves.Add(curve);
    }

    public int GetCount(int trigger)
    {
        int result = 0;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result += curve.Count;
        }
        return result;
    }

    public float GetDelay(int trigger)
    {
        float result = 0;
        foreach (var curve in Curves)
        {
            if (curve.Covers(trigger)) result += curve.Delay;
        }
        return result;
    }

    public IEnumerator<CBTriggerCurve> GetEnumerator()
    {
        return Curves.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
