/*
 * Window that sells the bank item with identifier "adfree" through IAPManager. Start fills the
 * localized texts, subscribes to purchase results, sets the price label from the store product and
 * opens two frames later; a missing product closes the window instead. Buying first checks the
 * network and, if needed, starts purchasing. Each purchase result goes to a success, cancel or
 * failure handler. Success applies the item's drops and marks ads as cancelled, while cancel and
 * failure call the Load callbacks. The subscription is removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.Purchasing;

public class WindowCancelAdsController : WindowController
{
    [SerializeField]
    private GameObject _closeBtn;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private UILabel _sign;
    [SerializeField]
    private GameObject _buyBtn;
    [SerializeField]
    private UILabel _buyBtnLabel;

    /// <summary>
    /// Set by Load; cancel, failure and back-button closing call it with true, so Load has to run
    /// before any of them.
    /// </summary>
    private Action<bool> _callback;
    /// <summary>
    /// Optional second callback, run after the window closes on cancel or failure; a null value is
    /// skipped.
    /// </summary>
    private Action _callbackTwo;

    private BankLibItem _cancelAds;

    protected override void Start()
    {
        _description.text = LocaleManager.instance.GetItem("cancel-ads-descriprion");
        _sign.text = LocaleManager.instance.GetItem("cancel-ads-sign");

        base.Start();

        showHider = true;

        IAPManager.Instance.OnPurchaseProcessed += OnProductPurchaseRequestDone;

        UIEventListener.Get(_closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(_buyBtn).onClick += OnBuyClick;

        // The "adfree" bank item has to exist, because its identifier is also used as the
        // store-specific product id.
        _cancelAds = BankLibrary.instance.GetByIdentifier("adfree");
        SetProduct(_cancelAds.identifier);

        StartCoroutine(LoadCoroutine());
    }

    protected void SetProductForEditor()
    {
        _buyBtnLabel.text = _cancelAds.price + " руб.";
    }

    protected void SetProduct(string productStoreSpecificId)
    {
        Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);
        if (product != null)
        {
            string price = product.metadata.localizedPriceString;
            // The label is the localized price string followed directly by the ISO code, so
            // "$0.99" and "USD" give "$0.99USD".
            _buyBtnLabel.text = price.ToString() + product.metadata.isoCurrencyCode;
        }
        else
        {
            Debug.LogWarning("Product is null!");
            // With no store product there is nothing to sell, so the window closes while still
            // inside Start.
            Close(false, true);
        }
    }

    public void Load(Action<bool> callback)
    {
        _callback = callback;
    }

    public void Load(Action<bool> callback, Action callbackTwo)
    {
        _callback = callback;
        _callbackTwo = callbackTwo;
    }

    /// <summary>
    /// Open is deferred two end-of-frame waits past Start, then Open adds its own frame waits
    /// before showing.
    /// </summary>
    private IEnumerator LoadCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Open();
    }

    private void OnCloseClick(GameObject btn)
    {
        Close(false, true);
    }

    public override void CloseViaBackButton(bool forced = false)
    {
        _callback(true);

        base.CloseViaBackButton(forced);
    }

    private void OnBuyClick(GameObject btn)
    {
        if (!DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));

            return;
        }

        if (!IAPManager.Instance.IsInitialized())
        {
            // When purchasing is not initialised yet, the buy request is sent from the success
            // action, and the failure action shows the internet alert instead.
            IAPManager.Instance.InitializePurchasing(
                () =>
                {
                    Debug.Log("BANK ITEM ID: " + _cancelAds.identifier);
                    IAPManager.Instance.Buy(_cancelAds.identifier);
                },
                () =>
                {
                    WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("internet-alert"));
                }
            );
        }
        else
        {
            Debug.Log("BANK ITEM ID: " + _cancelAds.identifier);
            IAPManager.Instance.Buy(_cancelAds.identifier);
        }
    }

    private void OnPurchaseFail(string obj)
    {
        _callback(true);

        Debug.Log("purchase failed. message: " + obj);
        Close(false, true);

        if (_callbackTwo != null)
        {
            _callbackTwo();
        }
    }

    protected void OnPurchaseCancel()
    {
        _callback(true);

        Debug.Log("purchase canceled. ");
        Close(false, true);

        if (_callbackTwo != null)
        {
            _callbackTwo();
        }
    }

    /// <summary>
    /// Runs for every purchase IAPManager reports while this window is subscribed, and passes the
    /// product id on to the success and failure handlers.
    /// </summary>
    protected void OnProductPurchaseRequestDone(string productStoreSpecificId, PurchaseResult purchaseResult)
    {
        switch (purchaseResult)
        {
            case PurchaseResult.success:
                Debug.Log("Purchase success");
                OnPurchaseSuccesful(productStoreSpecificId);
                break;
            case PurchaseResult.cancel:
                Debug.Log("Purchase canceled");
                OnPurchaseCancel();
                break;
            case PurchaseResult.failure:
                Debug.Log("Purchase failed");
                OnPurchaseFail(productStoreSpecificId);
                break;
        }
    }

    protected void OnPurchaseSuccesful(string productStoreSpecificId)
    {
        // Rewards come from the bank item matching the purchased id, so that item must exist in
        // BankLibrary.
        Drops purchaseRewards = BankLibrary.instance.GetByIdentifier(productStoreSpecificId).drops;
        UserData.instance.ApplyDrops(purchaseRewards);

        if (GlobalSceneManager.instance.IsMapScene())
        {
            MapUI.instance.UpdateLifeTime();
        }

        Product purchasedProduct = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);

        MapUI.instance.HideCancelAdsButton();

        Close(false, true);

        UserData.instance.adsCanceled = true;

        // Without store metadata, only the drops, the ad-free flag and a save are applied; payment
        // totals, ad status and revenue reporting are skipped.
        if (purchasedProduct == null)
        {
            UserData.instance.Save(true);

            return;
        }

        // Convert.ToInt32 rounds the decimal price to the nearest integer, with halves going to
        // the even value, so 149.50 becomes 150 and 0.99 becomes 1.
        UserData.instance.PaymentsAmount += Convert.ToInt32(purchasedProduct.metadata.localizedPrice);
        UserData.instance.PaymentsCount++;

        AdvertisementManager.Instance.UpdateAdsStatus(AdsStatus.NoInterstitional);
        AdvertisementManager.Instance.UpdateCancelAdsBtn();
        Debug.Log(string.Format("Purchased: prId = {0}, price = {1}, currency = {2}", productStoreSpecificId, purchasedProduct.metadata.localizedPrice.ToString(), purchasedProduct.metadata.isoCurrencyCode));
        AppsFlyerHelper.SendRevenue(purchasedProduct.metadata.localizedPrice.ToString(), productStoreSpecificId);
    }

    /// <summary>
    /// Unsubscribing here stops the IAP event from calling into a destroyed window.
    /// </summary>
    private void OnDestroy()
    {
        IAPManager.Instance.OnPurchaseProcessed -= OnProductPurchaseRequestDone;
    }
}
