/// <summary>
/// Declares races, player slots, control modes and build permissions. Player.Undefined equals None
/// (0), and a default WhoCanBuildEnum is All because All is 0.
/// </summary>
public enum Race
{
    None,
    Human,
    Nature,
    Aliens,
    Neutral,
    Effects,
    All,
}

public enum Player
{
    None,
    Human,
    Computer,
    Network1,
    Network2,
    ComputerAlly,
    Neutral,
    AgainstAll,
    HumanAlly,
    Max,
    Undefined = None,
}

public enum PlayerControl
{
    None,
    Human,
    Computer,
    Network,
}

public enum WhoCanBuildEnum
{
    All,
    Human,
    Computer,
    None,
}
