/*
 * Picks a random value with probability proportional to its weight: GetValue rebuilds each entry's
 * [from, to) range as a running sum, then draws a float from 0 to that sum.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class WeightChanceParam
{
    public object value;
    public float from;
    public float to;
    public float weight;

    public WeightChanceParam(object value, float weight)
	{
        this.value = value;
        this.weight = weight;
    }
}

public class WeightChance
{
    public List<WeightChanceParam> chances = new List<WeightChanceParam>();
    float sum = 0;

    private void Init()
    {
        sum = 0;
		foreach (WeightChanceParam chance in chances)
		{
            float next = sum + chance.weight;
			chance.from = sum;
			chance.to = next;
            sum = next;
        }
    }
    
    internal object GetValue()
    {
        Init();
        float value = UnityEngine.Random.Range(0, sum);

		foreach (WeightChanceParam chance in chances)
		{
			// Weights 1 and 3 give the ranges [0, 1) and [1, 4), so a draw of 2.5 picks the
			// second; an empty list returns null.
			if (value >= chance.from && value < chance.to)
			{
                return chance.value;
            }
        }
        return null;
    }
}
