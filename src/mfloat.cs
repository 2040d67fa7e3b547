/*
 * A float whose value is worked out again on every read. Expired modifiers are dropped first, and
 * the remaining ones are combined with baseValue according to the mode. AddModifier stamps an end
 * time from Time.time and returns a handle that can be used to remove the modifier early. The
 * implicit float conversion and both ToString overloads all go through GetValue, so every read
 * also prunes the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A float with temporary modifiers (haste, slow...) combined with the base value by the mode; a
/// modifier counts until its endTime (game time). It reads as a float wherever one is expected.
/// </summary>
public class mfloat : IFormattable {
    public class Modifier {
        internal float value;
        internal float endTime;

        public Modifier(float value, float endTime) {
            this.value = value;
            this.endTime = endTime;
        }

        /// <summary>
        /// The comparison is strict, so a modifier with duration 0 is already inactive in the frame
        /// that added it.
        /// </summary>
        internal bool IsActive() {
            return Time.time < endTime;
        }
    }

    private float baseValue;
    private readonly MMode mode;
    private readonly List<Modifier> modifiers = new List<Modifier>();

    public mfloat(float baseValue, MMode mode) {
        this.baseValue = baseValue;
        this.mode = mode;
    }

    public void SetBaseValue(float value) {
        baseValue = value;
    }

    /// <summary>
    /// A negative duration creates a modifier that has already expired, and the next read drops it.
    /// </summary>
    public Modifier AddModifier(float value, float duration) {
        var modifier = new Modifier(value, Time.time + duration);
        modifiers.Add(modifier);
        return modifier;
    }

    public void RemoveModifier(Modifier modifier) {
        // Removes the modifier by reference. A handle that has already expired or was never added
        // is simply not found, and nothing changes.
        modifiers.Remove(modifier);
    }

    public float GetValue() {
        // Expired modifiers stay in the list until the next read, because pruning happens here and
        // not on a timer.
        modifiers.RemoveAll(m => !m.IsActive());
        // With no active modifiers, every mode returns baseValue unchanged.
        if (modifiers.Count == 0) {
            return baseValue;
        }

        // Example with base 10 and modifiers 2 and -3: AddAll gives 9, AddMax 12, AddMin 7,
        // SelectMax 10, SelectMin -3, MultiplyAll -60, MultiplyMax 20 and MultiplyMin -30.
        float sum = 0, product = 1;
        float max = float.NegativeInfinity, min = float.PositiveInfinity;
        foreach (var modifier in modifiers) {
            sum += modifier.value;
            product *= modifier.value;
            max = Mathf.Max(max, modifier.value);
            min = Mathf.Min(min, modifier.value);
        }

        switch (mode) {
            case MMode.AddAll:
                return baseValue + sum;
            case MMode.AddMax:
                return baseValue + max;
            case MMode.AddMin:
                return baseValue + min;
            case MMode.SelectMax:
                return Mathf.Max(baseValue, max);
            case MMode.SelectMin:
                return Mathf.Min(baseValue, min);
            case MMode.MultiplyAll:
                return baseValue * product;
            case MMode.MultiplyMax:
                return baseValue * max;
            case MMode.MultiplyMin:
                return baseValue * min;
            default:
                return baseValue;
        }
    }

    /// <summary>
    /// Converting a null mfloat throws NullReferenceException, because GetValue is called on it.
    /// </summary>
    public static implicit operator float(mfloat value) {
        return value.GetValue();
    }

    public string ToString(string format, IFormatProvider formatProvider) {
        return GetValue().ToString(format, formatProvider);
    }

    public override string ToString() {
        return GetValue().ToString();
    }
}
