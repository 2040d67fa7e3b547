using UnityEngine;

/// <summary>
/// Service of a web build running on a site no partner config names: it logs in with the page's
/// uid (or the device id) and sells nothing.
/// </summary>
class UnknownPaymentService : AbstractWebPlatform
{
	public override AuthRequest GetAuthRequest()
	{
		return new AuthRequestWithData(string.IsNullOrEmpty(uid) ? GlobalSetup.DeviceID : uid, GetPartnerName(), data);
	}

	public override string GetPartnerName()
	{
		return "UNKNOWN";
	}

	public override void Purchase(ItemType type)
	{
		Debug.Log("Purchase of " + type + " not paid: unknown partner");
	}

	public override Language GetDefaultLanguage()
	{
		return Language.English;
	}

	public override void InviteFriends()
	{
		Debug.Log("Inviting friends is not supported by " + GetPartnerName());
	}

	public override void SyncFriends(string syncData)
	{
	}
}
