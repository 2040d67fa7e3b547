/*
 * Payments for the Amazon partner are keyed to the device rather than a partner login. Init
 * replaces the given user id with GlobalSetup.DeviceID and passes it to the base and to Auth, then
 * sends "init" through CallSdkApi. Purchases and ruby deltas go out through CallSdkApi.
 * AmazonRubiesCallback and AmazonPremiumCallback bring updates back and can only raise the local
 * state through purchaseCallback.
 */
using System;
using UnityEngine;

internal class AmazonPaymentService : StandalonePaymentService {
    private const string SDK_JAVA_CLASS = "com.dalderio.amazon.AmazonAdapter";
    private string uid;

    public AmazonPaymentService() : base() {}

    public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid) {
        uid = GlobalSetup.DeviceID;
        base.Init(anPurchaseCallback, aCallback, uid);

        Auth(uid);
        CallSdkApi("init");
    }

    public override AuthRequest GetAuthRequest() {
        // This is the DUA device request keyed by uid, which Init has already set to the device
        // id.
        return new DeviceAuthRequest(uid, "DUA", string.Empty);
    }

    public override void Auth(string userID) {
        StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
    }
    
    public override void Purchase(ItemType type) {
        CallSdkApi("purchase", type.ToString());
    }

    public void AmazonRubiesCallback(string data) {
        Debug.Log("Seting rubies: " + data);
        // int.Parse throws on text that is not a whole number. Example: with 50 rubies held and
        // data "80", diff is 30 and the callback receives a new total of 80 and an amount of 30.
        int amountNow = int.Parse(data);
        int currentRubies = Session.IntegrationService.Get(WealthType.RUBIES);

        // A value equal to or below the local balance is ignored, so this path never lowers
        // rubies.
        if (amountNow > currentRubies) {
            int diff = amountNow - currentRubies;
            Debug.Log("syncedAmount > rubiesNow, difference: " + diff);
            purchaseCallback(ItemType.purchase_rubies, Session.IntegrationService.Get(WealthType.RUBIES) + diff, diff);
        }
    }

    public void AmazonPremiumCallback(string data) {
        Debug.Log("AmazonPremiumCallback() called");
        // Premium is granted only when the enchant is missing, so repeated notifications add
        // nothing.
        if (!Session.IntegrationService.HasEnchant(WealthType.PREMIUM_ACCOUNT)) {
            Debug.Log("Has no premium, adding premium account");
            purchaseCallback(ItemType.premium_account, 1, 1);
        }
    }

    public override void OnFirstRun() {
    }

    public override void SyncFriends(string syncData) {
    }

    public override string GetClientId() {
        // This always returns the device id, even after OverwriteUserId has changed the uid used
        // for auth.
        return GlobalSetup.DeviceID;
    }

    public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime) {
        // Only ruby changes are forwarded, as the signed delta; spending 5 rubies sends "-5".
        if (type == WealthType.RUBIES) {
            CallSdkApi("onRubiesChanged", delta.ToString());
        }
    }

    public override void ParseParams(string userid = "") {
    }

    public override void OnAuthorized() {
    }

    public override Language GetDefaultLanguage() {
        return Language.English;
    }
    
    public override string GetPartnerName() {
        return "AMAZON";
    }

    public override void OverwriteUserId(string userid) {
        uid = userid;
    }

    public override void InviteFriends() {
    }

    private static void CallSdkApi(string apiName, params object[] args) {
        Debug.Log("Unity3D "+ apiName +" calling with: " + args);
    }
}
