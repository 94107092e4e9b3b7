/*
 * Connects the game to the in-app purchase manager: init subscribes to its setup, purchase and
 * consume events, registers every diamond and skill point SKU and loads the store. A buy goes
 * through purchase; a successful purchase is then consumed. A successful consume is handed to
 * BuyDiamondController, as a diamond count for diamond SKUs or as the SKU itself for the others.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The game's glue to Android Native's Google Play billing: connects once with the SKUs the
    /// store window sells, buys, and hands a paid purchase, once consumed, to the store window.
    /// </summary>
    public static class GameBillingManagerExample
    {
        public static readonly string[] DiamondSKUs = { "diamond_1.01", "diamond_2.0", "diamond_3.01", "diamond_4.01", "diamond_5.01", "diamond_6.01" };
        /// <summary>
        /// Parallel to DiamondSKUs: the count at an index belongs to the SKU at the same index.
        /// </summary>
        public static readonly int[] DiamondCounts = { 60, 120, 450, 700, 1500, 2500 };
        public static readonly string[] SkillPointSKUs = { "frozen01", "frozen02" };

        private static AndroidInAppPurchaseManager connectedStore;

        public static bool isInited { get; private set; }

        public static void init()
        {
            // Repeat calls with the same manager instance do nothing; a different instance
            // subscribes and registers again.
            if (connectedStore == AndroidInAppPurchaseManager.instance)
            {
                return;
            }
            connectedStore = AndroidInAppPurchaseManager.instance;
            // Stays false until the setup callback reports success.
            isInited = false;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
            foreach (string sku in DiamondSKUs)
            {
                AndroidInAppPurchaseManager.instance.addProduct(sku);
            }
            foreach (string sku in SkillPointSKUs)
            {
                AndroidInAppPurchaseManager.instance.addProduct(sku);
            }
            AndroidInAppPurchaseManager.instance.loadStore();
        }

        public static void purchase(string sku)
        {
            AndroidInAppPurchaseManager.instance.purchase(sku);
        }

        private static void OnBillingConnected(BillingResult result)
        {
            isInited = result.isSuccess;
        }

        private static void OnProductPurchased(BillingResult result)
        {
            if (result.isSuccess)
            {
                // A paid purchase is consumed before anything is granted; the grant waits for
                // OnProductConsumed.
                AndroidInAppPurchaseManager.instance.consume(result.SKU);
            }
            else
            {
                Debug.Log("Purchase of " + result.SKU + " ended: " + result.message);
            }
        }

        private static void OnProductConsumed(BillingResult result)
        {
            // With no store window present, a consumed purchase grants nothing.
            if (!result.isSuccess || BuyDiamondController.Instance == null)
            {
                return;
            }
            // E.g. the third diamond SKU has index 2 and grants 450 diamonds; skill point SKUs
            // give -1 and are passed on as their SKU.
            int index = System.Array.IndexOf(DiamondSKUs, result.SKU);
            if (index >= 0)
            {
                BuyDiamondController.Instance.CompletePurchase(DiamondCounts[index]);
            }
            else
            {
                BuyDiamondController.Instance.CompletePurchase(result.SKU);
            }
        }
    }
}
