/*
 * Returns the payment service attached to a GameObject and creates one by partner kind when
 * needed. An existing AbstractPaymentService is reused with only its callback swapped, unless
 * replace is true. Otherwise a new component is added according to PartnerSetup.Partner. A newly
 * added component is returned without Init being called on it.
 */
using System;
using UnityEngine;

public class PaymentSystemFactory
{
    public static IPaymentService CreatePaymentService(GameObject gameObject, PurchaseCallback purchaseCallback, IntegrationCallback aCallback, string uid, bool replace = false) {

        var paymentService = gameObject.GetComponent<AbstractPaymentService>();

        // With replace true, the existing component is not removed; the new one is added alongside
        // it.
        if (paymentService != null && !replace) {
            paymentService.SetCallback(aCallback);
            return paymentService;
        }

        // Cheats and DalderioStandalone share one service. Any unlisted partner throws.
        switch (PartnerSetup.Partner) {
            case PartnerKind.None:
                paymentService = gameObject.AddComponent<EmptyPaymentService>();
                break;
            case PartnerKind.Cheats:
                paymentService = gameObject.AddComponent<DalderioStandalonePaymentService>();
                break;
            case PartnerKind.Nopay:
                paymentService = gameObject.AddComponent<NopayPaymentService>();
                break;
            case PartnerKind.DalderioStandalone:
                paymentService = gameObject.AddComponent<DalderioStandalonePaymentService>();
                break;
            default:
                throw new ArgumentException("Cannot detect payment service for " + PartnerSetup.Partner);
        }

        return paymentService;
    }
}
