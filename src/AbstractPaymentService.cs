/*
 * Base class for partner payment and integration services. Subclasses supply authorization,
 * purchases and partner hooks. The base class runs the login request with retries, syncs wealth
 * from the server and builds share links. Init must run before ListAvailableRubiesPacks, because
 * Init builds the sellable pack list from the partner's price table. RequestAuthCoroutine reports
 * each outcome through integrationCallback and marks Session.IntegrationService as Ready. On
 * success it stores the auth data and calls the subclass's OnAuthorized. SyncWealth posts through
 * SendPostRequest and writes the returned balances into Session.IntegrationService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class AbstractPaymentService : SingletonScript, IPaymentService
{
    /// <summary>
    /// Set by Init and replaced by SetCallback. RequestAuthCoroutine reports every login or
    /// connection result through it.
    /// </summary>
    protected IntegrationCallback integrationCallback;
    protected PurchaseCallback purchaseCallback = null;
    /// <summary>
    /// Stays null until Init runs, and ListAvailableRubiesPacks returns it unchanged.
    /// </summary>
    private ItemType[] rubiesForSell;
    /// <summary>
    /// Set when the server answers LoginCredentialsWrong. The next first-try token then reports
    /// OnLoginFailed instead of success and clears the flag; the retry loop never reads it.
    /// </summary>
    private bool loginCredintialsWrong = false;

    #region Init

    public abstract AuthRequest GetAuthRequest();
    public abstract void Auth(String userID);
    public abstract void InviteFriends();
    public abstract string GetPartnerName();

    public virtual void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, String userid)
    {
        integrationCallback = aCallback;
        purchaseCallback = anPurchaseCallback;
        // Every priced item except the premium account counts as a sellable pack. For example,
        // prices for premium_account plus two packs give an array of those two packs.
        List<ItemType> itemTypes = new List<ItemType>(PartnerSetup.CurrentPartnerConfig.Prices.Keys);
        itemTypes.Remove(ItemType.premium_account);
        rubiesForSell = itemTypes.ToArray();
    }

    public virtual string GetPartnerUrl()
    { return Session.CurrentLanguage != Language.English ? "http://www.game-portal.example?lang=" + Localization.language : "http://www.game-portal.example"; }

    public abstract void OverwriteUserId(String userid);

    #endregion Init

    #region Purchase
    public abstract void Purchase(ItemType type);
    #endregion

    #region Wealth
    protected void SyncWealth() {
        // Throws InvalidCastException if the service returns any other request type.
        GetWealthRequest request = (GetWealthRequest)Session.IntegrationService.GetWealthRequest();

        StartCoroutine(SendPostRequest(request, delegate(WWWRequest request1) {
            // While any local transaction is still unreported, the server balances are ignored, so
            // they cannot overwrite local values the server has not yet received.
            if (Session.IntegrationService.GetUnreportedTransactionsCount() != 0) {
                return;
            }
            try {
                List<W> decodeResponseArray = WWWRequestEncoder.DecodeResponseArray<W>(request1);
                foreach (W w in decodeResponseArray) {
                    // Enum.Parse throws on an unknown type name. The catch below then skips every
                    // remaining entry.
                    WealthType wealthType2 = (WealthType)Enum.Parse(typeof(WealthType), w.type);
                    Session.IntegrationService.Set(wealthType2, w.balance);
                    // Only the LIVES income timer is updated, and a zero value leaves the existing
                    // timer as it is.
                    if (wealthType2 == WealthType.LIVES && ((w.secondsTillNext != 0L))) {
                        Session.IntegrationService.SetSecondsTilNextIncome(wealthType2, w.secondsTillNext);
                    }
                }
            }
            catch (Exception ex) {
                Debug.LogError("Error while sync wealth: " + ex);
            }
        }));
    }



    #endregion Wealth

    #region Common

    public abstract void OnFirstRun();

    public IEnumerator RequestAuthCoroutine(AuthRequest request) {
        Debug.Log("RequestAuthCoroutine");
        yield return new WaitForSeconds(0.1f);
        WWWRequest auth = WWWRequestEncoder.EncodeRequestWWWPost(request);
        float startTime = Time.time;
        yield return StartCoroutine(auth.www.WaitForResponse());
        // The elapsed time is used only for the log line below.
        float finishTime = Time.time - startTime;
        Debug.LogWarning(Time.time + ": yield return auth");
        LoginToken loginToken = null;

        try
        {
            Debug.LogWarning(Time.time + ": Auth response received");
            // A transport failure becomes a plain Exception, so it skips the Error handler and
            // reaches the retry loop through the general catch.
            if (auth.www.exception != null) {
                throw new System.Exception("Connection problems: " + auth.www.exception);
            }

            loginToken = WWWRequestEncoder.DecodeResponse<LoginToken>(auth);
            Debug.LogWarning(Time.time + ": (" +finishTime + ") loginToken: " + loginToken + ". DeviceID: " + GlobalSetup.DeviceID);
        }
        catch (Error error) {
            Debug.LogWarning(Time.time + ": Error" + error);
            StatisticCollector.Error(LogType.Error, error.error, "RequestAuthCoroutine", true);
            // These codes end the login with no retry. Ready is still set, so waiters are
            // released.
            if (error.error == "TooManyDevices" || error.error == "AuthenticationException")
            {
                integrationCallback.OnConnectionFailed(error.error);
                Session.IntegrationService.Ready = true;
                yield break;
            }
            // Bad credentials clear the saved login and blank the request fields, so any later
            // retry with this request sends empty credentials. Ready is not set on this path.
            if (error.error == "InvalidArguments" || error.error == "LoginCredentialsWrong") {
                PlayerPrefs.DeleteKey("login");
                PlayerPrefs.DeleteKey("password");
                request.email = string.Empty;
                request.password = string.Empty;
                integrationCallback.OnLoginFailed(error.error);
                if (error.error == "LoginCredentialsWrong") {
                    loginCredintialsWrong= true;
                }
                yield break;
            }
            // Only this code sets Ready and then falls through to the retry loop. Global fallback
            // is turned off first.
            if (error.error == "Signature is wrong") {
                HTTP.Request.wwwGlobalFallback = false;
                integrationCallback.OnConnectionFailed(error.error);
            } else {
                integrationCallback.OnConnectionFailed(error.error);
                Session.IntegrationService.Ready = true;
                yield break;
            }
            Session.IntegrationService.Ready = true;
        }
        catch (Exception e) {
            Debug.LogError("Error while connecting:" + e);
            HTTP.Request.wwwGlobalFallback = false;
        }
        Debug.LogWarning(Time.time + ": loginToken? " + loginToken + " " + ((object)integrationCallback));

        if (loginToken != null) {
            // The first-try success path stores both CurrentAuth and LoginData. It then notifies
            // the callback before calling OnAuthorized.
            Session.IntegrationService.CurrentAuth = new AuthData(loginToken.loginToken);
            Session.IntegrationService.LoginData = new LoginData(loginToken);
            if (loginCredintialsWrong) {
                loginCredintialsWrong = false;
                integrationCallback.OnLoginFailed("LoginCredentialsWrong");
            } else {
                integrationCallback.OnAuthorizationSuccessSaveReady();
            }
            Debug.LogWarning("All ok, before OnAuthorized");
            OnAuthorized();
           Debug.LogWarning(Time.time + ": OnAuthorized();");
        }
        else {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // вообще-то говоря, нет смысла продолжать логин в отсутствии интернета, но мы все же постараемся залогиниться,
                // надеясь на то, что реально подключение есть, а просто клиент не знает

                Session.IntegrationService.Ready = true;
            }
            
            yield return new WaitForSeconds(1);
            // Each pass re-posts the same request. The coroutine ends only when a token decodes,
            // so with no network it keeps running for as long as its host object lives.
            while (true) {
                    Debug.Log(Time.time + ": while (true)");
                    auth = WWWRequestEncoder.EncodeRequestWWWPost(request);
                    yield return StartCoroutine(auth.www.WaitForResponse());

                    if (auth.www.exception != null) {
                        Debug.Log(Time.time + ": onFail(auth.error)" + auth.www.exception);
                    } else {
                        try {
                            loginToken = WWWRequestEncoder.DecodeResponse<LoginToken>(auth);
                        }
                        catch (Exception e) {
                            Debug.LogError("Error while connecting:" + e);
                            loginToken = null;
                        }
                        // A retry success stores only CurrentAuth and calls OnAuthorized. It does
                        // not set LoginData or notify integrationCallback.
                        if (loginToken != null) {
                            Session.IntegrationService.CurrentAuth = new AuthData(loginToken.loginToken);
                            OnAuthorized();
                            yield break;
                        }
                    }
                // Ready is set after every failed attempt, and the next attempt follows 60 seconds
                // later.
                Session.IntegrationService.Ready = true;
                yield return new WaitForSeconds(60);
            }
        }
    }

    /// <summary>
    /// A null request is logged and nothing is sent. The callback fires from Send's completion
    /// handler on success and on failure alike, so callers must check the exception themselves.
    /// </summary>
    protected IEnumerator SendPostRequest(Request request, Action<WWWRequest> callback) {
        if (request == null) {
            Debug.LogWarning("Request = null");
            yield break;
        }
        WWWRequest www = WWWRequestEncoder.EncodeRequestWWWPost(request);
        www.www.Send(request1 => {
            if (request1.exception != null) {
                Debug.Log("Exception while processing request " + www.www.exception);
                callback(www);// send it back to the client - need to read and retry any way
            } else {
                callback(www);
            }});
    }

    protected IEnumerator SendSimpleRequestToUrl(string url, Action<string> callback) {
        WWW www = new WWW(url);
        yield return www;
        if (!String.IsNullOrEmpty(www.error)) {
            Debug.LogError("Error while sending request to " + url + " error: " + www.error);
        }
        callback(www.text);
    }

    public void SetCallback(IntegrationCallback aCallback) {
        integrationCallback = aCallback;
    }

    public virtual void NotifyWhenLivesFull(bool onlyWhenEmpty) {
    }

    public string GetClientName() {
        // Returns an empty string until internal code assigns playerName.
        return playerName;
    }

    internal string playerName = String.Empty;

    public virtual string GetItemPrice(ItemType type) {
        // The localized template receives the numeric price from Session.IntegrationService as its
        // single argument.
        return String.Format(Localization.Get("msa_item_name_template"), Session.IntegrationService.GetItemPriceFloat(type));
    }

    public virtual void ReportHeroLevelUp(MonsterKind hero, int level) {
    }

    public virtual void ReportCampaignCompleted(Campaign campaign) {
    }

    public abstract string GetClientId();

    public abstract Language GetDefaultLanguage();

    public virtual ItemType[] ListAvailableRubiesPacks() {
        return rubiesForSell;
    }

    public virtual float GetAuthTimeout() {
        return 8;
    }

    public virtual bool CanLoginWithFacebook(){
        return PartnerSetup.CurrentPartnerConfig.CanLoginWithFb;
    }

    public virtual bool CanLoginWithOk()
    { return PartnerSetup.CurrentPartnerConfig.CanLoginWithOk; }

    public virtual string GetPartnerShareIcon()
    { return PartnerSetup.CurrentPartnerConfig.PartnerShareIcon; }

    public virtual bool CanShare()
    { return PartnerSetup.CurrentPartnerConfig.CanShare; }

    #endregion

    public abstract void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime);

    public abstract void ParseParams(string userid = "");

    public virtual bool OnExit() {
        return true;
    }

    public virtual void OnEnteredMenu()
    {
    }

    public virtual void OnEnteredCampaignMap()
    {

    }

    public virtual void OnEnteredMission()
    {
    }

    public virtual void OnLeftCampaignMap()
    {
    }

    public virtual void OnPause()
    {
        Debug.Log("Game pause");
    }

    /// <summary>
    /// Despite its name, this does exactly what the manual publish does.
    /// </summary>
    public void CallAutoStreamPublish(ShareObject shareObject) 
    {
        CallStreamPublishManual(shareObject);
    }

    /// <summary>
    /// Both branches end in CallStreamPublishManual, so the automatic flag changes nothing unless a
    /// subclass overrides a method.
    /// </summary>
    public virtual void CallStreamPublish(ShareObject shareObject, bool automatic=false)
    {
        if (automatic)
        {
            CallAutoStreamPublish(shareObject);
        } else{
            CallStreamPublishManual(shareObject);
        }
    }

    public void CallStreamPublishManual(ShareObject shareObject)
    {
        // Fullscreen is switched off before the share page is opened.
        Utils.SetFullscreen(false);

        string image = shareObject.imageUrl;
        string url = GetPartnerUrl();

        // Newlines become " \r\n" before URL-escaping. For example, "a\nb" turns into "a \r\nb",
        // and that string is then escaped.
        string message = WWW.EscapeURL(shareObject.message.Replace("\n", " \r\n"));
        string title = WWW.EscapeURL(shareObject.title.Replace("\n", " \r\n"));
        image = WWW.EscapeURL(image);
        url = WWW.EscapeURL(url);

        string link = "http://www.facebook.com/sharer.php?m2w&s=100&p[title]="
                      + title + "&p[summary]=" + message + "&p[url]="
                      + url + "&p[images][0]=" + image;
        Utils.OpenUrl(link, 723, 325);
    }

    /// <summary>
    /// This parameterless overload shares only the partner URL, with no title, text or image.
    /// </summary>
    public void CallStreamPublish()
    {
        string link = "http://www.facebook.com/sharer.php?u=" + WWW.EscapeURL(GetPartnerUrl());
        Utils.OpenUrl(link, 723, 325);
    }

    public virtual string GetClientSystemId() {
        // Subclasses that have no separate system id fall back to the client id.
        return GetClientId();
    }

    public virtual bool CanReadPrefs() {
        return true;
    }

    public virtual bool IsFriendsSupported() {
        return PartnerSetup.CurrentPartnerConfig.IsFriendsSupported;
    }

    public abstract void SyncFriends(string syncData);
    public abstract void OnAuthorized();

    public abstract void IncomeTimerEnded(WealthType wealthType);
}
