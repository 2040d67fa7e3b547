/// <summary>
/// Price of one shop item of a partner: the money it costs and the rubies it gives (base plus
/// bonus).
/// </summary>
public class ItemCost
{
    public float price;
    public int baseRubies;
    public int bonusRubies;

    public int GetValue() {
        return baseRubies + bonusRubies;
    }
}
