using System.Collections.Generic;

/// <summary>
/// Orders monster kinds; Ownership lists them in the order they are owned (the declared order of
/// the kinds).
/// </summary>
public class MonsterKindComparer : IComparer<MonsterKind> {
    public static readonly MonsterKindComparer Ownership = new MonsterKindComparer();

    public int Compare(MonsterKind x, MonsterKind y) {
        return ((int)x).CompareTo((int)y);
    }
}
