/// <summary>
/// Graphics quality levels, lowest first; mobile and MEDIUM are other names of Mobile and Mid.
/// </summary>
public enum Quality
{
    Mobile = 0,
    Low4 = 1,
    Mid = 2,
    High = 3,
    VeryHigh = 4,
    MAX = 5,
    Ultra = 6,

    mobile = Mobile,
    MEDIUM = Mid,
}
