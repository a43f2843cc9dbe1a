/*
 * Runs a currency shop window with two sets of portrait and landscape views. One set offers a
 * rewarded video and the other does not; Load picks the set by whether an ad mediator is ready and
 * the config allows video. Load then wires buttons, starts the video cooldown countdown and
 * subscribes to purchase results, and builds shop items from BankLibrary identifiers sorted by
 * their digits. A coroutine repositions the grids and opens the window. The free button asks the
 * server for a timestamp, shows an ad when the cooldown has passed, and OnShowAd grants the reward
 * and restarts the once-per-call countdown in Time.
 */
using System.Collections;
using UnityEngine;
using DorbeVans;
using System;
using System.Collections.Generic;
using Garmerel;
using System.Text.RegularExpressions;
using AppsFlyerSDK;
using UnityEngine.Purchasing;


/// <summary>
/// One shop entry as shown in the window; fakeAmount above zero turns on an extra amount label, and
/// the two flags turn on the offer and sale badges.
/// </summary>
public class WindowBankItem
{
    public string identifier;
    public string price;
    public int amount;
    public int fakeAmount;
    public bool bestOffer;
    public bool bestSale;
}



public class WindowBankController : OrientableWindowController
{
    private WindowBankView viewLandscape;
    private WindowBankView viewPortrait;

    [SerializeField]
    private GameObject uiLandscapeNormal;

    [SerializeField]
    private GameObject uiPortraitNormal;

    [SerializeField]
    private GameObject uiLandscapeNormalPaid;

    [SerializeField]
    private GameObject uiPortraitNormalPaid;

    private Action onCloseCallback;

    [SerializeField]
    private WindowBankView viewLandscapeNormal;

    [SerializeField]
    private WindowBankView viewPortraitNormal;

    [SerializeField]
    private WindowBankView viewLandscapeNormalPaid;

    [SerializeField]
    private WindowBankView viewPortraitNormalPaid;

    /// <summary>
    /// Shared between Load, Time, SetWatchVideo and OnShowAd: canWatchVideo stops the countdown,
    /// serverTime and startWatch feed the new lastTimeBank after an ad, and _time is the clock the
    /// countdown counts from.
    /// </summary>
    private bool canWatchVideo;
    private int serverTime;
    private int startWatch;

    private bool hasMediator = false;

    /// <summary>
    /// SetViewController must run before SetButtons, SetEnableFreeBtn and Time, because those use
    /// viewLandscape and viewPortrait, which it assigns.
    /// </summary>
    public void Load(Action onCloseCallback = null)
    {
        this.onCloseCallback = onCloseCallback;
        hasMediator = AdvertisementManager.Instance.CheckReadyFlag();

        if (hasMediator)
        {
            AdvertisementManager.Instance.OnReadyAdEventReceived += OnAdReady;
        }

        Debug.Log(String.Format("Bank: hasMediator = {0}; paid = {1}", hasMediator, UserData.instance.paid));
        SetViewController();
        SetButtons();
		
		// This first cooldown check uses the device timestamp. With deltaWatch 300, lastTimeBank
		// 1000 and now 1100, 100 is not above 300, so with a mediator the countdown starts and its
		// first tick shows 300 - 101 = 199 seconds.
		_time = DorbeVan.GetTimestamp();
		if (_time - UserData.instance.lastTimeBank > Controls.instance.deltaWatch)
        {
            canWatchVideo = true;
        }
		else if (hasMediator) 
        {
			viewLandscape.label.fontSize = 80;
    		viewPortrait.label.fontSize = 80;
			Time();
        }

        SetEnableFreeBtn(canWatchVideo);
		
        IAPManager.Instance.OnPurchaseProcessed += OnProductPurchaseRequestDone;


        // Items are added to the chosen views only; LoadCoroutine then opens the window.
        List<WindowBankItem> windowItems = CreateWindowItems(GetSortedStoreSpecificIdsList());
        VisualizeWindowItems(windowItems);
    }

