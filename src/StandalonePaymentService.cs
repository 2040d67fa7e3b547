using System;
using UnityEngine;

/// <summary>
/// Base of the payment services of the standalone builds: the player logs in by device (or stored
/// e-mail) and pays through the store's billing. Billing is not rebuilt here: a purchase is paid
/// only when TestBillingAnswer (set by tests alone) says so; otherwise it stays unpaid and nothing
/// is granted.
/// </summary>
public abstract class StandalonePaymentService : AbstractPaymentService
{
	/// <summary>
	/// The billing stand-in's answer for a purchase: paid when this returns true. Null (as the
	/// program leaves it) means every purchase is unpaid.
	/// </summary>
	public static Func<ItemType, bool> TestBillingAnswer;

	public override void Purchase(ItemType type)
	{
		if (TestBillingAnswer == null || !TestBillingAnswer(type))
		{
			Debug.Log("Purchase of " + type + " not paid");
			return;
		}
		if (type == ItemType.premium_account)
		{
			purchaseCallback(type, 1, 1);
		}
		else
		{
			int amount = IntegrationService.GetItemValue(type);
			purchaseCallback(type, Session.IntegrationService.Get(WealthType.RUBIES) + amount, amount);
		}
	}

	/// <summary>
	/// The store keeps no balance of its own, so there is nothing to tell it.
	/// </summary>
	public override void OnWealthChanged(WealthType type, int newValue, int delta, TransactionType txType, DateTime updateTime)
	{
	}

	public override void OnAuthorized()
	{
		SyncWealth();
	}

	/// <summary>
	/// The life the timer brought was added locally; the server's balance and next timer are fetched
	/// again.
	/// </summary>
	public override void IncomeTimerEnded(WealthType wealthType)
	{
		Session.IntegrationService.RemoveNextIncome(wealthType);
		SyncWealth();
	}
}
