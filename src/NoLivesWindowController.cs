/*
 * Drives the window shown when the player has run out of lives. It offers three ways to refill:
 * buying lives with in-game money, asking friends through the social button, or watching a
 * rewarded video. Awake picks the view and wires the buttons, hiding and moving the social and
 * video buttons according to eligibility. Start fills the labels, subscribes to life changes and
 * opens the window. A coroutine counts down the cooldown between videos on the watch button's
 * label. Ad results arrive through AdvertisementManager events, which each handler removes once it
 * has fired, and OnDestroy unsubscribes from all of them.
 */
using System.Collections;
using DorbeVans;
using static TALTETRA.Request;
using UnityEngine;

public class NoLivesWindowController : OrientableWindowController
{
	/// <summary>
	/// Set from viewMainWindow in SetViewControllers; Awake runs that before SetButtons, which
	/// dereferences it.
	/// </summary>
	private NoLivesWindowView view;

	[SerializeField]
	private NoLivesWindowView viewMainWindow;

	[SerializeField]
	private NoLivesWindowViewController infiniteLivesLandscapeView;

	[SerializeField]
	private NoLivesWindowViewController infiniteLivesPortraitView;

	private MarketLibItem marketItem;

	private GameObject askLifeGroup;

	private bool hasMediator;

	private UIButton _advButton;

	private UILabel _advButtonText;

	private int _advTimer;

	private string _advButtonStartText;

	private void Awake()
	{
		// Read only here, so checkVideo and Start gate the video option on whether an ad was ready
		// when the window was created.
		hasMediator = AdvertisementManager.Instance.CheckReadyFlag();
		SetViewControllers();
		SetButtons();
	}

	protected override void Start()
	{
		if (hasMediator && UserData.instance.CurrentUnlockedLevel.dotID >= 50)
		{
			// OnAdReady removes this handler on the first event; otherwise OnDestroy removes it.
			AdvertisementManager.Instance.OnReadyAdEventReceived += OnAdReady;
		}
		view.SetButtonActivity();
		base.Start();
		LoadMarketItem();
		view.SetTimeLeft();
		view.SetReduceTimeLabel();
		view.SetMainTitleText();
		// With the friend request limit reached, the ask-for-lives group is hidden and the
		// background shrinks to 440 by 400 to fit what remains.
		if (FriendsManager.CheckRequestLimitExceeded())
		{
			askLifeGroup = GameObject.Find("LivesAsk");
			askLifeGroup.SetActive(false);
			GameObject background = GameObject.FindGameObjectWithTag("WindowNoLivesBg");
			background.GetComponent<UIWidget>().SetDimensions(440, 400);
		}
		// Keeps the buy price and count labels current through OnLifesChange.
		UserData.instance.life.onLifesChange += OnLifesChange;
		Open(true);
	}