    protected void VisualizeWindowItems(List<WindowBankItem> windowItems)
    {
        if (windowItems != null)
        {
            foreach (WindowBankItem item in windowItems)
            {
                // Each item is added to both orientation views, and both its button and its icon
                // get the click handler, so either part starts a purchase.
                WindowBankItemStruct landscapeItem = viewLandscape.AddItem(item);

                UIEventListener.Get(landscapeItem.button).onClick += OnBankItemClick;
                UIEventListener.Get(landscapeItem.icon).onClick += OnBankItemClick;

                WindowBankItemStruct portraitItem = viewPortrait.AddItem(item);

                UIEventListener.Get(portraitItem.button).onClick += OnBankItemClick;
                UIEventListener.Get(portraitItem.icon).onClick += OnBankItemClick;
            }
        }
        StartCoroutine(LoadCoroutine());
    }

    private List<string> GetSortedStoreSpecificIdsList()
    {
        // Copied so the removals below do not change BankLibrary's own list; List.Remove takes out
        // only the first match and ignores missing entries.
        List<string> productStoreSpecificIds = new List<string>(BankLibrary.instance.identifiers);
        productStoreSpecificIds.Remove("infinite_1hour");
        productStoreSpecificIds.Remove("infinite_1_hour");
        productStoreSpecificIds.Remove("adfree");
        productStoreSpecificIds.Sort(compare);
        return productStoreSpecificIds;
    }

    static readonly Regex rxNonDigits = new Regex(@"[^\d]+");

    /// <summary>
    /// Orders identifiers by the number formed from their digits, so "currency_45" comes before
    /// "currency_120", while plain string order would put "currency_120" first. Each identifier
    /// must contain a digit, since int.Parse throws on an empty or null string.
    /// </summary>
    protected int compare(string a, string b)
    {
        a = CleanStringOfNonDigits(a);
        b = CleanStringOfNonDigits(b);

        int int_a = int.Parse(a);
        int int_b = int.Parse(b);
        return int_a.CompareTo(int_b);
    }
    private string CleanStringOfNonDigits(string s)
    {
        if (String.IsNullOrEmpty(s))
            return s;

        // All digit runs are joined, so "a1b2" becomes "12".
        string res = rxNonDigits.Replace(s, string.Empty);

        return res;
    }

    int _time;
	/// <summary>
	/// One countdown tick. A destroyed window compares equal to null under Unity's overloaded ==,
	/// so a tick that arrives after the window is gone stops here.
	/// </summary>
	void Time()
	{
		if (this == null) 
        {
			Debug.Log("paid: this is null!");
            return;
        }
		if (gameObject == null) 
        {
			Debug.Log("paid: gameObject is null!");
            return;
        }
        if (viewLandscape == null)
        {
            Debug.Log("paid: viewLandscape is null!");
            return;
        }
        if (viewPortrait == null)
        {
            Debug.Log("paid: viewPortrait is null!");
            return;
        }

        if (viewPortrait.label == null) 
        {
			Debug.Log("paid: viewPortrait.label is null!");
            return;
        }
        if (viewLandscape.label == null)
        {
            Debug.Log("paid: viewLandscape.label is null!");
            return;
        }

        // _time moves forward by one per call, so the countdown counts one second for each
        // rescheduled call.
        _time++;
        int dT = Controls.instance.deltaWatch - (_time - UserData.instance.lastTimeBank);

        // When the cooldown is over, the free button is enabled, the label shows the watch-video
        // text at the smaller size, and no further tick is scheduled.
        if (dT <= 0)
        {
            canWatchVideo = true;
            SetEnableFreeBtn(canWatchVideo);
            string text = LocaleManager.instance.GetItem("watch-video");
            viewLandscape.label.fontSize = 50;
            viewPortrait.label.fontSize = 50;
            viewLandscape.label.text = text;
            viewPortrait.label.text = text;
            return;
        }

        string timeStr = dT.SecondsToTime(false, true, true);
        viewLandscape.label.text = timeStr;
        viewPortrait.label.text = timeStr;

        // Ticks continue only while video is still locked; the reward path sets canWatchVideo
        // false again before restarting them.
        if (!canWatchVideo)
            this.Invoke(1, Time);
    }

