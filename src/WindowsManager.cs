/*
 * Keeps one scene-persistent registry of open UI windows, plus the shared curtain and input locks
 * behind them. Each Show method instantiates a prefab under the MainUI panel through ShowWindow
 * and hands its controller the caller's data. AddOpenedWindow pushes a window and hides the rest;
 * RemoveOpenedWindow drops one and reveals the new top, and the last list entry is the visible
 * window that escape closes. A counter shared by ShowHider and RemoveHider keeps one curtain alive
 * while any request or window needs it. The UI camera's event mask moves between the Windows and
 * UI layers as the curtain and loading screen come and go.
 */
using UnityEngine;
using PFExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using Garmerel.Native.Crossplatform;

public class WindowsManager : MonoBehaviour
{

	[SerializeField]
	private GameObject curtainPrefab;
	[SerializeField]
	private GameObject _noLivesPrefabWindow;

	 /// <summary>
	 /// Set by the first Awake only; later copies don't replace it but are still kept across scene
	 /// loads.
	 /// </summary>
	 public static WindowsManager instance { get; private set; }

	/// <summary>
	/// Ordered stack of open windows, last entry on top. Entries can become destroyed Unity
	/// objects, which compare equal to null and are pruned in HideAllOpened.
	/// </summary>
	private List<WindowController> openedWindows = new List<WindowController>();


	public LoadingWindowController loading;
	/// <summary>
	/// The one curtain shared by all windows, created in ShowHider and destroyed in RemoveHider.
	/// </summary>
	private GameObject hider = null;
	/// <summary>
	/// Outstanding ShowHider requests. For example, two ShowHider calls give 2, and the first
	/// RemoveHider only lowers it to 1, so the curtain stays.
	/// </summary>
	public int hiderCounter = 0;
	/// <summary>
	/// Read through instance so that only one escape subscription exists however many managers
	/// start.
	/// </summary>
	private bool isListened = false;

	public List<WindowController> OpenedWindows
	{
		get { return openedWindows; }
	}

	/// <summary>
	/// Raised with true when the list goes from empty to one window, and with false when it becomes
	/// empty.
	/// </summary>
	public Action<bool> OnCountWindowsChanged;


	void Awake()
	{

		if(instance == null)
		{
			instance = this;
		}

		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if(!instance.isListened)
		{
			instance.isListened = true;

			Main.instance.onEscapeClick += CloseCurrentWindow;
		}
	}

	public int GetOpenWindowsCount()
	{
		return openedWindows.Count;
	}

	public bool HasOpenWindows()
	{
		return GetOpenWindowsCount() > 0;
	}

	public bool HasNoOpenWindows()
	{
		return !HasOpenWindows();
	}

	/// <summary>
	/// Hiding first leaves the newcomer as the only visible window; the event fires only when this
	/// makes the count exactly 1.
	/// </summary>
	public void AddOpenedWindow(WindowController window)
	{
		HideAllOpened();
		openedWindows.Add(window);

		TrySendOpenWindowAction();

		Debug.Log("Hider: add opend window: " + window.name);
	}

	/// <summary>
	/// Hides every live window and flags it as covered so ShowLastOpened can undo it. Destroyed
	/// entries are gathered and removed after the index loop, so that loop never skips an entry.
	/// </summary>
	public void HideAllOpened()
	{
		List<WindowController> nulledWindows = new List<WindowController>();

		for(int i = 0; i < openedWindows.Count; i++)
		{
			if(openedWindows[i] != null)
			{
				openedWindows[i].Hide();
				openedWindows[i].HideByAnotherWindow = true;
			}
			else
			{
				nulledWindows.Add(openedWindows[i]);
			}
		}

		foreach(var nulledWindow in nulledWindows)
		{
			// The counter drops by one per destroyed entry, with no floor at 0, unlike
			// RemoveHider.
			hiderCounter--;

			openedWindows.Remove(nulledWindow);


			Debug.Log("Hider: window removed from list, name is " + (nulledWindow == null ? "NULL" : nulledWindow.name));
		}

		if(nulledWindows.Count > 0)
		{
			TrySendClosedAllWindowsAction();
		}
	}

