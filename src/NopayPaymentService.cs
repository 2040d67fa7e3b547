using UnityEngine;

/// <summary>
/// The standalone service of a build that sells nothing: no packs are offered and every purchase is
/// refused.
/// </summary>
public class NopayPaymentService : DalderioStandalonePaymentService
{
	public override void Purchase(ItemType type)
	{
		Debug.Log("Purchases are disabled, " + type + " not bought");
	}

	public override ItemType[] ListAvailableRubiesPacks()
	{
		return new ItemType[0];
	}

	public override string GetPartnerName()
	{
		return "NOPAY";
	}
}