    protected void OnFreeClick(GameObject btn)
    {
        Debug.Log("OnFreeClick");
        if (hasMediator)
        {
            // Taken off first, so a click after a failed one does not add it twice.
            AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;
            AdvertisementManager.Instance.OnAdShownEventReceived += OnShowAd;
        }

        // The button stays disabled while the connection and server time are checked, so repeated
        // clicks cannot start a second request; a failed connection check turns it back on.
        SetEnableFreeBtn(false);
        NetworkChecker.CheckConnection(() =>
        {
            ServerTimestampHandler.Get(SetWatchVideo);
        }, () =>
        {
            SetEnableFreeBtn(true);
        });
    }
    private void SetEnableFreeBtn(bool isEnable)
    {
        viewLandscape.freeBtn.GetComponent<BoxCollider>().enabled = isEnable;
        viewPortrait.freeBtn.GetComponent<BoxCollider>().enabled = isEnable;
    }

    /// <summary>
    /// The cooldown is checked again against server time, and here an elapsed time equal to
    /// deltaWatch is enough. startWatch records the device time so OnShowAd can add how long the ad
    /// took.
    /// </summary>
    private void SetWatchVideo(TALTETRA.Request.ResponseStatus status)
    {
        if (status == TALTETRA.Request.ResponseStatus.SUCCESS)
        {
            Debug.Log("Ready to watch video");
            serverTime = ServerTimestampHandler.Timestamp;
            canWatchVideo = ((serverTime - UserData.instance.lastTimeBank >= Controls.instance.deltaWatch));
            startWatch = DorbeVan.GetTimestamp();
            if (canWatchVideo)
            {
                Debug.Log("Watch it!");
                AdvertisementManager.Instance.ShowAdvertisement();
                // canWatchVideo is true here, so this turns the free button back on while the ad
                // is shown.
                SetEnableFreeBtn(canWatchVideo);
            }
            else
            {
                Debug.Log("Cant watch it!");
                // The countdown restarts from server time, replacing the device time set in Load.
                _time = serverTime;
                viewLandscape.label.fontSize = 80;
                viewPortrait.label.fontSize = 80;
                Time();
            }
        }
        else
        {
            // With no server timestamp, the ad handler added on click is removed and the button is
            // usable again.
            AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;
            SetEnableFreeBtn(true);
        }
    }

    /// <summary>
    /// Removing a handler that was never added does nothing for a C# event, so all three are
    /// removed whatever Load did.
    /// </summary>
    void OnDestroy()
    {
        AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;
        AdvertisementManager.Instance.OnReadyAdEventReceived -= OnAdReady;
        IAPManager.Instance.OnPurchaseProcessed -= OnProductPurchaseRequestDone;
    }

    /// <summary>
    /// Only removes itself after the first ready event; isReady is not read.
    /// </summary>
    void OnAdReady(bool isReady)
    {
        AdvertisementManager.Instance.OnReadyAdEventReceived -= OnAdReady;
    }

