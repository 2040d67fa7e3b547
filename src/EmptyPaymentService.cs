/*
 * Implements the payment service contract with no effect: most overrides are empty, and the ones
 * with results return fixed values (English, the "EMPTY" partner name, an empty client id) plus an
 * auth request built from the device ID.
 */
using UnityEngine;
using System;

internal class EmptyPaymentService : AbstractPaymentService 
{
	private PurchaseCallback callback;

	public EmptyPaymentService()
	{
	}

	public override void InviteFriends()
	{
		// Only logs the partner name; no invitation is sent.
		Debug.Log("Inviting friends:"+GetPartnerName());
	}

	public override string GetPartnerName()
	{
		return "EMPTY";
	}

	public override void ParseParams(string userid = "")
	{
	}

	public override void IncomeTimerEnded(WealthType wealthType)
	{
	}

	public override void OverwriteUserId(string userid)
	{
	}

	public override AuthRequest GetAuthRequest()
	{
		// Authenticates by device ID, tagged with the same "EMPTY" value that GetPartnerName
		// returns.
		return new AuthRequest(GlobalSetup.DeviceID, "EMPTY");
	}

	public override void OnAuthorized()
	{
	}

	public override Language GetDefaultLanguage()
	{
		return Language.English;
	}

	public override void Auth(string userID)
	{
	}

	public override void Purchase(ItemType type)
	{
	}

	public override void OnFirstRun()
	{
	}

	public override void SyncFriends(string syncData)
	{
		
	}

	public override string GetClientId()
	{
		return string.Empty;
	}

	public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
	{	
		
	}
}
