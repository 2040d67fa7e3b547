using System.Collections.Generic;

/// <summary>
/// What rubies buy (gold, stars, lives, resurrection, backpack slots) and the lives and gift timers.
/// </summary>
public static class RubySetup
{
    public static int RubiesToGoldRatio = 100;
    public static int StarToRubyRatio = 10;
    public static int LifeToRubyRatio = 5;
    public static int MaxLives = 5;
    public static int ResurrectPriceRuby = 10;

    /// <summary>
    /// Seconds between two gifts to the same friend.
    /// </summary>
    public static float GiftsInterval = 24 * 60 * 60;

    /// <summary>
    /// Seconds before the lives are asked for again when no refill is under way.
    /// </summary>
    public static int WealthUpdateTimeout = 10;

    public static List<GoldPackConfig> GoldExchangeRates = new List<GoldPackConfig> {
        new GoldPackConfig { Pack = GoldPack.Pack25, Ruby = 25, Gold = 2500 },
        new GoldPackConfig { Pack = GoldPack.Pack50, Ruby = 50, Gold = 5250 },
        new GoldPackConfig { Pack = GoldPack.Pack100, Ruby = 100, Gold = 11000 },
        new GoldPackConfig { Pack = GoldPack.Pack200, Ruby = 200, Gold = 23000 },
        new GoldPackConfig { Pack = GoldPack.Pack500, Ruby = 500, Gold = 60000 },
        new GoldPackConfig { Pack = GoldPack.Pack1000, Ruby = 1000, Gold = 125000 },
    };

    public static Dictionary<GoldPack, GoldPackConfig> GoldExchangeRatesDict = MakeGoldDict();

    /// <summary>
    /// Rubies asked for a number of stars.
    /// </summary>
    public static Dictionary<int, int> StarsExchangeRatesDict = new Dictionary<int, int> {
        { 1, 10 },
        { 5, 45 },
        { 10, 80 },
    };

    /// <summary>
    /// Rubies for one more backpack slot; each slot costs 5 more than the one before.
    /// </summary>
    public static int GetSlotPrice(int backpackSize) {
        return 10 + 5 * System.Math.Max(0, backpackSize - 3);
    }

    private static Dictionary<GoldPack, GoldPackConfig> MakeGoldDict() {
        var result = new Dictionary<GoldPack, GoldPackConfig>();
        foreach (var pack in GoldExchangeRates) {
            result.Add(pack.Pack, pack);
        }
        return result;
    }
}
