/*
 * Wraps Google Play in-app billing behind a lazily created singleton with three flows: product
 * lookup, purchase and consumption. Init subscribes handlers to the GoogleIABManager events and
 * starts GoogleIAB. Results come back through those events and are passed to callbacks held in
 * fields. Product info comes from one inventory query: the caller that starts it is stored in a
 * queue keyed by its callback, and callers after a success are answered from the cached list. A
 * successful purchase is consumed at once and sent to a server call, whose reply reports success
 * to the purchase callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook;


public class BankManager  
{

    public enum productRetrieveResults
    {
        success,
        connection_problems,
        cant_purchase
    }
   
    public enum productPurchaseResults
    {
        success,
        canceled,
        failed
    }
    #region singleton

    private static BankManager _instance;
    private BankManager() { }
    /// <summary>
    /// The instance is created on first access, and the private constructor makes this property the
    /// only way to get one.
    /// </summary>
    public static BankManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BankManager();
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// This is the internal state of the product query; only not_called, pending, success and
    /// failed are assigned in this class.
    /// </summary>
    protected enum productRetrieveStates {
        success,
        not_called,
        pending,
        cant_connect,
        cant_purchase,
        failed
    }
    protected bool isInited = false;
    protected productRetrieveStates productRequestState = productRetrieveStates.not_called;

    List<GoogleSkuInfo> products;
	/// <summary>
	/// Each queued callback is the key, and the product ids it asked for are the value.
	/// </summary>
	Dictionary<System.Action<productRetrieveResults, List<GoogleSkuInfo>>, string[]> productRequestQueue;

    protected System.Action<productPurchaseResults, string> purchaseCallback;
    protected System.Action<string, productPurchaseResults> restoreTransactionCallback;
    protected System.Action<productPurchaseResults, string> consumeCallback;
    protected string purchaseCallbackProductIdentifier;
    protected string consumeCallbackProductIdentifier;
    protected bool isRestoringTransactions;
    protected bool isActivePurchase;

    /// <summary>
    /// isInited becomes true only in BillingSupportedEvent, after the billing backend answers, not
    /// when this method returns.
    /// </summary>
    public void Init() {
        if (!isInited)
        {

			productRequestQueue = new Dictionary<System.Action<productRetrieveResults, List<GoogleSkuInfo>>, string[]>();

            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
           
            GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        }
    }

    public bool isCanMakePayments
    {
        get
        {
            // Always true; no store check is made here.
            return true;
        }
    }
    #region “ниализаци€ In-App Billing

    void BillingSupportedEvent()
    {
        Debug.Log("_billingSupportedEvent");
        isInited = true;

    }
    void BillingNotSupportedEvent(string msg)
    {
        Debug.Log("_billingNotSupportedEvent");
    }

    #endregion
    #region ѕолучение информации о товарах

    void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
    {
        Debug.Log("_queryInventorySucceededEvent");
        // The full sku list is cached so later GetProducts calls can be answered without a new
        // query.
        products = skuInfos;
        productRequestState = productRetrieveStates.success;

        foreach(var clback in productRequestQueue.Keys)
        { 
            // Each callback receives only the products whose ids it requested: for a request of
            // "a" and "b" against inventory a and c, the list holds just a.
            clback(productRetrieveResults.success, products.Where(a=>productRequestQueue[clback].Contains(a.productId)).ToList());
        }
        productRequestQueue.Clear();
    }

    void QueryInventoryFailedEvent(string msg)
    {
        Debug.Log("_queryInventoryFailedEvent");
        productRequestState = productRetrieveStates.failed;
        foreach (var clback in productRequestQueue.Keys)
        {
            clback(productRetrieveResults.cant_purchase, new List<GoogleSkuInfo>());
        }
        // Clearing the queue after the failure callbacks, with the state set to failed, lets the
        // next GetProducts start a new query.
        productRequestQueue.Clear();
    }

    public void GetProducts(System.Action<productRetrieveResults, List<GoogleSkuInfo>> clback, string[] productIdentifiers)
    {
        if (!isInited)
        {
            Debug.Log("bank manager init");
            Init();
        }
        // Three cases follow. Success answers at once from the cache; not_called or failed starts
        // a query and queues the callback; in pending neither branch runs, so the callback is
        // neither called nor stored.
        if (productRequestState == productRetrieveStates.success)
        {
			Debug.Log ("product requst already done. calling callback with success result");
			if (clback != null) {
				clback (productRetrieveResults.success, products.Where (a => productIdentifiers.Contains (a.productId)).ToList ());
			}
        }
        else if (productRequestState == productRetrieveStates.not_called || productRequestState == productRetrieveStates.failed)
        {
            // A null id array or a null callback returns before any query starts, so the state
            // stays unchanged.
            if (productIdentifiers == null)
            {
                return;
            }

            if (clback == null)
            {
                return;
            }
			Debug.Log ("starting bank products request");
			GoogleIAB.queryInventory(productIdentifiers);
            productRequestState = productRetrieveStates.pending;
			productRequestQueue.Add (clback, productIdentifiers);
        }

    }
    #endregion
    #region ѕокупка продукта

    void PurchaseCompleteAwaitingVerificationEvent(string msg1, string msg2)
    {
        Debug.Log("_purchaseCompleteAwaitingVerificationEvent");
    }

    void PurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("_purchaseSucceededEvent");
        // The product is consumed right away with no consume callback, which also replaces any
        // callback that a pending Consume had stored.
        BankManager.instance.Consume(purchase.productId, null);

        // The purchase token, package name and product id go to the server, and the purchase
        // callback runs only from the server's reply.
        Main.instance.pfevents.PurchaseAndroid(purchase.purchaseToken, purchase.packageName, purchase.productId, OnPurchaseServerCallback);
    }

    void OnPurchaseServerCallback(string productIdentifier)
    {
        Debug.Log("_purchaseSucceededEvent");

        if (purchaseCallback != null)
        {
            // Reports the sku stored by Purchase, not the productIdentifier argument from the
            // server.
            purchaseCallback(productPurchaseResults.success, this.purchaseCallbackProductIdentifier);
        }
        purchaseCallback = null;
    }

    void PurchaseFailedEvent(string msg, int response)
    {
        Debug.Log("_purchaseFailedEvent:" + msg + " / response: " + response);

        if (purchaseCallback != null)
        {
            // Only this exact message text counts as a cancel; any other failure message reports
            // failed.
            if (msg == "User canceled. (response: -1005:User cancelled)")
            {
                purchaseCallback(productPurchaseResults.canceled, this.purchaseCallbackProductIdentifier);
            }
            else {
                purchaseCallback(productPurchaseResults.failed, this.purchaseCallbackProductIdentifier);
            }
        }
        purchaseCallback = null;
    }

    public void Purchase(System.Action<productPurchaseResults, string> clback, string sku)
    {
        Debug.Log("Purchase!!!");
        // A new purchase clears the restore state and replaces any earlier callback and sku, so
        // only one purchase callback is tracked at a time.
        this.restoreTransactionCallback = null;
        this.isRestoringTransactions = false;
        this.isActivePurchase = true;

        this.purchaseCallback = clback;
        this.purchaseCallbackProductIdentifier = sku;
        

        GoogleIAB.purchaseProduct(sku);
    }

    #endregion
    #region ѕотребление продукта

    void ConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("_consumePurchaseSucceededEvent");

        if (consumeCallback != null)
        {
            consumeCallback(productPurchaseResults.success, consumeCallbackProductIdentifier);
        }
        consumeCallback = null;
    }

    void ConsumePurchaseFailedEvent(string msg)
    {
        Debug.Log("_consumePurchaseFailedEvent");
        if (consumeCallback != null)
        {
            consumeCallback(productPurchaseResults.failed, consumeCallbackProductIdentifier);
        }
        consumeCallback = null;
    }

    public void Consume(string sku, System.Action<productPurchaseResults, string> clback)
    {
        // Like purchases, only one consume callback and sku are held; a second Consume before the
        // event replaces the first.
        consumeCallback = clback;
        consumeCallbackProductIdentifier = sku;

        GoogleIAB.consumeProduct(sku);
    }

    #endregion
}
