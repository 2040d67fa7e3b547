/*
 * Shows the player's league, rank and up to ten division members. ManualStart shows a loading
 * state and requests the player's additional data. Its callback, SetData, fills the league header
 * and then requests the division member list. That list's callback, AddPlayers, hides the spinner
 * and builds rows from the hidden prefab. If the service or the player's info is missing, nothing
 * is requested and the loading state stays.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaguesPopup : IngamePopup
{
    public LeaguePlayerRow playerRowPrefab;
    public GameObject playerTable;
    public List<LeagueIcon> leagueIcons;
    private Dictionary<League, LeagueIcon> leagueIconsDics;
    public UILabel leagueNameLabel;
    public UITexture leagueTexture;
    public UILabel myRankLabel;
    public UISprite loading;


    protected override void ManualStart()
    {
        StartLoading();
        // Keyed by league, so Dictionary.Add throws if two icons share a league.
        leagueIconsDics = new Dictionary<League, LeagueIcon>();
        foreach (var leagueIcon in leagueIcons)
        {
            leagueIconsDics.Add(leagueIcon.league, leagueIcon);
        }
        if (Session.IntegrationServiceExists() && Session.IntegrationService.GetMyInfo() != null)
        {
            Session.IntegrationService.GetMyInfo().GetAdditionalData(SetData, false);
        }

        // The prefab sits in the scene as a template. It is hidden, and each row is an activated
        // copy.
        NGUITools.SetActive(playerRowPrefab.gameObject, false);
    }

    void SetData(FriendInfoResponse MyFriendInfoResponse, FriendInfo MyFriendInfo)
    {
        int rank = Session.IntegrationService.GetMyRank();
        League league = Session.IntegrationService.GetMyLeague();
        // Every league the service can return needs an entry in leagueIcons, since indexing with a
        // missing key throws.
        leagueIconsDics[league].SetState(WidgetState.Active);
        leagueTexture.mainTexture = leagueIconsDics[league].icon.GetStateTexture(WidgetState.Active);
        leagueTexture.MakePixelPerfect();
        Utils.Localize(leagueNameLabel, "LeagueName" + league);
        myRankLabel.text = rank.ToString();
        // The member list is requested before the header fades in. The spinner stays visible until
        // AddPlayers runs.
        Session.IntegrationService.ListMyDivisonMembers(AddPlayers);
        StopMyLoading();
    }

    void AddPlayers(MemberListResponse memberListResponse)
    {
        StopListLoading();
        int i = 0;
        if (memberListResponse != null && memberListResponse.players != null)
        {
            foreach (var playerLeagueResponse in memberListResponse.players)
            {
                // At most ten rows are built; further players are iterated but skipped.
                if (i < 10)
                {
                    LeaguePlayerRow row = NGUITools.AddChild(playerTable, playerRowPrefab.gameObject).
                        GetComponent<LeaguePlayerRow>();
                    // The row index is what is passed to GetPlayerLeagueData.
                    row.SetData(playerLeagueResponse.GetPlayerLeagueData(i));
                    row.CheckState();
                    // Rows stack downward 32 units apart: index 3 sits at y = -96.
                    row.transform.localPosition = new Vector2(0, i * -32);
                    NGUITools.SetActive(row.gameObject, true);
                    i++;
                }
            }
        }
        else
        {
            // Without a member list, a single row is built from the player's own info at index 0.
            LeaguePlayerRow row = NGUITools.AddChild(playerTable, playerRowPrefab.gameObject).
                        GetComponent<LeaguePlayerRow>();
            row.SetData(Session.IntegrationService.GetMyInfo().GetPlayerLeagueData(i));
            row.CheckState();
            row.transform.localPosition = new Vector2(0, i * -32);
            NGUITools.SetActive(row.gameObject, true);
            i++;
        }
    }

    void StopMyLoading()
    {
        // Fades the league texture from alpha 0, set in StartLoading, up to 1 over one second.
        TweenAlpha.Begin(leagueTexture.gameObject, 1f, 1f);
    }


    void StartLoading()
    {
        NGUITools.SetActive(loading.gameObject, true);
        leagueTexture.alpha = 0;
        leagueNameLabel.text = "...";
        myRankLabel.text = "...";
    }

    void StopListLoading()
    {
        NGUITools.SetActive(loading.gameObject, false);
    }
}
