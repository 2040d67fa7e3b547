/*
 * Produces random values for a named parameter in one of three modes: a float range, an inclusive
 * integer range, or a weighted pick among entries that carry a numeric and a string value. Init
 * must run first, because it builds the timer from interval and, in Weight mode, the cumulative
 * ranges that RandomWeight() searches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RandomParam
{
    public RandomType type;

    public float interval = 10;

    public string paramName;

    public float from;
    public float to;
    public int fromInt;
    public int toInt;
    public List<RandomWeight> chances;

    private List<KeyValuePair<RandomWeight, KeyValuePair<int, int>>> weightPairs = new List<KeyValuePair<RandomWeight,KeyValuePair<int,int>>>();
    private int sum;

    internal Timer updateTimer = new Timer();

    public void Init()
    {
        updateTimer = new Timer(interval);
        sum = 0;
        switch (type)
        {
            case RandomType.Weight:
                weightPairs = new List<KeyValuePair<RandomWeight, KeyValuePair<int, int>>>();
                foreach (RandomWeight rw in chances)
                {
                    // Each entry owns the half-open range [sum, sum + weight), so weights 3 and 1
                    // give [0,3) and [3,4) with sum 4, and the first entry is picked 3 times in 4.
                    int endSum = sum + rw.weight;
                    var pair = new KeyValuePair<int, int>(sum, endSum);
                    weightPairs.Add(new KeyValuePair<RandomWeight, KeyValuePair<int, int>>(rw, pair));
                    sum = endSum;
                }
                break;
        }
    }

    public float GetValue()
    {
        switch (type)
        {
            case RandomType.Float:
                return UnityEngine.Random.Range(from, to);
            case RandomType.Integer:
                // The integer overload of Range excludes its upper bound, so adding 1 makes toInt
                // itself reachable.
                return UnityEngine.Random.Range(fromInt, toInt + 1);
            case RandomType.Weight:
                return RandomWeight().value;
        }
        return 0;
    }

    public string GetStringValue()
    {
        switch (type)
        {
            case RandomType.Weight:
                return RandomWeight().stringValue;
        }
        return string.Empty;
    }

    RandomWeight RandomWeight()
    {
        RandomWeight chance = new RandomWeight();
        // With no entries or only zero weights every range is empty, so nothing matches and the
        // default new RandomWeight is returned.
        int val = UnityEngine.Random.Range(0, sum);

        foreach (var pair in weightPairs)
        {
            var key = pair.Value;
            if (val >= key.Key && val < key.Value)
                chance = pair.Key;
        }
        return chance;
    }

    public override string ToString()
    {
        return string.Format("Type: {0}, Interval: {1}", type, interval);
    }
}