	/// <summary>
	/// Escape handler. With nothing open, it asks to quit on the map when the current zone is not
	/// an advertising one; from an advertising zone, the market or the presents scene, it returns
	/// to the map. With windows open outside the start scene it closes the top one. In any other
	/// state, such as the start scene or a map without a current zone, escape does nothing.
	/// </summary>
	private void CloseCurrentWindow()
	{
        if (OpenedWindows.Count == 0 && GlobalSceneManager.instance.IsMapScene()  && MapScene.instance.currentZone != null && !MapScene.instance.currentZone.isAdvertasing)
        {
            // Quitting happens only on confirmation: notifications get their quit step, then the
            // app exits a frame later.
            Action<bool> callback = (bool isOk) =>
            {
                if (isOk)
                {
                    NotificationDelegate notifications = new NotificationDelegate();
                    notifications.QuitGame();

                    StartCoroutine(Quit());
                }
            };
            ShowConfirm(LocaleManager.instance.GetItem("confirm-window-title"), LocaleManager.instance.GetItem("exit-game"), callback);
        }
        else if (OpenedWindows.Count == 0 && GlobalSceneManager.instance.IsMapScene() && MapScene.instance.currentZone != null && MapScene.instance.currentZone.isAdvertasing)
        {
            GlobalSceneManager.instance.ShowMap();
        }
        else if (OpenedWindows.Count == 0 && GlobalSceneManager.instance.IsMarketScene())
        {
            GlobalSceneManager.instance.ShowMap();
        }
        else if (OpenedWindows.Count == 0 && GlobalSceneManager.instance.IsPresentsScene())
        {
            GlobalSceneManager.instance.ShowMap();
        }
        else if ((!GlobalSceneManager.instance.IsStartScene()) && OpenedWindows.Count > 0)
        {
            OpenedWindows[OpenedWindows.Count - 1].Close(false);
            LevelScene.shownQuitConfirm = false;
        }
	}

	private IEnumerator Quit()
	{
		// Time is frozen first, and Application.Quit runs only after the current frame ends.
		Time.timeScale = 0;

		yield return new WaitForEndOfFrame();
		Application.Quit();
	}

	/// <summary>
	/// Always closes index 0 as many times as there were windows, relying on Close removing the
	/// window from the list; a destroyed window's entry is only removed.
	/// </summary>
	public void CloseAllOpened()
	{
		for(int i = openedWindows.Count; i > 0; i--)
		{

			var window = openedWindows[0];
			if(window != null)
			{
				window.Close();
			}
			else
			{
				// Removing also shows the new top window and may raise the empty-list event; the
				// loop then continues with the next entry at index 0.
				RemoveOpenedWindow(window);
			}
		}
	}

	/// <summary>
	/// Drops the window, raises the closed-all event if the list is now empty, then reveals the new
	/// top. A window that isn't listed still triggers both the event check and the reveal.
	/// </summary>
	public void RemoveOpenedWindow(WindowController window)
	{
		openedWindows.Remove(window);

		TrySendClosedAllWindowsAction();

		Debug.Log("Hider: window removed from list, name is " + (window == null ? "NULL" : window.name));

		ShowLastOpened();
	}

	/// <summary>
	/// A destroyed top entry is logged but nothing beneath it is revealed.
	/// </summary>
	public void ShowLastOpened()
	{
		if(openedWindows.Count > 0)
		{
			var lastWindow = openedWindows[openedWindows.Count - 1];

			Debug.Log("Hider: show last window, name is " + (lastWindow == null ? "NULL" : lastWindow.name));

			if(lastWindow != null)
			{
				lastWindow.Show();
				lastWindow.HideByAnotherWindow = false;
			}
		}
	}

