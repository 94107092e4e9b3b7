// Stand-in for Android Native's Google Play billing (AndroidInAppPurchaseManager): a store that
// lists its catalog with prices and answers every purchase unpaid, each answer a frame later. Only a test's own call sets
// Paid; a test can also make the store unreachable, so that it never answers.
using System;
using System.Collections.Generic;

public class GoogleProductTemplate
{
    public string SKU { get; set; }
    public float Price { get; set; }
    public string PriceCurrencyCode { get; set; }
    public string LocalizedPrice { get; set; }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();
    internal readonly HashSet<string> purchased = new HashSet<string>();
}

public class BillingResult
{
    public bool isSuccess { get; internal set; }
    public string message { get; internal set; }
    public string SKU { get; internal set; }
}

public class AndroidInAppPurchaseManager
{
    /// <summary>The store's catalog: SKU and price in US dollars.</summary>
    static readonly Dictionary<string, float> catalog = new Dictionary<string, float>
    {
        { "diamond_1.01", 0.99f }, { "diamond_2.0", 1.99f }, { "diamond_3.01", 6.99f }, { "diamond_4.01", 9.99f },
        { "diamond_5.01", 19.99f }, { "diamond_6.01", 29.99f }, { "frozen01", 0.99f }, { "frozen02", 5.99f }
    };

    static AndroidInAppPurchaseManager client;

    public static AndroidInAppPurchaseManager instance
    {
        get { return client ?? (client = new AndroidInAppPurchaseManager()); }
    }

    /// <summary>For tests only: the next purchases are paid.</summary>
    public static bool Paid;
    /// <summary>For tests only: false makes the store never answer.</summary>
    public static bool Reachable = true;

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    readonly List<string> skus = new List<string>();

    public AndroidInventory Inventory { get; } = new AndroidInventory();
    bool connected;

    static AndroidInAppPurchaseManager()
    {
        UnityEngine.Host.OnReset(() => { client = null; Paid = false; Reachable = true; ActionBillingSetupFinished = null; ActionProductPurchased = null; ActionProductConsumed = null; });
    }

    public void addProduct(string sku)
    {
        if (!skus.Contains(sku)) skus.Add(sku);
    }

    public void loadStore()
    {
        if (!Reachable) return;
        Inventory.Products.Clear();
        foreach (var sku in skus)
            if (catalog.TryGetValue(sku, out float price))
                Inventory.Products.Add(new GoogleProductTemplate
                {
                    SKU = sku, Price = price, PriceCurrencyCode = "USD",
                    LocalizedPrice = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
                });
        UnityEngine.Host.NextFrame(() =>
        {
            connected = true;
            ActionBillingSetupFinished?.Invoke(new BillingResult { isSuccess = true, message = "connected" });
        });
    }

    public void purchase(string sku)
    {
        if (!connected) return;
        bool paid = Paid && catalog.ContainsKey(sku);
        UnityEngine.Host.NextFrame(() =>
        {
            if (paid) Inventory.purchased.Add(sku);
            ActionProductPurchased?.Invoke(new BillingResult { isSuccess = paid, SKU = sku, message = paid ? "purchased" : "unpaid" });
        });
    }

    public void consume(string sku)
    {
        bool owned = Inventory.purchased.Remove(sku);
        ActionProductConsumed?.Invoke(new BillingResult { isSuccess = owned, SKU = sku, message = owned ? "consumed" : "not owned" });
    }
}