	private void SetButtons()
	{
		UIEventListener.Get(view.closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(view.buyBtn).onClick += OnBuyClick;
		// There are four layouts. With both social and video, nothing moves. With social only, it
		// moves to x 105. With video only, it moves to x -98 and the method returns early. With
		// neither, the sprite shrinks to height 390 and both infinite-lives panels shift up, by 55
		// in landscape and 110 in portrait.
		if (UserDataManager.CheckFreebieRegisterDate())
		{
			UIEventListener.Get(view.socialBtn).onClick += OnSocialClick;
			// checkVideo also hooks the click and starts the timer, so calling it a second time
			// would add another handler and another countdown.
			if (!checkVideo())
			{
				view.watchBtn.SetActive(false);
				view.socialBtn.transform.localPosition = new Vector3(105f, view.socialBtn.transform.localPosition.y, view.socialBtn.transform.localPosition.z);
			}
		}
		else
		{
			view.socialBtn.SetActive(false);
			if (checkVideo())
			{
				view.watchBtn.transform.localPosition = new Vector3(-98f, view.watchBtn.transform.localPosition.y, view.watchBtn.transform.localPosition.z);
				return;
			}
			view.watchBtn.SetActive(false);
			view.gameObject.transform.GetComponent<UISprite>().height = 390;
			TweenPosition landscapeTween = infiniteLivesLandscapeView.gameObject.transform.GetComponent<TweenPosition>();
			Transform landscapeTransform = infiniteLivesLandscapeView.gameObject.transform;
			// Moving the tween's from and to along with localPosition makes the slide animation
			// run to the shifted spot.
			landscapeTransform.localPosition = new Vector3(landscapeTransform.localPosition.x, landscapeTransform.localPosition.y + 55f, landscapeTransform.localPosition.z);
			landscapeTween.from = new Vector3(landscapeTween.from.x, landscapeTween.from.y + 55f, landscapeTween.from.z);
			landscapeTween.to = new Vector3(landscapeTween.to.x, landscapeTween.to.y + 55f, landscapeTween.to.z);
			TweenPosition portraitTween = infiniteLivesPortraitView.gameObject.transform.GetComponent<TweenPosition>();
			Transform portraitTransform = infiniteLivesPortraitView.gameObject.transform;
			portraitTransform.localPosition = new Vector3(portraitTransform.localPosition.x, portraitTransform.localPosition.y + 110f, portraitTransform.localPosition.z);
			portraitTween.from = new Vector3(portraitTween.from.x, portraitTween.from.y + 110f, portraitTween.from.z);
			portraitTween.to = new Vector3(portraitTween.to.x, portraitTween.to.y + 110f, portraitTween.to.z);
		}
	}

	/// <summary>
	/// Returns true when the video option applies: an ad was ready at Awake, the unlocked level dot
	/// is 50 or later, and Controls has not disabled video. In that case it also caches the button
	/// and label, sets the enabled state, hooks the click and starts the countdown.
	/// </summary>
	private bool checkVideo()
	{
		if (hasMediator && UserData.instance.CurrentUnlockedLevel.dotID >= 50 && !Controls.instance.doNotShowVideo)
		{
			_advButton = view.watchBtn.GetComponent<UIButton>();
			_advButtonText = _advButton.GetComponentInChildren<UILabel>();
			SetAdvButtonState();
			UIEventListener.Get(view.watchBtn).onClick += OnWatchClick;
			// Saved so AdvTimer can restore the caption after the countdown text replaces it.
			_advButtonStartText = _advButtonText.text;
			StartAdvTimer();
			return true;
		}
		return false;
	}

	private void SetViewControllers()
	{
		view = viewMainWindow;
	}

	private void LoadMarketItem()
	{
		// With maxCount 5 and count 2, missingLives is 3 and the offer for 3 lives is looked up. A
		// result of zero or less only shows maxCount on the buy label and leaves marketItem
		// unchanged.
		int missingLives = UserData.instance.life.maxCount - UserData.instance.life.count;
		if (missingLives > UserData.instance.life.maxCount)
		{
			missingLives = UserData.instance.life.maxCount;
		}
		if (missingLives > 0)
		{
			marketItem = MarketLibrary.instance.GetLivePurchase(missingLives);
			// With no item found, the labels keep their previous text.
			if (marketItem != null)
			{
				view.SetBuyCountLabelText(marketItem.price.count.ToString());
				view.SetBuyLabelText(marketItem.drops.GetLivesItem().count.ToString());
			}
		}
		else
		{
			view.SetBuyLabelText(UserData.instance.life.maxCount.ToString());
		}
	}

	protected void OnCloseClick(GameObject btn, bool isPressed)
	{
		// Bound to onPress, so the window closes on press-down.
		if (isPressed)
		{
			Close(false, true);
		}
	}

	private void OnBuyClick(GameObject btn)
	{
		if (marketItem == null)
		{
			return;
		}
		// If the balance does not cover the price, the player is sent to the bank when online.
		// When offline, an internet error is shown and this window stays open.
		if (!UserData.instance.money.TestCovers(marketItem.price))
		{
			if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
			}
			else
			{
				Close(false, true);
				WindowsManager.instance.ShowBank();
			}
			return;
		}
		// The money is subtracted and the purchase logged before ApplyDrops grants the lives.
		UserData.instance.money.SubtractMoney(marketItem.price);
		LogTable.AddTransactionBuy(UserData.instance.levelStatistics.currentLevel, LogTable.TransactionType.MARKET, marketItem.id, marketItem.price.count, null);
		FacebookEventManager.LogMoneySpent(LogTable.TransactionType.BOOST, marketItem.id, marketItem.price.count);
		UserData.instance.ApplyDrops(marketItem.drops);
		Close(false, true);
	}

	private void OnSocialClick(GameObject btn)
	{
		// Synchronized players go to the friends screen after a connection check. Others are first
		// authorized through Facebook and then returned to the map.
		if (SettingsManager.IsSynchronized())
		{
			NetworkChecker.CheckConnection(ShowFriends, null);
		}
		else
		{
			new FacebookAuthorizer(btn, delegate
			{
				GlobalSceneManager.instance.ShowMap(0);
			}).Authorize();
		}
	}

	private void ShowFriends()
	{
		GlobalSceneManager.instance.ShowFriends(true);
		Close(false, true);
	}

