using UnityEngine;

/// <summary>
/// Log-in with the OK social network on Android, taking over from the device's payment service.
/// The network's sign-in is a stand-in that never logs anybody in, so the account stays the one of
/// the service taken over; once authorized, the local progress it brought along is compared with
/// the server save and the merge dialog is offered when they differ.
/// </summary>
public class OkAndroidPaymentService : ProxyPaymentService
{
	public SessionPlayer localProgress;
	public string localDescription;
	public string localHash;

	public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
	{
		base.Init(anPurchaseCallback, aCallback, userid);
		Auth(userid);
	}

	public override AuthRequest GetAuthRequest()
	{
		if (paymentService != null) return paymentService.GetAuthRequest();
		return new DeviceAuthRequest(GlobalSetup.DeviceID, "DUA", string.Empty);
	}

	public override void Auth(string userID)
	{
		Debug.Log("OK sign-in: not logged in, keeping the current account");
		StartCoroutine(RequestAuthCoroutine(GetAuthRequest()));
	}

	public override void InviteFriends()
	{
		Debug.Log("Inviting friends: OK sign-in not available");
	}

	public override void OnAuthorized()
	{
		base.OnAuthorized();
		if (localProgress == null) return;
		SessionPlayer progress = localProgress;
		string description = localDescription;
		string hash = localHash;
		localProgress = null;
		StartCoroutine(SendPostRequest(Session.IntegrationService.SaveInfoRequest(), request =>
		{
			try
			{
				SaveLogInfo logInfo = WWWRequestEncoder.DecodeResponse<SaveLogInfo>(request);
				if (logInfo != null && logInfo.saveHash != hash)
				{
					Session.IntegrationService.ShowMergeDialog(progress, description, logInfo);
				}
			}
			catch (Error e)
			{
				Debug.Log("No server save to merge with: " + e.error);
			}
		}));
	}
}
