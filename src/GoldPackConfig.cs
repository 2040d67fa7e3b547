/// <summary>
/// A pack of gold bought with rubies; Gold includes the bonus over the plain exchange rate.
/// </summary>
public class GoldPackConfig
{
    public GoldPack Pack;
    public int Ruby;
    public int Gold;

    public int GetBonusGold() {
        return System.Math.Max(0, Gold - Ruby * RubySetup.RubiesToGoldRatio);
    }
}