	/// <summary>
	/// Every call is counted, but only the first creates the curtain: it sits at z -15 under the
	/// parent, scaled by 1000 to cover the view, and input is then limited to the Windows layer.
	/// </summary>
	public void ShowHider(GameObject parent)
	{
		Debug.Log("Hider: Trying to show hider");

		hiderCounter++;

		Debug.Log("Hider: hiderCounter = " + hiderCounter);

		if(hider != null)
		{
			return;
		}

		hider = PrefabHelper.InstantiatePrefab(curtainPrefab, parent);

		hider.transform.localPosition = new Vector3(0, 0, -15f);
		hider.transform.localScale = new Vector3(1000, 1000, 1);

		hider.layer = LayerMask.NameToLayer("Windows");

		Debug.Log("Hider: -hider shown-");
		LockForLayers(new string[] { "Windows" });
	}

	public void RemoveHider()
	{
        Debug.Log("Hider: Trying to remove Hider");
		// Floored at 0 so extra calls can't drive the count negative.
		if(hiderCounter > 0)
		{
			hiderCounter--;
		}
		Debug.Log("Hider: hiderCounter = " + hiderCounter);

        if (hiderCounter > 0) { return; }

		Debug.Log("Hider: openedWindows.Count = " + openedWindows.Count);
		// While any window is listed the curtain stays, even with the counter at 0; the loop only
		// logs names.
		if(openedWindows.Count > 0)
		{
			foreach(var window in openedWindows)
			{
				Debug.Log("Hider: opened window name is " + (window == null ? "NULL" : window.name));
			}
			return;
		}

		if(hider != null)
		{
			Destroy(hider);
			hider = null;

			Debug.Log("Hider: -hider destroyed-");

			// Input returns to the UI layer only when no loading window is up and the highlight
			// manager is unlocked. A lock hands input to that manager instead, and a loading
			// window without a lock keeps the Windows-layer restriction.
			if(loading == null && !HiderWithHighlightedAreaManager.Instance.IsLock)
			{
				LockForLayers(new string[] { "UI" });
			}
			else if(HiderWithHighlightedAreaManager.Instance.IsLock)
			{
				HiderWithHighlightedAreaManager.Instance.SetInputRestrictions();
			}
		}
	}

	/// <summary>
	/// Requires an object named Camera with a UICamera among its children; the camera then delivers
	/// events only to objects on the named layers.
	/// </summary>
	public void LockForLayers(params string[] layers)
	{
		Debug.Log("Lock for layers: " + layers.toString("\n"));

		UICamera camera = GameObject.Find("Camera").GetComponentInChildren<UICamera>();

		camera.eventReceiverMask = LayerMaskExtensions.Create(layers);
	}

	/// <summary>
	/// Map touch zoom and move are turned off before anything else, even when no window gets made;
	/// of the shown code only HideLoading turns them back on. Returns null when MainUI has no Panel
	/// child. Except ShowConfirmWithSwappedButtons and ShowVKBanner, callers that use the result
	/// don't check it, so they rely on Panel existing.
	/// </summary>
	private GameObject ShowWindow(string windowPrefabPath)
	{
		TouchZoom.touchAvailable = false;
		TouchMove.touchAvailable = false;

		GameObject mainUI = GameObject.FindGameObjectWithTag("MainUI");

		if(mainUI.transform.Find("Panel"))
		{
			GameObject panel = mainUI.transform.Find("Panel").gameObject;

			GameObject windowObject = PrefabHelper.InstantiatePrefab(windowPrefabPath, panel);

			return windowObject;
		}

		return null;
	}

	public void ShowBulbulyator(Action callback = null)
	{
		// All three conditions must hold or the method does nothing and the callback never runs.
		if(Controls.instance.bulbEnabled && UserData.instance.bulbulyatorActive && DeviceInfo.IsNetworkAvailable())
		{
			GameObject windowObj = ShowWindow("Windows/WindowBulbulyator");

			windowObj.GetComponent<BulbulyatorWindowController>().Load(callback);
		}
	}

	public void ShowSettings()
	{
		ShowWindow("Windows/WindowSettings");
	}

