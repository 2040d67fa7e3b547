/*
 * Holds one additive term that applies only to levels from..to inclusive, and optionally to only
 * one difficulty. Inside that range, and on a matching difficulty, the term is add plus
 * addPerLevel for each level past from. Otherwise GetValue returns 0 and GetNullableValue returns
 * null. lfloat sums these terms and nfloat takes the first one that matches.
 */
using UnityEngine;

public class Curve {
    public int from;
    public int to;
    public float add;
    public float addPerLevel;

    public DifficultyLevel? difficultyLevel;

    public Curve(int start, int end, float yOffset, float multiplier = 0) {
      this.from = start;
      this.to = end;
      this.add = yOffset;
      this.addPerLevel = multiplier;
      // A null difficulty makes the term match every difficulty in the checks below.
      this.difficultyLevel = null;
    }

    public Curve(DifficultyLevel difficultyLevel, int from, int to, float add, float addPerLevel = 0) {
      this.from = from;
      this.to = to;
      this.add = add;
      this.addPerLevel = addPerLevel;
      this.difficultyLevel = difficultyLevel;
    }

    public float GetValue(int level, DifficultyLevel difficultyLevel1) {
      if (from <= level && level <= to) {
        if ((!difficultyLevel.HasValue) || difficultyLevel.Value == difficultyLevel1) {
            // For example, with from = 5, add = 10 and addPerLevel = 2, level 8 gives 10 + 3 * 2 =
            // 16.
            return add + (level - from) * addPerLevel;
          }
      }
      return 0;
    }

    public int? GetNullableValue(int level, DifficultyLevel difficultyLevel1) {
      if (from <= level && level <= to) {
        if ((!difficultyLevel.HasValue) || difficultyLevel.Value == difficultyLevel1) {
            // The cast truncates toward zero, so 16.9 becomes 16. Returning null on a miss lets
            // callers tell "no match" apart from a real 0.
            return (int) (add + (level - from) * addPerLevel);
          }
      }
      return null;
    }
}
