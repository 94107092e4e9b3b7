/*
 * Accepts only one fixed SKU as valid, always finishes each purchase result it receives and
 * supplies no Android public key.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GoogleMobileAdsDemoHandler : IInAppPurchaseHandler {
    private readonly string[] validSkus =
    {
        "android.test.purchased"
    };

    public void OnInAppPurchaseFinished(IInAppPurchaseResult result) {
        result.FinishPurchase();
    }


    public bool IsValidPurchase(string sku) {
        foreach (string validSku in validSkus) {
            if (sku == validSku) {
                return true;
            }
        }
        return false;
    }


    public string AndroidPublicKey {
        get {
            return null;
        }
    }
}