	public void ShowCancelAds()
	{
		GameObject windowObject = ShowWindow("Windows/WindowCancelAds");
		// The map's button wants no answer; the window calls its callback on a close, a cancel or a failure.
		windowObject.GetComponent<WindowCancelAdsController>().Load(closed => { });
	}

	public void ShowNotifications()
	{
		ShowWindow("Windows/WindowNotifications");
	}

	public void ShowGameNotification()
	{
		ShowWindow("Windows/WindowGameNotification");
	}

	public void ShowSelectLevel(LevelQuestLibItem questLevel)
	{
		GameObject windowObj = ShowWindow("Windows/SelectLevelWindow");

		// The label shows the required total after a slash; a requirement of 30 stars gives "/30".
		windowObj.GetComponent<SelectLevelController>().stars_full.text = "/" + questLevel.needs.GetStarTotalCountNeedItem().starCount;
	}

	public void ShowStartLevel(LevelLibItem level)
	{
		GameObject windowObj = ShowWindow("Windows/WindowStartLevel");

		windowObj.GetComponent<StartLevelWindowController>().Load(level);
	}

	public void ShowFeedbackAsk(Action<bool> callback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowFeedbackAsk");

		windowObj.GetComponent<WindowFeedbackAskController>().Load(callback);
	}

	public void ShowFeedbacSend(Action<bool> callback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowFeedbackSend");

		windowObj.GetComponent<WindowFeedbackSendController>().Load(callback);
	}

