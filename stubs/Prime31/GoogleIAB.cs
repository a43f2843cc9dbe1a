// Stands in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo): billing is supported online; queries answer the skus asked with prices from store_prices;
// every purchase answers failed (unpaid) unless a test sets StandIn.Store.AnswerPaid.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

public class GoogleSkuInfo
{
    public string title { get; internal set; }
    public string price { get; internal set; }
    public string type { get; internal set; }
    public string description { get; internal set; }
    public string productId { get; internal set; }
    public long priceAmountMicros { get; internal set; }
    public string priceCurrencyCode { get; internal set; }
}

public class GooglePurchase
{
    public string packageName { get; internal set; }
    public string orderId { get; internal set; }
    public string productId { get; internal set; }
    public string developerPayload { get; internal set; }
    public string type { get; internal set; }
    public long purchaseTime { get; internal set; }
    public int purchaseState { get; internal set; }
    public string purchaseToken { get; internal set; }
}

/// <summary>The plugin's events (raised later, never inside the call).</summary>
public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported() => billingSupportedEvent?.Invoke();
    internal static void BillingNotSupported(string m) => billingNotSupportedEvent?.Invoke(m);
    internal static void InventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) => queryInventorySucceededEvent?.Invoke(p, s);
    internal static void InventoryFailed(string m) => queryInventoryFailedEvent?.Invoke(m);
    internal static void PurchaseSucceeded(GooglePurchase p) => purchaseSucceededEvent?.Invoke(p);
    internal static void PurchaseFailed(string m, int code) => purchaseFailedEvent?.Invoke(m, code);
    internal static void ConsumeSucceeded(GooglePurchase p) => consumePurchaseSucceededEvent?.Invoke(p);
    internal static void ConsumeFailed(string m) => consumePurchaseFailedEvent?.Invoke(m);
}

public static class GoogleIAB
{
    static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
    static int orders;

    /// <summary>
    /// This stub ignores publicKey and contacts no billing service: support is decided only by
    /// Later.Online, while the real plugin connects to Google Play's billing service.
    /// </summary>
    public static void init(string publicKey)
    {
        Debug.Log("[iab] init");
        Later.Run(() => { if (Later.Online) GoogleIABManager.BillingSupported(); else GoogleIABManager.BillingNotSupported("Billing service unavailable on device (offline)"); });
    }

    public static void queryInventory(string[] skus)
    {
        var asked = (skus ?? new string[0]).ToList();
        Later.Run(() =>
        {
            if (!Later.Online) { GoogleIABManager.InventoryFailed("Error refreshing inventory (offline)"); return; }
            // Every requested sku comes back, titled with its own id and priced from Store,
            // whereas Google Play answers only for products it lists.
            var infos = asked.Select(sku =>
            {
                decimal price = Store.PriceOf(sku);
                return new GoogleSkuInfo
                {
                    productId = sku, title = sku, description = "", type = "inapp",
                    price = Store.PriceText(price) + " " + Store.Currency, priceAmountMicros = (long)(price * 1000000m), priceCurrencyCode = Store.Currency,
                };
            }).ToList();
            Debug.Log("[iab] inventory: " + string.Join(", ", infos.Select(i => i.productId + "=" + i.price)));
            GoogleIABManager.InventorySucceeded(owned.ToList(), infos);
        });
    }

    public static void purchaseProduct(string sku) => purchaseProduct(sku, "");

    public static void purchaseProduct(string sku, string developerPayload)
    {
        Later.Run(() =>
        {
            // No purchase screen appears in this stub: the outcome depends only on
            // Store.AnswerPaid and Later.Online.
            if (!Store.AnswerPaid || !Later.Online)
            {
                Debug.Log("[iab] purchase " + sku + ": unpaid");
                GoogleIABManager.PurchaseFailed("Payment declined. (response: 6:Error)", 6);
                return;
            }
            var purchase = new GooglePurchase
            {
                packageName = Application.identifier, orderId = "GPA.standin-" + ++orders, productId = sku, developerPayload = developerPayload,
                type = "inapp", purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = "standin-token-" + orders,
            };
            owned.Add(purchase);
            Debug.Log("[iab] purchase " + sku + ": paid (test switch)");
            GoogleIABManager.PurchaseSucceeded(purchase);
        });
    }

    public static void consumeProduct(string sku)
    {
        Later.Run(() =>
        {
            GooglePurchase purchase = owned.FirstOrDefault(p => p.productId == sku);
            if (purchase == null) { GoogleIABManager.ConsumeFailed("Item not owned: " + sku); return; }
            owned.Remove(purchase);
            GoogleIABManager.ConsumeSucceeded(purchase);
        });
    }
}
