/*
 * The Facebook partner logs the player in through the Facebook Unity SDK and authorizes with the
 * game server using the Graph profile. It then syncs profile, friends and shares. Control runs
 * Init → FB.Init → FbInit → login → Graph /me → RequestAuthCoroutine; Auth is empty because
 * authorization only starts from that login callback. The profile JSON is kept in textData and
 * base64-encoded into data for FbAuthRequest. OnAuthorized decodes textData again, so it must be
 * set before authorization completes. A PlayerPrefs "auth_info" entry records whether this device
 * has logged in before, which decides whether the save-merge check runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

class FacebookPlugin : ProxyPaymentService
{
    /// <summary>
    /// Sent in FbAuthRequest; CallStreamPublish sets it to the current access token's user id.
    /// </summary>
    protected string uid;
    protected string data;
    /// <summary>
    /// Raw Graph /me JSON, decoded again in OnAuthorized for locale, name, id and gender.
    /// </summary>
    protected string textData;

    /// <summary>
    /// On the first login, when both localProgress and localDescription are set, they are passed
    /// with the server's save info to the merge dialog; localHash is only logged.
    /// </summary>
    public SessionPlayer localProgress = null;
    public string localDescription = null;
    public string localHash = null;

    public FacebookPlugin() : base()
    {
    }

    public override string GetPartnerShareIcon()
    {
        return PartnerSetup.Partners[PartnerKind.Facebook].PartnerShareIcon;
    }

    public override bool CanShare()
    {
        return true;
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
	{
		base.Init(anPurchaseCallback, aCallback, userid);
		
        // Login begins only once the SDK signals through this callback that initialization is
        // complete.
        Facebook.Unity.FB.Init(() => FbInit());

    }

    public override AuthRequest GetAuthRequest()
    {
        // The request carries uid, the tag "fba" and the base64 profile that FbInit stores in
        // data.
        var request = new FbAuthRequest(uid, "fba", data);
        return request;
    }

    #region Friends

    public override bool IsFriendsSupported()
    {
        return true;
    }

    public override void InviteFriends()
    {
        string messagesCount = Localization.Get("InvitationMessagesCount");
        int messagesCountInt = 0;
        // If the count is missing or not a number, TryParse leaves 0.
        int.TryParse(messagesCount, out messagesCountInt);

        // Random.Range with int bounds excludes the upper bound: a count of "3" gives 1, 2 or 3,
        // which picks keys such as InviteRequestTextMessage2 and InviteRequestTextTitle2.
        int randomInvitation = UnityEngine.Random.Range(1, messagesCountInt+1);

        string text = Localization.Get("InviteRequestTextMessage" + randomInvitation);
        string title = Localization.Get("InviteRequestTextTitle" + randomInvitation);
        // The dialog outcome is only logged, in AppRequestCallback.
        Facebook.Unity.FB.AppRequest(text, null, null, null, null, string.Empty, title, AppRequestCallback);
    }

    // Callback for the AppRequest dialog
    public static void AppRequestCallback(Facebook.Unity.IResult result)
    {
        UnityEngine.Debug.Log("appRequestCallback");
        // A null result, or one that is neither cancelled nor carries a RawResult, logs nothing
        // after the entry line.
        if (result != null)
        {
            if (result.Cancelled)
            {
                // user cancelled
                UnityEngine.Debug.Log("Request cancelled");
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                // Request sent
                UnityEngine.Debug.Log("Request sent");
            }
        }
    }

    #endregion

    public override void ReportHeroLevelUp(MonsterKind hero, int level)
    {
        base.ReportHeroLevelUp(hero, level);
    }

    public override void ReportCampaignCompleted(Campaign campaign)
    {
        base.ReportCampaignCompleted(campaign);
    }

    public override void NotifyWhenLivesFull(bool onlyWhenEmpty)
    {
        base.NotifyWhenLivesFull(onlyWhenEmpty);
    }

    void FbInit()
    {
        UnityEngine.Debug.Log("FB id:"+Facebook.Unity.FB.AppId);

        List<string> perms = new List<string>() { };
        perms.Add("email");
        perms.Add("public_profile");
        perms.Add("user_friends");
        perms.Add("user_games_activity");
        perms.Add("publish_actions");

        // If the user declines or the login fails, FB.IsLoggedIn is false, the SDK session is
        // logged out and no server authorization takes place.
        Facebook.Unity.FB.LogInWithReadPermissions(perms, (result) =>
        {
            // handle the result

            if (!Facebook.Unity.FB.IsLoggedIn)
            {
                Facebook.Unity.FB.LogOut();
                return;
            }

            Facebook.Unity.FB.API("/me?fields=id,name,first_name,gender,locale", Facebook.Unity.HttpMethod.GET, graphResult =>
            {
                textData = graphResult.RawResult;
                UnityEngine.Debug.Log("user data:" + textData);
                // The UTF-8 JSON is base64-encoded, so {"id":"1"} becomes eyJpZCI6IjEifQ== and can
                // travel as a single request field.
                data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(textData));

                var request = GetAuthRequest();
                StartCoroutine(RequestAuthCoroutine(request));
            });
        });
    }

    public override void Auth(string userID)
    {
        
    }

    #region AfterAuth

    public override void OnAuthorized()
    {
        base.OnAuthorized();

        // The first-login steps run only when PlayerPrefs holds no auth_info yet.
        if (!HasBeenLoggedIn())
        {
            UnityEngine.Debug.Log("First login with facebook");

            StartCoroutine(SendPostRequest(Session.IntegrationService.SaveInfoRequest(), request =>
            {
                try
                {
                    var logInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);

                    // The merge dialog is offered only when both local progress and its
                    // description were provided.
                    if (!string.IsNullOrEmpty(localDescription) && localProgress != null)
                    {                        
                        Session.IntegrationService.ShowMergeDialog(localProgress, localDescription, logInfo);
                    }

                    UnityEngine.Debug.Log("Local save hash: " + localHash + ", remote: " + logInfo.saveHash);
                }
                catch (Error e)
                {
                    UnityEngine.Debug.LogError("Error caught: " + e.error);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Exception:" + e);
                    // Other exceptions are logged and rethrown, while an Error is only logged.
                    throw;
                }
            }));


            // This is written as soon as the request starts, not when it answers, so even a failed
            // save-info request marks the device as logged in and the merge check will not run
            // again.
            SetAuthorizationInfo(new AuthorizationInfo(uid, "FACEBOOK").Serialize());
        }

        UnityEngine.Debug.Log("----------- userData:" + textData);

        // The values below are read with string casts, so a missing key yields null rather than an
        // exception.
        var userData = (Hashtable) JSON.JsonDecode(textData);

        UnityEngine.Debug.Log("----------- userData hashtable:" + userData);

        // The player's locale is tried first, and English, the default language, is used when it
        // does not map.
        Session.TrySetLanguage((string)userData["locale"], GetDefaultLanguage());

        StartCoroutine(SendPostRequest(Session.IntegrationService.SyncMyInfoRequest((string)userData["name"],
            "https://graph.facebook.com/" + (string)userData["id"] + "/picture", (string)userData["gender"], 0, Session.CurrentLanguage.ToString()), www =>
        {
            UnityEngine.Debug.Log("Sync my info done");
        }));

        UnityEngine.Debug.Log("Requesting friends...");
        Facebook.Unity.FB.API("/me/friends?fields=id,name,installed", Facebook.Unity.HttpMethod.GET,
            result =>
            {
                UnityEngine.Debug.Log("Friends received:" + result.RawResult);
    
                var arrayFriends = (Hashtable)JSON.JsonDecode(result.RawResult);
                List<AbstractRequest> friends = new List<AbstractRequest>();

                var dataArray = (ArrayList)arrayFriends["data"];

                foreach (Hashtable info in dataArray)
                {


                    // Friends without an installed key in the Graph reply are skipped, so only
                    // entries carrying it are synced.
                    if (!info.ContainsKey("installed"))
                    {
                        continue;
                    }

                    friends.Add(new SyncFriend(
                        (string)info["id"],
                        (string)info["name"],
                        "https://graph.facebook.com/" + (string) info["id"] + "/picture",
                        string.Empty)
                    );
                }

                UnityEngine.Debug.Log("Will sync " + friends.Count + " friends");

                // A null list goes to SyncFriendsRequest, so the friends travel only as the
                // request array; a failure is just logged.
                StartCoroutine(Session.IntegrationService.
                    SendPostRequestArray(Session.IntegrationService.SyncFriendsRequest(null), friends, request =>
                {
                    UnityEngine.Debug.Log("Sync my friends done");
                    var r = WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(request);
                    Session.IntegrationService.UpdateFriends(r.friends);
                },
                        request =>
                        {
                            UnityEngine.Debug.Log("SyncFriendsRequest Failed");
                        }));

                // While there is no server auth, the same list is also applied locally, copying
                // uid, name, photo and the empty lastName from each request.
                if (Session.IntegrationService.CurrentAuth == null)
                {
                    //For login with devices where server info is available
                    List<FriendInfo> updateData = new List<FriendInfo>();
                    foreach (var syncFriendRequest in friends)
                    {
                        FriendInfo friendInfo = new FriendInfo();
                        friendInfo.uid = ((SyncFriend)syncFriendRequest).uid;
                        friendInfo.name = ((SyncFriend)syncFriendRequest).name;
                        friendInfo.lastName = ((SyncFriend)syncFriendRequest).lastName;
                        friendInfo.photo = ((SyncFriend)syncFriendRequest).photo;
                        updateData.Add(friendInfo);
                    }

                    Session.IntegrationService.UpdateFriends(updateData);
                }
            });
    }

    public override void CallStreamPublish(ShareObject shareObject, bool automatic)
    {
        // Without a current access token nothing is published.
        var accessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        if (accessToken == null)
            return;
        uid = accessToken.UserId;

        UnityEngine.Debug.Log("User: " + uid + " isLoggedIn: " + Facebook.Unity.FB.IsLoggedIn);

        // The Open Graph action path comes from the share object and is posted with one parameter
        // that maps the object name to its URL.
        string actionApi = "me/" + shareObject.GetOgType();

        Facebook.Unity.FB.API(actionApi, Facebook.Unity.HttpMethod.POST, response =>
        {
            UnityEngine.Debug.Log("Result from actionAPI:" + actionApi);
            UnityEngine.Debug.Log(shareObject.GetOgObject() + ":" + shareObject.GetOgUrl());
        }, new Dictionary<string, string>
        {
            {shareObject.GetOgObject(), shareObject.GetOgUrl()}
        });

        // Automatic shares only post the action; a share the user started also opens the feed
        // dialog, with the title used as both link name and caption.
        if (!automatic)
        {
            Facebook.Unity.FB.FeedShare(uid,
                new Uri(shareObject.imageHref), shareObject.title,
                shareObject.title, shareObject.message, new Uri(shareObject.imageUrl), string.Empty, null);
        }
    }

    #endregion

    #region Save auth info

    protected void SetAuthorizationInfo(string data)
    {
        // All three helpers share the "auth_info" PlayerPrefs key; the stored value is a
        // serialized AuthorizationInfo for uid and FACEBOOK.
        PlayerPrefs.SetString("auth_info", data);
    }

    protected string GetAuthorizationInfo()
    {
        return PlayerPrefs.GetString("auth_info");
    }

    protected bool HasBeenLoggedIn()
    {
        // PlayerPrefs.GetString returns an empty string when the key is absent, so a missing entry
        // counts as never logged in.
        return !string.IsNullOrEmpty(GetAuthorizationInfo());
    }

    #endregion

    #region OK.ru dummy methods

    public override bool CanLoginWithFacebook() {
        return false;
    }

    public override bool CanLoginWithOk() {
        return false;
    }

    #endregion
}
