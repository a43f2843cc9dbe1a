/*
 * Drives the special-offer purchase window. On start it finds the bank item tied to the current
 * target, fills its labels from the store product and opens itself two frames later. Callers pass
 * one or two callbacks through Load, which must run before Start. The close button, back button,
 * offer timeout, purchase cancel and purchase failure each call the first callback (false only on
 * timeout), close the window and then run the optional second callback; a successful purchase
 * skips the first callback. Purchase results arrive through the IAP manager's event for the
 * object's lifetime, while the offer-state event is tied to enable and disable.
 */
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;


public class WindowSpecialOfferController : WindowController
{

    [SerializeField]
    private GameObject _closeBtn;

    [SerializeField]
    private UILabel _currentBows;

    [SerializeField]
    private UILabel _fakeBow;

    [SerializeField]
    private GameObject _buyBtn;

    [SerializeField]
    private UILabel _buyBtnLabel;
    [SerializeField]
    private UILabel _saleLabel;

    /// <summary>
    /// Receives true when the user closes, goes back, cancels or fails a purchase, and false when
    /// the offer expires; it is invoked directly, so Load must set it before any handler runs.
    /// </summary>
    private Action<bool> _callback;
    /// <summary>
    /// Optional follow-up run after the window closes on every exit path, including a successful
    /// purchase.
    /// </summary>
    private Action _callbackTwo;

    /// <summary>
    /// Bank entry whose targetId matches the current target; its identifier is both the store id
    /// priced in SetProduct and the id passed to Buy.
    /// </summary>
    private BankLibItem _specialOffer;

    protected override void Start()
    {
        _saleLabel.text = LocaleManager.instance.GetItem("special-offer-discount");
        int targetId = TargetLibrary.instance.FindTargetId();

        // A target id of 0 means there is no offer: returning here skips base.Start, every
        // subscription and the open coroutine, so the window never opens.
        if (targetId == 0)
        {
            return;
        }

        base.Start();

        showHider = true;

        // Purchase results come back later through this event rather than from Buy; OnDestroy
        // removes the handler.
        IAPManager.Instance.OnPurchaseProcessed += OnProductPurchaseRequestDone;

        UIEventListener.Get(_closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(_buyBtn).onClick += OnBuyClick;

        // List.Find yields null when no item matches, and the next steps read the result directly,
        // so the target must have a bank item.
        _specialOffer = BankLibrary.instance.items.Find((BankLibItem i) =>
        {
            return i.targetId == targetId;
        });
        string[] allBanksIdentifiers = BankLibrary.instance.identifiers.ToArray();

        SetProduct(_specialOffer.identifier);
        StartCoroutine(LoadCoroutine());
    }

    /// <summary>
    /// Fills the labels from the library item alone, with a fixed currency suffix, without asking
    /// the store.
    /// </summary>
    protected void SetProductForEditor()
    {
        _currentBows.text = _specialOffer.amount.ToString();
        _fakeBow.text = _specialOffer.fakePrice.ToString();

        _buyBtnLabel.text = _specialOffer.price + " руб.";
    }

    /// <summary>
    /// The localized price and ISO code are joined with no separator, so "1.99" and "USD" show as
    /// "1.99USD". If the store has no product with this id, it logs a warning and closes without
    /// calling either callback.
    /// </summary>
    protected void SetProduct(string productStoreSpecificId)
    {
        Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);

        if (product != null)
        {
            _currentBows.text = _specialOffer.amount.ToString();
            _fakeBow.text = _specialOffer.fakePrice.ToString();

            string localizedPriceString = product.metadata.localizedPriceString;

            _buyBtnLabel.text = localizedPriceString + product.metadata.isoCurrencyCode;
        }
        else
        {
            Debug.LogWarning("Product is null!");
            Close(false, true);
        }
    }

	/// <summary>
	/// Only stores the callback; ShowOffer calls this right after instantiation, which comes before
	/// Unity runs Start.
	/// </summary>
	public void Load(Action<bool> callback )
	{
        this._callback = callback;
    }

	public void Load(Action<bool> callback, Action callbackTwo)
	{
		this._callback = callback;
		_callbackTwo = callbackTwo;
	}

