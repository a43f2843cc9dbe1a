using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store (Unity IAP): it sells the bank library's products and tells the windows how each
/// purchase ended. The goods are given by the window that listens to OnPurchaseProcessed.
/// </summary>
public class IAPManager : IStoreListener
{
    #region Fields
    private const string ADFREE_IDENTIFIER = "adfree";

    private static IAPManager _instance;

    private IExtensionProvider storeExtensionProvider;

    private Action onInitialized;

    private Action onInitializeFailed;
    #endregion

    #region Properties
    /// <summary>
    /// Made on first use; the store is not initialised until InitializePurchasing is called.
    /// </summary>
    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Null until the store has initialised.
    /// </summary>
    public IStoreController storeController { get; private set; }

    /// <summary>
    /// Raised for every purchase that ends, with the product's store id and how it ended.
    /// </summary>
    public event Action<string, PurchaseResult> OnPurchaseProcessed;
    #endregion

    #region Methods
    public bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// Initialises the store with every identifier of the bank library. onSuccess runs at once when
    /// the store is already initialised; either callback may be null.
    /// </summary>
    public void InitializePurchasing(Action onSuccess = null, Action onFail = null)
    {
        if (IsInitialized())
        {
            if (onSuccess != null)
            {
                onSuccess();
            }
            return;
        }

        onInitialized = onSuccess;
        onInitializeFailed = onFail;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (string identifier in BankLibrary.instance.identifiers)
        {
            // Removing the ads is bought once; bows and lives are bought again and again.
            builder.AddProduct(identifier, identifier == ADFREE_IDENTIFIER ? ProductType.NonConsumable : ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Starts the purchase of a product by its store id. A product the store does not sell ends
    /// at once as a failure.
    /// </summary>
    public void Buy(string storeSpecificId)
    {
        if (!IsInitialized())
        {
            Debug.Log("IAP: buy " + storeSpecificId + ": the store is not initialized");
            OnPurchaseProcessedInvoke(storeSpecificId, PurchaseResult.failure);
            return;
        }

        Product product = storeController.products.WithStoreSpecificID(storeSpecificId);

        if (product != null && product.availableToPurchase)
        {
            Debug.Log("IAP: buy " + storeSpecificId);
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("IAP: buy " + storeSpecificId + ": the product is not available");
            OnPurchaseProcessedInvoke(storeSpecificId, PurchaseResult.failure);
        }
    }

    private void OnPurchaseProcessedInvoke(string storeSpecificId, PurchaseResult result)
    {
        if (OnPurchaseProcessed != null)
        {
            OnPurchaseProcessed(storeSpecificId, result);
        }
    }
    #endregion

    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP: initialized");
        storeController = controller;
        storeExtensionProvider = extensions;

        Action callback = onInitialized;
        onInitialized = null;
        onInitializeFailed = null;
        if (callback != null)
        {
            callback();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP: initialization failed: " + error);

        Action callback = onInitializeFailed;
        onInitialized = null;
        onInitializeFailed = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// The store has taken the player's payment: the listeners give the goods, and the purchase is
    /// completed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string storeSpecificId = args.purchasedProduct.definition.storeSpecificId;
        Debug.Log("IAP: purchased " + storeSpecificId);
        OnPurchaseProcessedInvoke(storeSpecificId, PurchaseResult.success);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string storeSpecificId = product.definition.storeSpecificId;
        Debug.Log("IAP: purchase of " + storeSpecificId + " failed: " + failureReason);
        OnPurchaseProcessedInvoke(storeSpecificId, failureReason == PurchaseFailureReason.UserCancelled ? PurchaseResult.cancel : PurchaseResult.failure);
    }
    #endregion
}
