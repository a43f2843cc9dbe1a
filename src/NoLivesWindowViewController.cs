/*
 * Offers the infinite-life purchase inside the no-lives window. Start blocks map panning and zoom,
 * hides the view when there is no network, and initializes the in-app store first if needed. It
 * then fills the title and localized price and wires the buy button and the purchase-result event.
 * A result is routed by outcome, and success applies the bank item's drops, records payment
 * totals, reports revenue and closes the window. OnDestroy restores touch input and unhooks both
 * handlers.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Garmerel.Native.Crossplatform;

public class NoLivesWindowViewController : MonoBehaviour
{
    [SerializeField]
    private GameObject button;

    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel price;

    [SerializeField]
    private NoLivesWindowController _windowController;

    private WindowBankItem _windowBankItem;
    
    /// <summary>
    /// The store id of the infinite-life bank item. It is set in Start and used for every product
    /// lookup here.
    /// </summary>
    private string STORE_IDENTIFIER;
    
    private void Start()
    {
        // Touch movement and zoom stay off while this view exists, and OnDestroy turns them back
        // on.
        TouchMove.touchAvailable = false;
        TouchZoom.touchAvailable = false;

        if (!DeviceInfo.IsNetworkAvailable())
        {
            gameObject.SetActive(false);
            return;
        }

        // While the store initializes, the view is hidden and a loading overlay is shown. The
        // success callback fills the view and reactivates it, while the failure callback removes
        // the overlay and keeps the view hidden.
        if (!IAPManager.Instance.IsInitialized())
        {
            gameObject.SetActive(false);
            WindowsManager.instance.ShowLoading();
            IAPManager.Instance.InitializePurchasing(() =>
            {
                WindowsManager.instance.HideLoading();
                STORE_IDENTIFIER = BankLibrary.instance.GetInfiniteIdentifier();

                UIEventListener.Get(button).onClick += OnButtonClick;
                IAPManager.Instance.OnPurchaseProcessed += OnProductPurchaseRequestDone;

                // The store must know this id, because the metadata reads below require a product.
                Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(STORE_IDENTIFIER);

                title.text = LocaleManager.instance.GetItem(BuffLibrary.instance.GetItem(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR).title);
                // The price text joins the localized price and the ISO code, so 0.99 with USD
                // gives "0.99 USD".
                price.text = product.metadata.localizedPrice.ToString() + " " + product.metadata.isoCurrencyCode;
                _windowBankItem = new WindowBankItem
                {
                    identifier = STORE_IDENTIFIER,
                    price = product.metadata.localizedPrice.ToString() + " " + product.metadata.isoCurrencyCode,
                    amount = BankLibrary.instance.GetByIdentifier(STORE_IDENTIFIER).amount
                };

                gameObject.SetActive(true);
            },
            () =>
            {
                WindowsManager.instance.HideLoading();
                gameObject.SetActive(false);
            });
        }
        else
        {
            // When the store is already initialized, the same setup runs at once without the
            // overlay, and the view stays active.
            STORE_IDENTIFIER = BankLibrary.instance.GetInfiniteIdentifier();

            UIEventListener.Get(button).onClick += OnButtonClick;
            IAPManager.Instance.OnPurchaseProcessed += OnProductPurchaseRequestDone;

            Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(STORE_IDENTIFIER);

            title.text = LocaleManager.instance.GetItem(BuffLibrary.instance.GetItem(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR).title);
            price.text = product.metadata.localizedPrice.ToString() + " " + product.metadata.isoCurrencyCode;
            _windowBankItem = new WindowBankItem
            {
                identifier = STORE_IDENTIFIER,
                price = product.metadata.localizedPrice.ToString() + " " + product.metadata.isoCurrencyCode,
                amount = BankLibrary.instance.GetByIdentifier(STORE_IDENTIFIER).amount
            };
        }
    }

    private void OnDestroy()
    {
        TouchMove.touchAvailable = true;
        TouchZoom.touchAvailable = true;

        UIEventListener.Get(button).onClick -= OnButtonClick;
        IAPManager.Instance.OnPurchaseProcessed -= OnProductPurchaseRequestDone;
    }

    private void OnButtonClick(GameObject btn)
    {
        Debug.Log("BANK ITEM ID: " + _windowBankItem.identifier);
        // The network is checked again at click time, because it may have dropped since Start.
        if (!DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
            return;
        }

        // The outcome arrives later through OnPurchaseProcessed, in OnProductPurchaseRequestDone.
        IAPManager.Instance.Buy(_windowBankItem.identifier);
    }

    private void OnProductPurchaseRequestDone(string storeSpecificId, PurchaseResult purchaseResult)
    {
        // Only these three results are handled, and any other value does nothing.
        switch (purchaseResult)
        {
            case PurchaseResult.success:
                OnPurchaseSuccesful(storeSpecificId);
                break;
            case PurchaseResult.cancel:
                OnPurchaseCancel(storeSpecificId);
                break;
            case PurchaseResult.failure:
                OnPurchaseFail(storeSpecificId);
                break;
        }
    }

    private void OnPurchaseFail(string obj)
    {
        Debug.Log("purchase failed. message: " + obj);
    }

    private void OnPurchaseCancel(string cancelMessage)
    {
        Debug.Log("purchase cancel ");
    }

    private void OnPurchaseSuccesful(string productStoreSpecificId)
    {
        // The drops come from the bank entry for the purchased id and are applied before the
        // product lookup, so the reward is given even when no product is found.
        Drops p = BankLibrary.instance.GetByIdentifier(productStoreSpecificId).drops;
        UserData.instance.ApplyDrops(p);

        if (GlobalSceneManager.instance.IsMapScene())
        {
            MapUI.instance.UpdateLifeTime();
        }

        Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);

        // Without a product, no payment totals or revenue are recorded, but the user data is still
        // saved.
        if (product == null)
        {
            UserData.instance.Save();
            return;
        }

        // Convert.ToInt32 rounds the decimal price to the nearest integer, with ties going to
        // even. So 0.99 adds 1 and 2.5 adds 2.
        UserData.instance.PaymentsAmount += Convert.ToInt32(product.metadata.localizedPrice);
        UserData.instance.PaymentsCount++;

        // FB_AND builds call UpdateAdsStatus here instead of UserData.Save.
        if (Main.instance.pfevents.BuildName() == PFEvents.FB_AND)
        {
            AdvertisementManager.Instance.UpdateAdsStatus(true,true,"");
        }
        else
        {
            UserData.instance.Save();
        }

        Debug.Log(string.Format("Purchased: prId = {0}, price = {1}, currency = {2}", productStoreSpecificId, 
            product.metadata.localizedPrice.ToString(), product.metadata.isoCurrencyCode));

        AppsFlyerHelper.SendRevenue(product.metadata.localizedPrice.ToString(), productStoreSpecificId);
        
        _windowController.Close();
    }
}