	/// <summary>
	/// Waits for two end-of-frame points before Open(true), so opening happens after Start and
	/// SetProduct have set the labels.
	/// </summary>
	private IEnumerator LoadCoroutine()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Open(true);
	}

    #region callbacks
	/// <summary>
	/// This handler is live only while the object is enabled, unlike the purchase handler, which
	/// lasts until destruction.
	/// </summary>
	private void OnEnable()
    {
        SaleManager.Instance.onOfferStateChange += OnSpecialOfferTimeout;
    }

    private void OnDisable()
    {
        SaleManager.Instance.onOfferStateChange -= OnSpecialOfferTimeout;
    }

    /// <summary>
    /// Runs on every offer-state change; only when SaleManager says the offer should no longer show
    /// does it report false, close and run the follow-up.
    /// </summary>
    private void OnSpecialOfferTimeout()
    {
        if (!SaleManager.Instance.NeedShow())
        {
            _callback(false);
        
            Close(false, true);
		
			if(_callbackTwo != null)
			{
				_callbackTwo();
			}
        }
    }

    private void OnCloseClick(GameObject btn)
    {
        _callback(true);
        Close(false, true);

		if(_callbackTwo != null)
		{
			_callbackTwo();
		}
	}

    public override void CloseViaBackButton(bool forced = false)
    {
        _callback(true);
        base.CloseViaBackButton(forced);

		if(_callbackTwo != null)
		{
			_callbackTwo();
		}
    }

    /// <summary>
    /// Without a network connection only an error window opens and this window stays up; otherwise
    /// the purchase starts and OnProductPurchaseRequestDone handles its result.
    /// </summary>
    private void OnBuyClick(GameObject btn)
    {
        if (!DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
        }
        else
        {
            Debug.Log("BANK ITEM ID: " + _specialOffer.identifier);

            IAPManager.Instance.Buy(_specialOffer.identifier);
        }
    }

    private void OnPurchaseFail(string obj)
    {
        _callback(true);
        Debug.Log("purchase failed. message: " + obj);

        Close(false, true);

		if(_callbackTwo != null)
		{
			_callbackTwo();
		}
	}

    protected void OnPurchaseCancel()
    {
        _callback(true);
        Debug.Log("purchase canceled. ");

        Close(false, true);

		if(_callbackTwo != null)
		{
			_callbackTwo();
		}
	}

    /// <summary>
    /// Any PurchaseResult value other than these three is ignored and the window stays open.
    /// </summary>
    protected void OnProductPurchaseRequestDone(string productStoreSpecificId, PurchaseResult purchaseResult)
    {
        switch (purchaseResult)
        {
            case PurchaseResult.success:
            {
                Debug.Log("Purchase success");
                OnPurchaseSuccesful(productStoreSpecificId);
            }
            break;
            case PurchaseResult.cancel:
            {
                Debug.Log("Purchase canceled");
                OnPurchaseCancel();
            }
            break;
            case PurchaseResult.failure:
            {
                Debug.Log("Purchase failed");
                OnPurchaseFail(productStoreSpecificId);
            }
            break;
        }
    }

    /// <summary>
    /// Marks the offer accepted, credits the amount for the purchased id (not _specialOffer) to
    /// currency item 2 by name and updates ad status before closing. Revenue is reported last, and
    /// only if the store still lists the product.
    /// </summary>
    protected void OnPurchaseSuccesful(string productStoreSpecificId)
    {
        SaleManager.Instance.ChangeOfferState(SpecialOfferState.hideAfterAccept);
        
        int bowCount = BankLibrary.instance.GetByIdentifier(productStoreSpecificId).amount;
        UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, bowCount);
        Debug.Log("Add bows: " + bowCount);
        
        AdvertisementManager.Instance.UpdateAdsStatus(true, true);
        
        Close(false, true);

        if (_callbackTwo != null)
        {
            _callbackTwo();
        }
        
        Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);
        
        if(product == null){ return; }
        
        AppsFlyerHelper.SendRevenue(product.metadata.localizedPrice.ToString(), productStoreSpecificId);
    }

    #endregion

    /// <summary>
    /// If Start returned early the handler was never added, and removing it from a C# event then
    /// does nothing.
    /// </summary>
    private void OnDestroy()
    {
        IAPManager.Instance.OnPurchaseProcessed -= OnProductPurchaseRequestDone;
    }
}
