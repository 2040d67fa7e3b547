/*
 * Forwards billing, device, friends and wealth calls to the wrapped paymentService whenever one is
 * set. Without one, it answers from local fallbacks: the upper-cased partner name, its own stored
 * user id or the device ID, and English. It keeps its own user id alongside the wrapped service's.
 * Authorization and an ended income timer both lead to a wealth sync.
 */
using System;
using UnityEngine;

/// <summary>
/// Base of the services that log in through a social network and hand everything else (store,
/// device, wealth) to the payment service they took over from (paymentService). Without one, a
/// purchase stays unpaid, as billing is not rebuilt here.
/// </summary>
public abstract class ProxyPaymentService : AbstractPaymentService
{
	public AbstractPaymentService paymentService;
	private string userId;

	public override void Init(PurchaseCallback anPurchaseCallback, IntegrationCallback aCallback, string userid)
	{
		base.Init(anPurchaseCallback, aCallback, userid);
		// An empty or null id keeps the one stored earlier, so a later Init without an id does not
		// clear it.
		if (!string.IsNullOrEmpty(userid)) userId = userid;
	}

	public override string GetPartnerName()
	{
		return paymentService != null ? paymentService.GetPartnerName() : PartnerSetup.Partner.ToString().ToUpperInvariant();
	}

	public override void OverwriteUserId(string userid)
	{
		// Unlike Init and ParseParams, this stores even an empty id, which sends GetClientId back
		// to the device ID when no paymentService is set.
		userId = userid;
		if (paymentService != null) paymentService.OverwriteUserId(userid);
	}

	public override void Purchase(ItemType type)
	{
		if (paymentService != null)
		{
			paymentService.Purchase(type);
		}
		else
		{
			Debug.Log("Purchase of " + type + " not paid: no billing for " + GetPartnerName());
		}
	}

	public override void OnFirstRun()
	{
		if (paymentService != null) paymentService.OnFirstRun();
	}

	public override void SyncFriends(string syncData)
	{
		if (paymentService != null) paymentService.SyncFriends(syncData);
	}

	public override string GetClientId()
	{
		if (paymentService != null) return paymentService.GetClientId();
		// With no wrapped service and userId "abc", this returns "abc"; with userId empty, it
		// returns GlobalSetup.DeviceID.
		return string.IsNullOrEmpty(userId) ? GlobalSetup.DeviceID : userId;
	}

	public override Language GetDefaultLanguage()
	{
		return paymentService != null ? paymentService.GetDefaultLanguage() : Language.English;
	}

	public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
	{
		if (paymentService != null) paymentService.OnWealthChanged(type, newValue, delta, txType, updateTime);
	}

	public override void ParseParams(string userid = "")
	{
		if (!string.IsNullOrEmpty(userid)) userId = userid;
	}

	public override void OnAuthorized()
	{
		SyncWealth();
	}

	public override void IncomeTimerEnded(WealthType wealthType)
	{
		Session.IntegrationService.RemoveNextIncome(wealthType);
		SyncWealth();
	}
}