    private void OnShowAd(AdResult result)
    {
        // Unsubscribing first makes each click handle at most one ad result.
        AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;

        switch (result)
        {
            case AdResult.Failed:
                // On failure the window closes and an error is shown whose callback opens the bank
                // again.
                Close(false, true);
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("error"), LocaleManager.instance.GetItem("error-unity-ads"), () =>
                {
                    WindowsManager.instance.ShowBank();
                });
                break;
            case AdResult.Skipped:
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("windows-info-video-ads-title"), LocaleManager.instance.GetItem("window-video-ads-not_viewed"), null);
                break;
            default:
                canWatchVideo = false;
                // The new cooldown start is server time plus the device seconds the ad took:
                // serverTime 5000, startWatch 200 and now 230 give lastTimeBank 5030.
                UserData.instance.lastTimeBank = serverTime + (DorbeVan.GetTimestamp() - startWatch);
                // With _time equal to lastTimeBank, the next tick shows deltaWatch - 1 seconds
                // left.
                _time = UserData.instance.lastTimeBank;
                UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(Currency.Money).name, Controls.instance.freeBows);
                SetEnableFreeBtn(canWatchVideo);
                viewLandscape.label.fontSize = 80;
                viewPortrait.label.fontSize = 80;

                this.Invoke(1, Time);
                break;
        }
    }

    protected void OnCloseClick(GameObject btn, bool isPressed)
    {
        // onPress fires on both press and release, so the window closes on press only.
        if (isPressed)
        {
            Close(false, true); 
        }
    }

    protected void OnBankItemClick(GameObject btn)
    {
        // The clicked object is the button or icon child returned by WindowBankView.AddItem, so
        // its parent is the item root that holds the identifier.
        WindowBankItemController controller = btn.transform.parent.gameObject.GetComponent<WindowBankItemController>();
        string storeSpecificId = controller.identifier;
        Debug.Log("BANK ITEM ID: " + storeSpecificId);
        if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
        }
        else
        {
            // The outcome comes back through OnPurchaseProcessed to OnProductPurchaseRequestDone.
            IAPManager.Instance.Buy(storeSpecificId);
        }
    }

    private void SetViewController()
    {
        // All four view roots are hidden first; only the video set gets its label and free amount
        // text here.
        uiLandscapeNormal.SetActive(false);
        uiPortraitNormal.SetActive(false);
        uiLandscapeNormalPaid.SetActive(false);
        uiPortraitNormalPaid.SetActive(false);
        if ((hasMediator) && (!Controls.instance.doNotShowVideo)) 
        {
			Debug.Log("paid: 1");
            viewLandscape = viewLandscapeNormal;
            viewLandscape.label.text = LocaleManager.instance.GetItem("watch-video");
            viewLandscape.freeMoney.text = Controls.instance.freeBows.ToString();
            viewPortrait = viewPortraitNormal;
            viewPortrait.label.text = LocaleManager.instance.GetItem("watch-video");
            viewPortrait.freeMoney.text = Controls.instance.freeBows.ToString();
            uiLandscape = uiLandscapeNormal;
            uiPortrait = uiPortraitNormal;
        } 
        else 
        {
			Debug.Log("paid: 2");
            viewLandscape = viewLandscapeNormalPaid;
            viewPortrait = viewPortraitNormalPaid;

            uiLandscape = uiLandscapeNormalPaid;
            uiPortrait = uiPortraitNormalPaid;
        }
    }

    private void SetButtons()
    {
        UIEventListener.Get(viewLandscape.closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(viewPortrait.closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(viewLandscape.freeBtn).onClick += OnFreeClick;
        UIEventListener.Get(viewPortrait.freeBtn).onClick += OnFreeClick;
    }

    private bool IsAuth()
    {
        return SettingsManager.IsSynchronized();
    }

    private void OnAuthPanelClick(GameObject btn)
    {
        FacebookAuthorizer authorizer = new FacebookAuthorizer(btn, (bool isChange, string platform) =>
        {
            onAuthorizationComplete();
        });

        authorizer.Authorize();
    }

    void onAuthorizationComplete()
    {
        HiderWithHighlightedAreaManager.Instance.Remove();
        GlobalSceneManager.instance.ShowMap(0);
    }

    /// <summary>
    /// Builds items from BankLibrary alone with a fixed price text, so no store products are
    /// needed; entries with a nonzero targetId are skipped as in CreateWindowItems.
    /// </summary>
    protected List<WindowBankItem> CreateWindowItemsForEditor(List<string> productStoreSpecificIds)
    {
        List<WindowBankItem> windowItems = new List<WindowBankItem>();

        foreach (string productStoreSpecificId in productStoreSpecificIds)
        {
            BankLibItem bankLibItem = BankLibrary.instance.GetByIdentifier(productStoreSpecificId);
            if (bankLibItem == null)
            {
                continue;
            }

            if (bankLibItem.targetId != 0)
            {
                continue;
            }

            WindowBankItem item;

            item = new WindowBankItem();
            item.identifier = productStoreSpecificId;
            item.price = "1 840,99 руб.";

            BankLibItem itemCount = BankLibrary.instance.GetByIdentifier(item.identifier);
            item.amount = itemCount.amount;
            item.fakeAmount = itemCount.fakeAmount;
            item.bestOffer = itemCount.bestOffer;
            item.bestSale = itemCount.bestSale;

            windowItems.Add(item);
        }

        return windowItems;
    }

    /// <summary>
    /// Waits a frame so the newly added items exist before the grids lay them out, then another
    /// before the window repositions and opens; all four grids are repositioned, including the
    /// hidden set.
    /// </summary>
    IEnumerator LoadCoroutine()
    {
        yield return new WaitForEndOfFrame();
        viewLandscapeNormal.itemsGrid.Reposition();
        viewPortraitNormal.itemsGrid.Reposition();
        viewLandscapeNormalPaid.itemsGrid.Reposition();
        viewPortraitNormalPaid.itemsGrid.Reposition();

        yield return new WaitForEndOfFrame();
        Reposition();
        Open(true);
    }

    protected void OnProductPurchaseRequestDone(string storeSpecificId, PurchaseResult purchaseResult)
	{
		// Only success, cancel and failure are handled; any other result is ignored.
		switch(purchaseResult)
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

    void OnPurchaseFail(string obj)
    {
        Debug.Log("purchase failed. message: " + obj);
    }

    protected void OnPurchaseCancel(string cancelMessage)
    {
        Debug.Log("purchase cancel ");
    }

    protected void OnPurchaseSuccesful(string productStoreSpecificId)
    {
        // Currency is credited before the store product is looked up, so the amount is granted
        // even when the product is not found.
        int itemCount = BankLibrary.instance.GetByIdentifier(productStoreSpecificId).amount;
        UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(2).name, itemCount);

        Product prod = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);
        if (prod == null)
        {
            UserData.instance.Save(true);
            return;
        }

        // Convert.ToInt32 rounds the decimal price to the nearest whole number, so a price of 4.99
        // adds 5.
        UserData.instance.PaymentsAmount += Convert.ToInt32(prod.metadata.localizedPrice);
        UserData.instance.PaymentsCount++;

        AdvertisementManager.Instance.UpdateAdsStatus(true, true, string.Empty);

        Debug.Log(String.Format("Purchased: prId = {0}, price = {1}, currency = {2}",
            productStoreSpecificId, prod.metadata.localizedPrice.ToString(), prod.metadata.isoCurrencyCode));

        AppsFlyerHelper.SendRevenue(prod.metadata.localizedPrice.ToString(), productStoreSpecificId);
    }



    protected void OnProductListFail(string arg)
    {
        Debug.Log("product list recieveing failed. arg:" + arg);
    }

    /// <summary>
    /// Each kept identifier needs a store product, since its localized price and currency code make
    /// the price text, for example "4.99 USD". The currency passed to AppsFlyerHelper is set once
    /// per item, so the last item's code is the final one.
    /// </summary>
    protected List<WindowBankItem> CreateWindowItems(List<string> productStoreSpecificIds)
    {
        List<WindowBankItem> windowItems = new List<WindowBankItem>();

        foreach (string productStoreSpecificId in productStoreSpecificIds)
        {
            BankLibItem bankLibItem = BankLibrary.instance.GetByIdentifier(productStoreSpecificId);
            if (bankLibItem == null)
            {
                continue;
            }

            if (bankLibItem.targetId != 0)
            {
                continue;
            }

            Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(productStoreSpecificId);
            WindowBankItem item;

            item = new WindowBankItem();
            item.identifier = productStoreSpecificId;
            item.price = product.metadata.localizedPrice.ToString() + " " + product.metadata.isoCurrencyCode;

            item.amount = bankLibItem.amount;
            item.fakeAmount = bankLibItem.fakeAmount;
            item.bestOffer = bankLibItem.bestOffer;
            item.bestSale = bankLibItem.bestSale;

            windowItems.Add(item);

            AppsFlyerHelper.SetCurrency(product.metadata.isoCurrencyCode);
        }

        return windowItems;
    }

    /// <summary>
    /// The caller's callback runs before the base close logic, and a level's play panel is resumed
    /// afterwards.
    /// </summary>
    protected override void OnClosed()
    {
        if (onCloseCallback != null)
        {
            onCloseCallback();
        }

        base.OnClosed();

        if (GlobalSceneManager.instance.IsLevelScene() && PlayPanel.instance != null)
        {
            PlayPanel.instance.Resume();
        }
    }
}
