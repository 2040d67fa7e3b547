/// <summary>
/// One row of the division table.
/// </summary>
public class PlayerLeagueData
{
	public string playerUid;
	public int placeInDivision;
	public int playerBestHeroLevel;
	public int lossesCount;
	public int winsCount;
	public int playerRating;
	public string playerFullName;
	public Race playerBestHeroRace;
}
