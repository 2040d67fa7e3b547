/*
 * Represents a value that grows with level: a quadratic in (level - 1) plus the sum of the Curve
 * terms held in the list. The three coefficients are stored in transformed form and restored when
 * read. Each Curve gets the difficulty passed in, otherwise the session player's difficulty,
 * otherwise None.
 */
using UnityEngine;
using System.Collections.Generic;

public class lfloat : List<Curve> {

    /// <summary>
    /// Each coefficient is stored as x * scale + offset using its own pair of these values, and the
    /// Decode methods undo that. Changing a pair after values exist makes those values decode
    /// differently.
    /// </summary>
    public static float lfloatA1 = -2.345f;
    public static float lfloatA2 = 16.865f;
    public static float lfloatB1 = 1.6976f;
    public static float lfloatB2 = -4.35f;
    public static float lfloatC1 = 0.3112f;
    public static float lfloatC2 = 234.9898f;

    float a = 0;
    float b = 0;
    float c = 0;

    /// <summary>
    /// Copies both the list of curves and the stored coefficients as they are, without encoding
    /// them again.
    /// </summary>
    public lfloat(lfloat lf) : base(lf) {
        this.a = lf.a;
        this.b = lf.b;
        this.c = lf.c;
    }

    public lfloat(float _a, float _b, float _c = 0) {
        this.a = EncodeA(_a);
        this.b = EncodeB(_b);
        this.c = EncodeC(_c);
    }

    public lfloat() {
        this.a = EncodeA(0);
        this.b = EncodeB(0);
        this.c = EncodeC(0);
    }

    private static float EncodeC(float x) {
      return x * lfloatC1 + lfloatC2;
    }
    private static float DecodeC(float x) {
      return (x - lfloatC2) / lfloatC1;
    }
    private static float EncodeB(float x) {
      return x * lfloatB1 + lfloatB2;
    }
    private static float DecodeB(float x) {
      return (x - lfloatB2) / lfloatB1;
    }
    private static float EncodeA(float x) {
      return x * lfloatA1 + lfloatA2;
    }
    private static float DecodeA(float x) {
      return (x - lfloatA2) / lfloatA1;
    }

    /// <summary>
    /// Because b and c are encoded zeros, a plain float becomes the same constant at every level.
    /// </summary>
    public static implicit operator lfloat(float x) {
        return new lfloat() {
            a = EncodeA(x), b= EncodeB(0), c = EncodeC(0) };
    }

    public static float GetValue(lfloat a, int level) {
      if (a == null) {
        return 0;
      }
      return a.GetValue(level);
    }

    public static int GetIntValue(lfloat a, int level) {
      if (a == null) {
        return 0;
      }
      return a.GetIntValue(level);
    }

    public float GetValue(int level, DifficultyLevel? df = null) {
      var dif = 0f;
      foreach (var item in this) {
        if (df != null) {
          dif += item.GetValue(level, df.Value);
        } else if (Session.sessionPlayer != null) {
          dif += item.GetValue(level, Session.sessionPlayer.DifficultyLevel);
        } else {
          Debug.Log("No Session.sessionPlayer for lfloat");
          dif += item.GetValue(level, DifficultyLevel.None);
        }
      }
      // For example, with decoded a = 10, b = 2 and c = 0.5, level 3 gives 10 + 2 * 2 + 0.5 * 4 =
      // 16, plus the curve terms. At level 1 the result is just a plus the curves.
      return DecodeA(a) + DecodeB(b) * (level - 1) + DecodeC(c) * (level - 1) * (level - 1) + dif;
    }

    public static lfloat Clone(lfloat original) {
        if (original == null) {
            return null;
        }
        return original.Clone();
    }

    public lfloat Clone() {
        // The copy constructor has already copied a, b and c; the initializer sets them again to
        // the same values.
        return new lfloat(this) {
            a = this.a, b = this.b, c = this.c };
    }

    public int GetIntValue(int level, DifficultyLevel? df = null) {
        return Mathf.RoundToInt(this.GetValue(level, df));
    }

    /// <summary>
    /// Adds the level-1 value scaled by diff. For example, koef 0.1, level 5 and maxLevel 10 give
    /// diff = 0.4. From maxLevel upward the multiplier is level instead of level - 1. At level 0 or
    /// below, half of koef is used.
    /// </summary>
    public static float ApplyKoef(lfloat param, float koef, int level, int maxLevel) {
        float diff;
        if (level >= maxLevel) {
            diff = koef * level;
        } else if (level <= 0) {
            diff = koef / 2f * (level - 1);
        } else {
            diff = koef * (level - 1);
        }
        return GetValue(param, level) + GetValue(param, 1) * diff;
    }
}
