/*
 * Fixes Curve's results as the game relies on them: a curve built from (3, 5, 10, 2) gives 0 at
 * levels 2 and 6 but 14 at level 5, and a Hard-only curve gives a value on Hard but null on Easy.
 */
using Xunit;

public class CurveTests {
    [Fact]
    public void CurveAddsPerLevelInsideItsRangeAndOnlyForItsDifficulty() {
        var any = new Curve(3, 5, 10, 2);
        Assert.Equal(0, any.GetValue(2, DifficultyLevel.None));
        Assert.Equal(14, any.GetValue(5, DifficultyLevel.None));
        Assert.Equal(0, any.GetValue(6, DifficultyLevel.None));

        var hardOnly = new Curve(DifficultyLevel.Hard, 1, 10, 2.9f);
        Assert.Equal(2, hardOnly.GetNullableValue(1, DifficultyLevel.Hard));
        Assert.Null(hardOnly.GetNullableValue(1, DifficultyLevel.Easy));
    }
}