	private void OnNotificationDone(string response)
	{
		WindowsManager.instance.HideLoading();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Removing a handler that was never added does nothing for a C# event, so these lines run
		// whatever subscriptions were made.
		AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;
		AdvertisementManager.Instance.OnReadyAdEventReceived -= OnAdReady;
		UserData.instance.life.onLifesChange -= OnLifesChange;
	}

	/// <summary>
	/// True once advShowDeltaTimeForLifes seconds have passed since lastTimeLife. Unlike the view's
	/// version, it does not require a ready ad.
	/// </summary>
	private bool CanShowAdv()
	{
		return UserData.instance.lastTimeLife + Controls.instance.advShowDeltaTimeForLifes <= DorbeVan.GetTimestamp();
	}

	private void SetAdvButtonState()
	{
		if (_advButton != null)
		{
			_advButton.isEnabled = CanShowAdv();
		}
	}

	private void SetAdvTimeLeft(int time)
	{
		if (_advButtonText != null)
		{
			// The second argument is true only when more than 3600 seconds remain.
			_advButtonText.text = DorbeVan.SecondsToTime(time, time > 3600, true);
		}
	}

	private void OnWatchClick(GameObject btn)
	{
		// The cooldown is checked again on click. After the connection check, the server timestamp
		// is fetched, and SetWatchVideo acts only on SUCCESS.
		if (CanShowAdv())
		{
			NetworkChecker.CheckConnection(delegate
			{
				ServerTimestampHandler.Get(SetWatchVideo);
			}, null);
		}
	}

	private void OnApplicationPause(bool isPause)
	{
		if (isPause)
		{
			StopCoroutine(AdvTimer());
		}
		else
		{
			StartAdvTimer();
		}
	}

	private void StartAdvTimer()
	{
		StartCoroutine(AdvTimer());
	}

	private IEnumerator AdvTimer()
	{
		// Example: with a delta of 600, a last video at 1000 and now at 1250, the label shows 350
		// seconds, recomputed each second until the cooldown passes.
		while (!CanShowAdv())
		{
			_advTimer = Controls.instance.advShowDeltaTimeForLifes - (DorbeVan.GetTimestamp() - UserData.instance.lastTimeLife);
			SetAdvTimeLeft(_advTimer);
			yield return new WaitForSeconds(1f);
		}
		// Once the cooldown has passed, the original caption returns and the button's enabled
		// state is refreshed.
		if (_advButtonText != null)
		{
			_advButtonText.text = _advButtonStartText;
		}
		SetAdvButtonState();
	}

	private void SetWatchVideo(ResponseStatus status)
	{
		if (status == ResponseStatus.SUCCESS)
		{
			// OnShowAd removes itself, so each show is handled once.
			AdvertisementManager.Instance.OnAdShownEventReceived += OnShowAd;
			AdvertisementManager.Instance.ShowAdvertisement();
			// Disabled while the ad plays so a second tap cannot start another show.
			view.watchBtn.GetComponent<UIButton>().isEnabled = false;
		}
	}

	private void OnAdReady(bool isReady)
	{
		AdvertisementManager.Instance.OnReadyAdEventReceived -= OnAdReady;
	}

	private void OnShowAd(AdResult result)
	{
		AdvertisementManager.Instance.OnAdShownEventReceived -= OnShowAd;
		Debug.Log("appodeal: AdResult = " + result);
		// On error or skip, the window closes and an info dialog reopens the no-lives window when
		// dismissed. On any other result, lastTimeLife restarts the cooldown and the life timer is
		// cut by decrementTime minutes, converted to seconds. The window then closes only if lives
		// are full.
		if (result == AdResult.Error)
		{
			view.watchBtn.GetComponent<UIButton>().isEnabled = CanShowAdv();
			Close(false, true);
			WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("error"), LocaleManager.instance.GetItem("error-unity-ads"), delegate
			{
				WindowsManager.instance.ShowNoLives();
			});
		}
		else if (result == AdResult.Skipped)
		{
			view.watchBtn.GetComponent<UIButton>().isEnabled = CanShowAdv();
			Close(false, true);
			WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("windows-info-video-ads-title"), LocaleManager.instance.GetItem("window-video-ads-not_viewed"), delegate
			{
				WindowsManager.instance.ShowNoLives();
			});
		}
		else
		{
			UserData.instance.lastTimeLife = DorbeVan.GetTimestamp();
			view.watchBtn.GetComponent<UIButton>().isEnabled = CanShowAdv();
			StartAdvTimer();
			UserData.instance.life.DecrementTimeLife(Controls.instance.decrementTime * 60);
			if (UserData.instance.life.isFull)
			{
				Close(false, true);
			}
		}
	}

	private void OnLifesChange()
	{
		LoadMarketItem();
	}
}
