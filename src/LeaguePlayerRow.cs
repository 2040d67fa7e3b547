/*
 * One row of a league table: place, name, rating, optional wins and games counts, and a rank icon.
 * ExecuteInEditMode makes Awake run in the editor too, so the row resets to Normal there as well.
 * SetData has to run before CheckState, which reads the stored player uid.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LeaguePlayerRow : MonoBehaviour
{
    public StateGroup stateGroup;
    public UILabel playerPlace;
    public UILabel playerName;
    public UILabel playerRating;
    public UILabel playerWins;
    public UILabel playerGames;
    public UITexture playerRankTexture;
    public WidgetState state;
    private PlayerLeagueData playerData;
    private void Awake()
    {
        SetState(WidgetState.Normal);
    }

    private void OnHover()
    {
        // The result of ToggleState is stored, so state follows what the group shows.
        state = stateGroup.ToggleState(WidgetState.Normal, WidgetState.Active);

    }

    private void SetState(WidgetState newState)
    {

        state = newState;
        stateGroup.SetState(newState);
    }



    internal void SetData(PlayerLeagueData newPlayerData)
    {
        playerData = newPlayerData;
        // placeInDivision is zero-based, so 0 is shown as "1".
        playerPlace.text = (playerData.placeInDivision + 1).ToString();
        playerRating.text = playerData.playerRating.ToString();
        // The wins and games labels are optional and are skipped when not assigned.
        if (playerWins != null)
        {
            playerWins.text = playerData.winsCount.ToString();
        }

        if (playerGames != null)
        {
            // Games played is wins plus losses; 7 and 3 give "10".
            playerGames.text = (playerData.winsCount + playerData.lossesCount).ToString();
        }
        playerName.text = playerData.playerFullName;
        playerRankTexture.mainTexture = PrefabLibrary.GetRankIcon(playerData.playerBestHeroRace, playerData.playerBestHeroLevel);

    }

    public void CheckState()
    {
        // Only the signed-in client's own row is highlighted. The state field itself is left
        // unchanged here.
        if (Session.IntegrationServiceExists() && playerData.playerUid == Session.IntegrationService.GetClientUid())
        {
            stateGroup.SetState(WidgetState.Active);
        }      
    }
}