	/// <summary>
	/// Checks the network first, then initializes purchasing on demand behind a loading window
	/// before opening the bank. On either failure path an alert opens instead, and onCloseCallback
	/// is passed to it rather than to the bank.
	/// </summary>
	public void ShowBank(Action onCloseCallback)
	{
		if(DeviceInfo.IsNetworkAvailable())
		{
			if(!IAPManager.Instance.IsInitialized())
			{
				ShowLoading();
				IAPManager.Instance.InitializePurchasing(
					delegate
					{
						HideLoading();

						GameObject windowObj = ShowWindow("Windows/WindowBank/WindowBank");

						windowObj.GetComponent<WindowBankController>().Load(onCloseCallback);
					},
					delegate
					{
						HideLoading();
						ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("internet-alert"), onCloseCallback);
					}
				);
			}
			else
			{
				GameObject windowObj = ShowWindow("Windows/WindowBank/WindowBank");

				windowObj.GetComponent<WindowBankController>().Load(onCloseCallback);
			}
		}
		else
		{
			ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("internet-alert"), onCloseCallback);
		}
	}

	/// <summary>
	/// Same flow as the overload above, with no close callback passed anywhere.
	/// </summary>
	public void ShowBank()
	{
		if(DeviceInfo.IsNetworkAvailable())
		{
			if(!IAPManager.Instance.IsInitialized())
			{
				ShowLoading();
				IAPManager.Instance.InitializePurchasing(
					delegate
					{
						HideLoading();

						GameObject windowObj = ShowWindow("Windows/WindowBank/WindowBank");

						windowObj.GetComponent<WindowBankController>().Load();
					},
					delegate
					{
						HideLoading();
						ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("internet-alert"));
					}
				);
			}
			else
			{
				GameObject windowObj = ShowWindow("Windows/WindowBank/WindowBank");

				windowObj.GetComponent<WindowBankController>().Load();
			}
		}
		else
		{
			ShowInfo(LocaleManager.instance.GetItem("window-alert-title"), LocaleManager.instance.GetItem("internet-alert"));
		}
	}

	public void ShowLevelWin(LevelData levelData, LevelLibItem nextLevelId)
	{
		GameObject windowObj = ShowWindow("Windows/WindowLevelWin");

		windowObj.GetComponent<LevelWinWindowController>().Load(levelData, nextLevelId);
	}

	public void ShowLevelFail(LevelData levelData)
	{
		GameObject windowObj = ShowWindow("Windows/WindowLevelFail");

		windowObj.GetComponent<LevelFailWindowController>().Load(levelData);
	}

	public void ShowAdditionalMoves(LevelData levelData, BoostLibItem boostLoosing, Action onAction = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowAdditionalMoves");

		windowObj.GetComponent<AdditionalMovesWindowController>().Load(levelData, boostLoosing, onAction);
	}

	public void ShowDailyBonus(Action<bool> callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowDailyBonus/WindowDailyBonus");

		windowObj.GetComponent<DailyBonusWindowController>().Load(callback);
	}

	/// <summary>
	/// Looks up any object named Panel instead of MainUI's child and bypasses ShowWindow, so the
	/// touch flags stay as they are.
	/// </summary>
	public void ShowNoLives()
	{
		var panelObj = GameObject.Find("Panel") ;
		PrefabHelper.InstantiatePrefab(_noLivesPrefabWindow, panelObj );
	}

	public void ShowInfo(string title, string description, Action callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowInfo");

		windowObj.GetComponent<InfoWindowController>().Load(title, description, callback);
	}

	public void ShowInfo(string title, string description, string buttonTitle, Action callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowInfo");

		windowObj.GetComponent<InfoWindowController>().Load(title, description, buttonTitle, callback);
	}

	public void ShowInfoVirality(Action callback = null)
	{
		var title = LocaleManager.instance.GetItem("virality-message-title");
		var description = LocaleManager.instance.GetItem("virality-message-text");
		GameObject windowObj = ShowWindow("Windows/WindowInfo");

		windowObj.GetComponent<InfoWindowController>().Load(title, description, callback);
	}

	public void ShowConfirm(string title, string description, Action<bool> callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowAlert");

		windowObj.GetComponent<AlertWindowController>().Load(title, description, callback);
	}

	/// <summary>
	/// Behaves the same as ShowAlert: both open the alert window with an empty title.
	/// </summary>
	public void ShowConfirm(string description, Action<bool> callback = null)
	{
		ShowConfirm(string.Empty, description, callback);
	}

	public void ShowBlockVirality(string title, string description)
	{
		GameObject windowObj = ShowWindow("Windows/WindowViralityBlock");

		windowObj.GetComponent<ViralityBlockWindowController>().Load(title, description);
	}


	public void ShowAlert(string description, Action<bool> callback = null)
	{
		ShowConfirm(string.Empty, description, callback);
	}

	public void ShowConfirmWithSwappedButtons(string title, string description, Action<bool> callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowAlert");

		if(windowObj == null)
		{
			return;
		}

		AlertWindowController windowController = windowObj.GetComponent<AlertWindowController>();

		if(windowController == null)
		{
			return;
		}

		windowController.swapButtonsOnLoad = true;

		windowController.Load(title, description, callback);
	}

	public void ShowAppUpdateRewardWindow(Action callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowAppUpdateReward");

		windowObj.GetComponent<AppUpdateRewardWindowController>().Load(callback);
	}

	public void ShowVKBanner(bool dontLoadMapOnSuccess = false)
	{

		// Without a network connection nothing opens and nothing is reported.
		if(DeviceInfo.IsNetworkAvailable())
		{
			GameObject windowObj = ShowWindow("Windows/WindowVKBanner");

			if(windowObj == null)
			{
				return;
			}

			VKBannerWindowController windowController = windowObj.GetComponent<VKBannerWindowController>();

			if(windowController == null)
			{
				return;
			}

			windowController.dontLoadMapOnSuccess = dontLoadMapOnSuccess;
		}
	}

	/// <summary>
	/// The second Load argument, false here and true in ShowInGameFriends, is the only difference
	/// between the two.
	/// </summary>
	public void ShowAllFriends(bool isGive = true)
	{
		GameObject windowObj = ShowWindow("Windows/TabFriends/TabFriendsWindow");

		windowObj.GetComponent<TabFriendsWindowController>().Load(isGive, false);
	}

	public void ShowInGameFriends(bool isGive = true)
	{
		GameObject windowObj = ShowWindow("Windows/TabFriends/TabFriendsWindow");

		windowObj.GetComponent<TabFriendsWindowController>().Load(isGive, true);
	}

	public void ShowPrestartLevel(LevelData data, Action callback = null)
	{
		var windowObj = ShowWindow("Windows/WindowPrestartLevel");

		windowObj.GetComponent<PrestartLevelWindowController>().Load(data, callback );
	}

	public void ShowTutorialHelp(int scenarioId, Action callback)
	{
		GameObject windowObj = ShowWindow("Tutorial/Cat/Tutor_cat");

		windowObj.GetComponent<TutorialHelpWindowController>().Load(scenarioId, callback);
	}

	public void ChangeTutorialHelp(int scenarioId, Action callback, int step)
	{
		// Finds the tutorial window by the name Unity gives an instantiated copy; if there is
		// none, the change is dropped.
		var cat  = GameObject.Find( "Tutor_cat(Clone)" );
		if( cat != null )
			cat.GetComponent<TutorialHelpWindowController>().ChangeText(scenarioId, callback, step);
	}

	public void ShowBoostBuy(LevelLibItem levelLib, int boostID, Action closeCallback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowBoostBuy");

		windowObj.GetComponent<BuyBoostWindowController>().Load(levelLib, boostID, closeCallback);
	}

	public void ShowBoostBuy(MarketLibItem marketItem, Action closeCallback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowBoostBuy");

		windowObj.GetComponent<BuyBoostWindowController>().Load(marketItem, closeCallback);
	}

	public void ShowRateApp(Action callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowRateApp");
		windowObj.GetComponent<RateAppController>().Load(callback);
	}

	public void ShowSubmit()
	{
	    ShowWindow("Windows/WindowSubmit");
    }

	/// <summary>
	/// Load runs right after instantiation, before the window's Start reads the callbacks.
	/// </summary>
	public void ShowOffer(Action<bool> callback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowSpecialOffer");
		windowObj.GetComponent<WindowSpecialOfferController>().Load(callback);
	}

	public void ShowOffer(Action<bool> callback, Action callback2)
	{
		GameObject windowObj = ShowWindow("Windows/WindowSpecialOffer");
		windowObj.GetComponent<WindowSpecialOfferController>().Load(callback, callback2);
	}

	public void ShowLoading()
	{
		Debug.Log("Hider: trying show Loading");

		// Only one loading window exists at a time; repeated calls neither stack nor re-lock
		// input.
		if(loading == null)
		{
			loading = ShowWindow("Windows/WindowLoading").GetComponent<LoadingWindowController>();

			LockForLayers(new string[] { "Windows" });

			Debug.Log("Hider: Loading shown");
		}
	}

	public void HideLoading()
	{
		Debug.Log("Hider: trying to remove Loading");

		if(loading != null)
		{
			// Map touch comes back only when a map scene copy exists and at most one hider request
			// is outstanding.
			if((GameObject.Find("MapScene(Clone)")) && instance.hiderCounter <= 1)
			{
				TouchMove.touchAvailable = true;
				TouchZoom.touchAvailable = true;
			}

			if(loading.gameObject != null)
			{
				GameObject.Destroy(loading.gameObject);
			}

			loading = null;

			Debug.Log("Hider: Loading removed");
		}

		// Runs even when no loading window was up. With no window listed, input returns to the UI
		// layer whatever the curtain or highlight lock state.
		if(openedWindows.Count == 0)
		{
			LockForLayers(new[] { "UI" });
		}
	}

	public void ShowAuthorize()
	{
		// Alias for ShowVKBanner with dontLoadMapOnSuccess left false.
		ShowVKBanner();
	}

	public void ShowPopup(string text)
	{
		GameObject windowObj = ShowWindow("Windows/WindowPopup");

		windowObj.GetComponent<WindowPopupController>().Load(text);
	}

	public void ShowAskBoost(int boostID)
	{
		GameObject windowObj = ShowWindow("Windows/WindowBoostAsk");

		windowObj.GetComponent<AskBoostWindowController>().Load(boostID);
	}

	public void ShowAskBoostTutorial(int boostId, Action callback)
	{
		GameObject windowObj = ShowWindow("Windows/WindowTutorialBoostAsk");

		windowObj.GetComponent<AskBoostTutorialWindowController>().Load(boostId, callback);
	}

	public void ShowReturnFriend()
	{
	    ShowWindow("Windows/WindowReturnFriend");
    }

	public void ShowNews(NewsData data, Action callback = null)
	{
		GameObject windowObj = ShowWindow("Windows/WindowNews");

		windowObj.GetComponent<NewsWindowController>().Load(data, callback);
	}

	public void ShowIntegrationPopup(IntegrationWindowData windowData)
	{
		var windowObj = ShowWindow("Windows/WindowIntegrationOffer");
		var windowController = windowObj.GetComponent<IntegrationOfferWindowController>();
		windowController.Load(windowData);
	}

	public void ShowRewardInformer(List<BaseDropItem> dropsItems, Action callback = null)
	{
		var windowObj = ShowWindow("Windows/WindowRewardInformer");
		
		var windowController = windowObj.GetComponent<RewardInformerController>();
		// A money count of 0 is what separates this from ShowRewardInformerWithMoney.
		windowController.Load(dropsItems, callback, 0);
	}

	public void ShowVideoAdsPrize(VideoAdsLibItem videoItem, Action callback = null)
	{
		var windowObj = ShowWindow("Windows/VideoAdsPrizeWindow");

		var windowController = windowObj.GetComponent<VideoAdsRewardWindowController>();
		windowController.Load(videoItem, callback);
	}
	
	public void ShowRewardInformerWithMoney(List<BaseDropItem> dropsItems, int moneyCount, Action callback = null)
	{
		var windowObj = ShowWindow("Windows/WindowRewardInformer");

		var windowController = windowObj.GetComponent<RewardInformerController>();
		windowController.Load(dropsItems, callback, moneyCount);
	}
	public void ShowCloudProgress(string[] localArgs, string[] cloudArgs)
	{
		var windowObj = ShowWindow("Windows/WindowCloud");
		var windowController = windowObj.GetComponent<CloudWindowController>();
		windowController.Load(localArgs, cloudArgs);
	}
  
	public void ShowSupersaleOffer(Action onClose)
	{
		GameObject windowObj = ShowWindow("Windows/WindowSupersale");

		// This controller is started through Show rather than Load.
		windowObj.GetComponent<SupersaleWindowController>().Show(onClose);
	}

	public void ShowPauseWindow(Action onClose)
	{
		// Reuses the info window, passing onClose on as its callback.
		ShowInfo(LocaleManager.instance.GetItem("pause_window_title"),
			LocaleManager.instance.GetItem("pause_window_description"),
			onClose);
	}

	public void ShowThanksForAdWatchingWindow(int bowCount)
	{
		// The delay runs as a coroutine on this persistent manager, so a scene load does not
		// cancel it.
		StartCoroutine(ShowRewardWindow(bowCount));
	}

	private IEnumerator ShowRewardWindow(int bowCount)
	{
		// WaitForSeconds counts scaled time, so while Time.timeScale is 0 the window does not
		// appear.
		yield return new WaitForSeconds(0.5f);
		Debug.Log("ShowThanksForAdWatchingWindow");
		var windowObj = ShowWindow("Windows/WindowThanksForAdWatching");
		var windowController = windowObj.GetComponent<ThanksForAdWatchingWindowController>();
		windowController.Load(bowCount);
	#region callbacks
	}

	/// <summary>
	/// Fires only on the change to exactly one window, not on later additions.
	/// </summary>
	private void TrySendOpenWindowAction()
	{
		if (openedWindows.Count == 1 && OnCountWindowsChanged != null)
		{
			OnCountWindowsChanged(true);
		}
	}

	/// <summary>
	/// Fires whenever the list is empty at call time, so repeated removals on an empty list raise
	/// false again.
	/// </summary>
	private void TrySendClosedAllWindowsAction()
	{
		if (openedWindows.Count == 0 && OnCountWindowsChanged != null)
		{
			OnCountWindowsChanged(false);
		}
	}
#endregion
}
