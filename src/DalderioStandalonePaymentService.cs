using UnityEngine;

/// <summary>
/// Payment service of the standalone build: logs in by device id, with the e-mail and password the
/// player stored (log-in form) when there are any; no social network.
/// </summary>
public class DalderioStandalonePaymentService : StandalonePaymentService
{
	private string uid;

	public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
	{
		base.Init(anPurchaseCallback, aCallback, userid);
		Auth(userid);
	}

	public override AuthRequest GetAuthRequest()
	{
		DeviceAuthRequest request = new DeviceAuthRequest(GetClientId(), "DUA", string.Empty);
		request.email = PlayerPrefs.GetString("login", string.Empty);
		request.password = PlayerPrefs.GetString("password", string.Empty);
		return request;
	}

	public override void Auth(string userID)
	{
		StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
	}

	public override string GetClientId()
	{
		return string.IsNullOrEmpty(uid) ? GlobalSetup.DeviceID : uid;
	}

	public override void OverwriteUserId(string userid)
	{
		uid = userid;
	}

	public override string GetPartnerName()
	{
		return "DUA";
	}

	public override Language GetDefaultLanguage()
	{
		return Language.English;
	}

	public override void ParseParams(string userid = "")
	{
		if (!string.IsNullOrEmpty(userid)) uid = userid;
	}

	public override void OnFirstRun()
	{
	}

	/// <summary>
	/// No social network here: the friend list is the one the server keeps for this player.
	/// </summary>
	public override void OnAuthorized()
	{
		base.OnAuthorized();
		Session.IntegrationService.StartFriendsRequest();
	}

	public override void InviteFriends()
	{
		Debug.Log("Inviting friends is not supported by " + GetPartnerName());
	}

	public override void SyncFriends(string syncData)
	{
	}
}
