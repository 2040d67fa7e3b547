/*
 * A test payment service that authenticates by device id and grants every purchase at once,
 * without any store. Init stores the purchase callback and calls Auth. Purchase then reports
 * premium as a single unit, or adds the item's value to the current ruby balance. SyncFriends
 * deserializes a friend list, turns it into SyncFriend requests and posts them, passing the
 * server's reply to UpdateFriends.
 */
using System.Collections.Generic;
using UnityEngine;

class CheatsPaymentService : StandalonePaymentService
{
    /// <summary>
    /// This is set in Init and called by Purchase, so Purchase must not run before Init.
    /// </summary>
    private PurchaseCallback callback;
    public CheatsPaymentService() : base() { }

    public override AuthRequest GetAuthRequest()
    {
        return new DeviceAuthRequest(GlobalSetup.DeviceID, "DUA", string.Empty);
    }

    public override void Auth(string userID)
    {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }

    public override void ParseParams(string userid = "")
    {
    }

    public override void InviteFriends()
    {
    }
    
    public override string GetPartnerName()
    {
        return "DUA";
    }


    public override void OverwriteUserId(string userid)
    {

    }

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
    {
        base.Init(anPurchaseCallback, aCallback, userid);

        callback = anPurchaseCallback;
        Auth(userid);
    }

    public override void Purchase(ItemType type)
    {
        // Premium is reported as a total of 1 with an amount of 1, whatever the current state.
        if (type == ItemType.premium_account)
        {
            callback(type, 1, 1);
        }
        else
        {
            // Every other item counts as rubies: with 100 held and an item value of 50, the
            // callback gets 150 and 50.
            callback(type, Session.IntegrationService.Get(WealthType.RUBIES) + IntegrationService.GetItemValue(type),
                IntegrationService.GetItemValue(type));
        }
    }

    public override void OnFirstRun()
    {
    }

    public override void SyncFriends(string syncData)
    {
        // Returns early for an empty string or for the literal TestVKFriends value.
        if (string.IsNullOrEmpty(syncData) || syncData == "TestVKFriends")
            return;

        object data = Boomlagoon.JSON.JsonObject.Deserialize(syncData);
        // A deserialized Error is thrown to the caller rather than logged.
        if (data is Error)
            throw data as Error;

        // Only an array result is processed; any other object, or an empty array, sends nothing.
        if (data != null && data.GetType().IsArray)
        {
            SyncFriend[] tmp = (SyncFriend[]) data;
            if (tmp.Length > 0)
            {
                List<SyncFriend> syncFriends = new List<SyncFriend>();
                foreach (var s in (data as SyncFriend[]))
                    syncFriends.Add(s);
                

                // A fresh request is built from each friend's uid, name, photo and lastName, while
                // the original list also goes into SyncFriendsRequest.
                List<AbstractRequest> requests = new List<AbstractRequest>();
                foreach (var friend in syncFriends)
                    requests.Add(new SyncFriend(friend.uid, friend.name, friend.photo, friend.lastName));

                // The failure handler is empty, so failed syncs are silent; on success the decoded
                // friends go to UpdateFriends.
                StartCoroutine(Session.IntegrationService.SendPostRequestArray(Session.IntegrationService.SyncFriendsRequest(syncFriends), requests, request =>
                {
                    Debug.Log(request.www.ResponseText());
                    var r = WWWRequestEncoder.DecodeResponse<GetFriendsResponse>(request);
                    Session.IntegrationService.UpdateFriends(r.friends);
                }, request => { }));
            }
        }
    }

    public override string GetClientId()
    {
        return GlobalSetup.DeviceID;
    }
    
    public override Language GetDefaultLanguage()
    {
        return Language.English;
    }

}
