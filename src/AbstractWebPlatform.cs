/*
 * Browser-hosted payment partners share this base class. It reads a user id and a data token from
 * the page URL, authorizes with the game server, and then keeps local wealth balances in step with
 * the server. Init hands the callbacks to the base and calls Auth, which sends the subclass's
 * GetAuthRequest through RequestAuthCoroutine. ParseParams has to run first so that uid and data
 * are filled in for that request. Once authorized, OnAuthorized starts an endless loop that polls
 * SyncWealth, while ProcessPayment and GameStolen cover paying and switching to the unknown
 * partner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

abstract class AbstractWebPlatform : AbstractPaymentService
{
    /// <summary>
    /// Starts as the ParseParams argument, is replaced by a uid= query value or by OverwriteUserId,
    /// and is returned by GetClientId.
    /// </summary>
    protected string uid;
    /// <summary>
    /// Value of the data= query parameter for subclasses to build their auth request from; it stays
    /// null when the URL has none.
    /// </summary>
    protected string data;

    private bool jsChecked;

    protected AbstractWebPlatform()
	{
        

    }

    public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
    {
    }

    public override void IncomeTimerEnded(WealthType wealthType)
    {
        // This only clears the pending income locally; the next timer value arrives with the
        // following SyncWealth response through SetSecondsTilNextIncome.
        Session.IntegrationService.RemoveNextIncome(wealthType);
    }

    public override void ParseParams(string userid = "")
    {
        uid = userid;
        // For example, "host/game?uid=42&data=abc" splits into "host/game", "uid=42" and
        // "data=abc", which gives uid "42" and data "abc".
        var array = Application.srcValue.Split('?', '&');

        // Without any '?' or '&' the split yields one piece, so uid keeps the argument value and
        // data is left untouched.
        if (array.Length > 1)
        {
            foreach (var t in array)
            {
                if (t.Contains("uid="))
                {
                    // A count of 2 splits only at the first '=', so a value that itself contains
                    // '=', such as padded base64, stays whole.
                    var tArray = t.Split(new[] {'='}, 2);
                    uid = tArray[1].Trim();
                }
                else if (t.Contains("data="))
                {
                    var tArray = t.Split(new[] { '=' }, 2);
                    data = tArray[1].Trim();
                }
            }
        }
    }

    public override void OverwriteUserId(string userid)
    {
        Debug.Log("Overwriting user id from " + uid + " / to:" + userid);
        uid = userid;
    }

    public override void Auth(string userID)
    {
        // userID plays no part here; the request and the ids it carries come entirely from the
        // subclass's GetAuthRequest.
        var request = GetAuthRequest();
        StartCoroutine(RequestAuthCoroutine(request));
    }

    public override void OnAuthorized()
    {
        Debug.Log("Authorized!");

        StartCoroutine(SyncWealthCoroutine());
    }

    private System.Collections.IEnumerator SyncWealthCoroutine()
    {
        // The loop never exits: the first sync runs one second after authorization, then every 21
        // seconds (20 s wait plus 1 s) for as long as the coroutine lives.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            SyncWealth();
            yield return new WaitForSeconds(20f);
        }
    }

    protected void ProcessPayment(InitPayment payment, Action<string> onSuccess)
    {
        // The server reply is decoded as a Payment and its externalLink goes to onSuccess; a null
        // result or a thrown Error is only logged, and onSuccess is not called.
        StartCoroutine(SendPostRequest(payment,request =>
        {
            try
            {
                var res = WWWRequestEncoder.DecodeResponse<Payment>(request);

                if (res != null)
                {
                    onSuccess(res.externalLink);
                }
                else
                {
                    Debug.Log("Failed to process a payment");
                }
            }
            catch (Error e)
            {
                Debug.Log("Error when processing payments:" + e);
            }
        }));
    }

    protected void SyncWealth()
    {
        var wealthRequest = Session.IntegrationService.GetWealthRequest();

        StartCoroutine(SendPostRequest(wealthRequest, request =>
        {
            // Server balances are applied only when no local transactions are still unreported, so
            // the poll cannot overwrite changes the server has not yet seen.
            if (Session.IntegrationService.GetUnreportedTransactionsCount() == 0)
            {
                try
                {
                    var wealthArr = WWWRequestEncoder.DecodeResponseArray<W>(request);
                    foreach (var item in wealthArr)
                    {
                        // Enum.Parse throws on an unknown type name; the catch below logs it, and
                        // any items after it in the array are not applied.
                        var wealthType = (WealthType) Enum.Parse(typeof (WealthType), item.type);
                        Session.IntegrationService.Set(wealthType, item.balance);
                        Session.IntegrationService.SetSecondsTilNextIncome(wealthType, item.secondsTillNext);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Error while sync wealth: " + e);
                }
            }
        }));
    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(anPurchaseCallback, aCallback, userid);

        Auth(userid);
    }

    public override void OnFirstRun()
    {
    }

    public override string GetClientId()
    {
        return uid;
    }

    protected void InitJsLocationCheck(string domain)
    {
        if (!jsChecked)
        {
            jsChecked = true;
        }
    }

    public void GameStolen(string data)
    {
        // A service that is already the unknown fallback returns here, so it does not report or
        // switch a second time.
        if (GetType() == typeof (UnknownPaymentService))
            return;

        Debug.Log("##########################################################################################");
        Debug.Log("##########################################################################################");
        Debug.Log("##########################################################################################");
        Debug.Log("#####################GAME IS STOLEN:CURRENT LOCATION:" + data +"#########################");
        Debug.Log("##########################################################################################");
        Debug.Log("##########################################################################################");
        Debug.Log("##########################################################################################");
        
        StatisticCollector.GameStolen(data);

        // Replaces the active payment system, so later payment calls go to the PartnerKind.Unknown
        // service rather than this one.
        Session.IntegrationService.SwitchPaymentSystem(PartnerKind.Unknown);
    }
}
