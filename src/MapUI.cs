/*
 * Drives the map screen's heads-up interface. Awake wires the buttons and decides which of them
 * are visible. Start fills the star, money and life counters, subscribes to UserData change
 * events, and queues a series of optional popups on a CallChain that runs them one after another:
 * alerts, integration news, daily bonus, rate-app, feedback, rewards and more. Each queued step
 * passes control on by calling callChain.ChainComplete, either directly or from a window's close
 * callback. Static flags such as NeedShowRateApp and NeedShowBulbulyator are computed by the
 * public static Check methods or set from outside, and each is cleared once its step has run. When
 * the map tutorial is active, the tutorial cat path builds its own chain, and the map-change
 * buttons use availability flags computed in SetNextAndPreviousMapsAvailability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;
using Garmerel.Native.Crossplatform;
using PFExtensions;

/// <summary>
/// Map-screen UI controller, reachable through the static instance property that Awake assigns.
/// </summary>
public class MapUI : BaseUI
{
    /// <summary>
    /// Assigned in Awake to the most recently awakened MapUI. OnDestroy does not reset it.
    /// </summary>
    public static MapUI instance { get; private set; }

    [SerializeField]
    private GameObject bulbulyatorBtn;

    [SerializeField]
    private UILabel bulbulyatorCounter;

    [SerializeField]
    private GameObject settingsBtn;
    
    [SerializeField]
    private GameObject cancelAdsBtn;

    [SerializeField]
    private UILabel cancelAdsLabel;

    [SerializeField]
    private GameObject marketBtn;
    
    [SerializeField]
    private GameObject moneyBtn;
    
    [SerializeField]
    private GameObject livesBtn;

    [SerializeField]
    private GameObject authBtn;
    
    [SerializeField]
    private GameObject mailBtn;
    
    [SerializeField]
    private GameObject mailBtnIndicator;

    [SerializeField]
    private GameObject homeBtn;
    
    [SerializeField]
    private GameObject dailyBtn;

    [SerializeField]
    private GameObject navigatorBtn;

    [SerializeField]
    private GameObject lifeTimerPanel;	
    
    [SerializeField]
    private Navigator navigator;

    [SerializeField]
    private GameObject friendsBtn;

    [SerializeField]
    private UILabel starsCountLabel;

    [SerializeField]
    private UILabel moneyCountLabel;

    [SerializeField]
    private UILabel lifeCountLabel;

    [SerializeField]
    private UILabel lifeTimeLabel;
	
    [SerializeField]
    private GameObject _supersaleButton;

    [SerializeField]
    private IntegrationButtonsGridController _integrationButtonGridController;

    [SerializeField]
    private GameObject _bookPrefab;

    [SerializeField]
    private GameObject _integrationRewardPrefab;

    [SerializeField]
    private GameObject _catchMeRewardPrefab;

    [SerializeField]
    private UISprite _heartIcon;

    [SerializeField]
    private GameObject _noLivesPrefabWindow;

    [SerializeField]
    private GameObject previousMapBtn;
    
    [SerializeField]
    private UILabel previousMapLabel;

    [SerializeField]
    private GameObject nextMapBtn;
    
    [SerializeField]
    private UILabel nextMapLabel;

    [SerializeField]
    private GameObject _integrationNewsPrefab;

    [SerializeField]
    private GameObject videoAdvBtn;

    private UILabel messageCountLabel;
    /// <summary>
    /// Null while no popup chain is running. The chain's completion action sets it back to null,
    /// and TryShowCatTutorial reuses a running chain instead of creating a second one.
    /// </summary>
    public CallChain callChain;
    /// <summary>
    /// False until the first orientation callback arrives. That first callback only arms it, and
    /// every later callback shows the splash.
    /// </summary>
    private bool alreadyLoad = false;
    /// <summary>
    /// Parent object for the tutorial cat. Awake finds it by fixed child indices (0, then 5), so
    /// reordering the prefab hierarchy changes which object this is.
    /// </summary>
    private GameObject rightGO;
    public GameObject TutorialCat;

    /// <summary>
    /// Integration controllers that Start adds and then asks to show their integrations.
    /// </summary>
    private List<IIntegrationBase> integrations = new List<IIntegrationBase>();

    /// <summary>
    /// Static, so it keeps its value across map reloads. The daily bonus window callbacks write it,
    /// and TryShowDailyBonusButton applies it to dailyBtn.
    /// </summary>
    private static bool needShowDailyBonusButton = false;

    public static bool NeedShowRateApp { get; set; }

    /// <summary>
    /// Computed by CheckNeedShowBulbulyator and reset to false by TryShowBulbulator after it runs.
    /// </summary>
    public static bool NeedShowBulbulyator { get; private set; }

    public static bool NeedShowCatchMeRewardPopup { get; set; }

    public static bool NeedShowIntegrationReward { get; set; }

    /// <summary>
    /// Level passed to ShowMap by both map-change buttons. It holds the levelID from the most
    /// recent TryShowChangeMapBtn call that had show set to true, whichever button that call was
    /// for.
    /// </summary>
    private int NeededLevel { get; set; }

    protected override void Awake()
    {
        // Assigned before anything else in Awake, so the static accessor already points here while
        // the rest of Awake runs.
        instance = this;

        WindowsManager.instance.HideLoading();
        base.Awake();

        // Shows or hides the bulbulyator button and binds its click before the other buttons are
        // wired.
        CheckBulbylator();

        UIEventListener.Get(settingsBtn).onClick += OnSettingsClick;
        UIEventListener.Get(cancelAdsBtn).onClick += OnCancelAdsClick;
        UIEventListener.Get(marketBtn).onClick += OnMarketClick;
        // Money, lives and navigator use onPress rather than onClick. Their handlers receive
        // isPressed and act only on the press-down event.
        UIEventListener.Get(moneyBtn).onPress += OnMoneyClick;
        UIEventListener.Get(livesBtn).onPress += OnLivesClick;
        UIEventListener.Get(homeBtn).onClick += OnHomeClick;
        // The video ad button and the daily button are optional in the inspector, so their
        // listeners are attached only when they are assigned.
        if (videoAdvBtn != null)
            UIEventListener.Get(videoAdvBtn).onClick += OnVideoAdvClick;
        UIEventListener.Get(navigatorBtn).onPress += OnNavigatorClick;
        UIEventListener.Get(friendsBtn).onClick += OnFriendsClick;
        if (dailyBtn != null)
            UIEventListener.Get(dailyBtn).onClick += OnDailyBonusClick;
        UIEventListener.Get(nextMapBtn).onClick += OnNextMapChangeClick;
        UIEventListener.Get(previousMapBtn).onClick += OnPreviousMapChangeClick;

        // Re-evaluates the video ad button whenever the ads manager reports a new day. OnDestroy
        // removes this subscription.
        VideoAdsManager.Instance.onDayChanged += TryShowVideoAdsBtn;

        // An unsynchronized account gets the authorize button. A synchronized account gets the
        // mail button only when the freebie registration-date check passes. Otherwise neither
        // button is switched on here.
        if (!SettingsManager.IsSynchronized())
        {
            authBtn.SetActive(true);
            UIEventListener.Get(authBtn).onClick += OnAuthClick;
        }
        else if (UserDataManager.CheckFreebieRegisterDate())
        {
            mailBtn.SetActive(true);
            UIEventListener.Get(mailBtn).onClick += OnMailClick;
        }

        // The market and daily buttons appear only once the unlocked level's dotID is above 7. For
        // example, a dotID of 8 shows them and a dotID of 7 hides them.
        if (UserData.instance.CurrentUnlockedLevel.dotID > 7)
        {
            marketBtn.SetActive(true);
            dailyBtn.SetActive(true);
        } else
        {
            marketBtn.SetActive(false);
            dailyBtn.SetActive(false);
        }
        
        // Hidden at start. OnMessageCountChange turns it on later when the virality count is above
        // zero.
        mailBtnIndicator.SetActive(false);

        // Started on Main.instance, so the coroutine's lifetime follows that object rather than
        // this UI.
        Main.instance.StartCoroutine(CheckShowVideoAdsBtn());
        
        SupersaleManager.Instance.CheckSupersaleAvailability((isAvailable) =>
        {
            // Unity's overloaded equality treats a destroyed object as null, so the callback does
            // nothing if the map UI was destroyed before the supersale check answered.
            if (this == null) return;

            if (_supersaleButton == null)
            {
                Debug.LogWarning("SuperSale button is not attached");
                return;
            }

            _supersaleButton.SetActive(isAvailable);
        });
        // Fixed path: child 5 of child 0 of this transform.
        rightGO = transform.GetChild(0).GetChild(5).gameObject;
        // Pending action logs are read from the persistent data file and sent only when a network
        // is available.
        if(DeviceInfo.IsNetworkAvailable())
            LogTable.CheckFileReadAndSendLogs(Application.persistentDataPath + "/ActionLogsTable.bin");
        // On the FB_AND build, the ads status is updated with false, false and an empty string
        // every time the map opens.
        if(Main.instance.pfevents.BuildName() == PFEvents.FB_AND)
            AdvertisementManager.Instance.UpdateAdsStatus(false, false, string.Empty);
}

    /// <summary>
    /// Hides the video button, then polls the ad mediator up to four times with 1-second waits
    /// between the first three checks. If the mediator is still not ready after about three
    /// seconds, the button stays hidden. For example, if it becomes ready at 1.5 s: check 1 fails
    /// and waits until 1 s, check 2 fails and waits until 2 s, then checks 3 and 4 pass and
    /// TryShowVideoAdsBtn runs.
    /// </summary>
    private IEnumerator CheckShowVideoAdsBtn()
    {
        if (videoAdvBtn == null)
            yield break;

        videoAdvBtn.SetActive(false);

        // Надо еще раз проверить через некоторое время
        // т.к. может не успеть инициализироваться
        if (!HasMediator()) // 1
            yield return new WaitForSeconds(1.0f);
        if (!HasMediator()) // 2
            yield return new WaitForSeconds(1.0f);
        if (!HasMediator()) // 3
            yield return new WaitForSeconds(1.0f);
        if (!HasMediator()) { // 4
            yield break;
        }

        TryShowVideoAdsBtn();
    }

    /// <summary>
    /// Also called from the onDayChanged event. It restarts the ads timer on every call, then shows
    /// the button only when ads can be shown and the Controls flag does not suppress video.
    /// </summary>
    private void TryShowVideoAdsBtn()
    {
        if (videoAdvBtn == null)
            return;

        VideoAdsManager.Instance.StartTimer();

        if (VideoAdsManager.Instance.CanShowVideoAds() && !Controls.instance.doNotShowVideo)
        {
            videoAdvBtn.SetActive(true);
            // SetPrize runs only after the button is activated, so the prize display is refreshed
            // each time the button is shown.
            videoAdvBtn.GetComponent<VideoAdsButtonController>().SetPrize();
        }
        else
        {
            videoAdvBtn.SetActive(false);
        }
    }

    private bool HasMediator()
    {
        return AdvertisementManager.Instance.CheckReady();
    }

    private void OnVideoAdvClick(GameObject go)
    {
        GlobalSceneManager.instance.ShowVideoAdv();
    }

    /// <summary>
    /// Blocks navigation with an error window only when the next map is not available locally and
    /// there is no network. In every other case it opens the map for NeededLevel. For example, if
    /// the map is not cached but the device is online, it still navigates.
    /// </summary>
    private void OnNextMapChangeClick(GameObject go)
    {
        if (!isNextMapAvailable && !DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
        }
        else
        {
            GlobalSceneManager.instance.ShowMap(NeededLevel);
        }
    }

    /// <summary>
    /// Same rule as the next-map button, using isPreviousMapAvailable. It also navigates to
    /// NeededLevel.
    /// </summary>
    private void OnPreviousMapChangeClick(GameObject go)
    {
        if (!isPreviousMapAvailable && !DeviceInfo.IsNetworkAvailable())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
        }
        else
        {
            GlobalSceneManager.instance.ShowMap(NeededLevel);
        }
    }

    protected override void Start()
    {
        base.Start();
        // Marks the first run as completed every time the map screen starts.
        SettingsManager.SetFirstRunCompleted(true);

        // Stops the level music. The map theme starts only when no "map" music is registered, so
        // coming back to the map does not restart a track that is already playing.
        AudioManager.instance.RemoveMusic("level");
        if (!AudioManager.instance.HasMusic("map"))
        {
                var music = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
                AudioManager.instance.AddMusic("map", music);
        }

        starsCountLabel.text = UserData.instance.levelStatistics.GetTotalStarCount().ToString();

        UserData.instance.money.onMoneyChange += OnMoneyChange;
        // Called once directly so the label is filled right away, without waiting for the first
        // change event.
        OnMoneyChange();

        UserData.instance.life.onLifesChange += OnLifesChange;
        lifeCountLabel.text = FormLifeCountText();
        // Starts the self-rescheduling life timer, which keeps running while a buff is active or
        // lives are refilling.
        UpdateLifeTime();

        UserData.instance.onMessageCountChange += OnMessageCountChange;
        
        PresentsUI.GetPresentsCount();

        // Must be filled before the chain starts, because TryShowIntegrationNews reads the first
        // entry of this list.
        _activeMapIntegrations = IntegrationLibrary.instance.GetCurrentLiveIntegrations("map");
        
        // When tutorial scenario 100500 is not needed, the full popup chain runs. Otherwise the
        // map may be locked for the tutorial instead.
        if (!TutorialController.instance.OnlyCheckNeedTutorial(100500))
            {
            // The completion action clears the field, which lets TryShowCatTutorial tell that no
            // chain is running.
            callChain = new CallChain(() =>
                {
                    callChain = null;
                });


                // Queues one alert step per alert counted at this moment. Each step pulls the next
                // alert from MapAlerts.
                for (var i = 0; i < MapAlerts.instance.Count; i++)
                    callChain.AddChain(TryShowAlert);
                callChain.AddChain(TryShowIntegrationNews);

                // The daily bonus step must come before the button step, because the bonus
                // window's callback sets needShowDailyBonusButton, which the next step applies.
                callChain.AddChain(TryShowDailyBonus);	
				callChain.AddChain(TryShowDailyBonusButton);	
                callChain.AddChain(TryShowMessage);
                callChain.AddChain(TryShowBulbulator);
                callChain.AddChain(TryShowNews);	
                callChain.AddChain(TryShowRateApp);
                callChain.AddChain(TryShowFeedback);
                callChain.AddChain(TryShowIntegrationButtons);
                callChain.AddChain(TryShowIntegrationReward);
                callChain.AddChain(TryShowIntegrationBook);
                callChain.AddChain(TryShowIntegrationNewsOnAdv);
                callChain.AddChain(TryShowCatchMeRewardPopup);

                callChain.Start();
            }
        else
        {
            // Input is restricted only when scenario 1 no longer needs to run and the unlocked
            // level id is from 2 to 8. For example, with id 5 the UI is locked, and with id 9 it
            // is not.
            if (!TutorialController.instance.OnlyCheckNeedTutorial(1) && UserData.instance.CurrentUnlockedLevel.id > 1 && UserData.instance.CurrentUnlockedLevel.id <= 8)
            {
                Debug.Log("SetLockUI: Tutorial on map");
                HiderWithHighlightedAreaManager.Instance.IsLock = true;
                HiderWithHighlightedAreaManager.Instance.SetInputRestrictions();    
            }
        }

        // Diagnostic dump of session, device and user data to the Unity log.
        Debug.LogWarning("session id: " + UserData.instance.SessionID);
        Debug.Log("level " + UserData.instance.levelStatistics.currentLevel);
        Debug.Log("device " + SystemInfo.deviceModel);
        Debug.Log("os " + (SystemInfo.operatingSystem.Contains("iPhone") ? "iPhone OS" : (SystemInfo.operatingSystem.Contains("Android") ? "Android OS" : SystemInfo.operatingSystem)));
        
        // Strips the platform prefix to leave only the version text. For example, "iPhone OS 12.1"
        // becomes "12.1". A string without either prefix is logged unchanged.
        var operatingSystem = SystemInfo.operatingSystem.Contains("iPhone OS ") ? SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty) :
            (SystemInfo.operatingSystem.Contains("Android OS ") ? SystemInfo.operatingSystem.Replace("Android OS ", string.Empty) : 
            SystemInfo.operatingSystem);
        
        Debug.Log("os ver: " + operatingSystem);
        Debug.Log("resolution " + Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        Debug.Log("unityVer " + Application.unityVersion);
        Debug.Log("ver " + Application.version);

        CurrencyLibItem currency = CurrencyLibrary.instance.GetItem(Currency.Money);
        var money = UserData.instance.money.GetCount(currency);
        Debug.Log("soft: " + money);

        Debug.Log("age: " + UserData.instance.age);
        Debug.Log("sex: " + UserData.instance.sex);
        Debug.Log("country " + UserData.instance.country);

        Debug.LogWarning("birthday: " + UserData.instance.bdate);

        Debug.LogWarning("SessionEndTime: " + UserData.instance.SessionEndTime);
        Debug.LogWarning("SessionInactivity: " + UserData.instance.SessionInactivity);
        Debug.LogWarning("SesBeginTime: " + UserData.instance.SessionBeginTime);
        Debug.LogWarning("SessopnDuration: " + UserData.instance.SessionDuration);
            
        // The list starts empty for each MapUI instance, so it holds just these two controllers
        // after Start.
        integrations.Add(BookIntegrationsController.Instance);
        integrations.Add(MapIntegrationsController.Instance);
        
        foreach (var integration in integrations)
        {
            integration.ShowIntegrations();
        }
        
        // The alignment runs before visibility is decided, so the tween endpoints are shifted even
        // when the button then stays hidden.
        CancelAdsButtonAllign ();
        TryShowCancelAdsButton();
    }

    /// <summary>
    /// All conditions must hold, and the level must be at least bongTriggerLevel. For example, with
    /// a trigger level of 10, level 9 gives false and level 10 can give true.
    /// isBulbulyatorForceShowed keeps this from being true again after TryShowBulbulator has shown
    /// the window.
    /// </summary>
    public static void CheckNeedShowBulbulyator(int currentLevel)
    {
        NeedShowBulbulyator = DeviceInfo.IsNetworkAvailable()
                                   && LevelScene.IsItFirstWinForCurrentLevel
                                   && UserData.instance.bulbulyatorActive
                                   && !UserData.instance.isBulbulyatorForceShowed
                                   && Controls.instance.bongTriggerEnabled
                                   && Controls.instance.bulbEnabled
                                   && !(currentLevel < Controls.instance.bongTriggerLevel);
    }

    /// <summary>
    /// Besides the feature flags, the time since the last rate prompt must be greater than
    /// Controls.showRateApp. For example, with last = 1000, now = 5000 and a threshold of 3600:
    /// 5000 − 1000 = 4000 &gt; 3600, so the prompt is allowed.
    /// </summary>
    public static void CheckNeedShowRateApp(int currentLevel)
    {
        NeedShowRateApp = DeviceInfo.IsNetworkAvailable()
                        && UserData.instance.showRateApp
                        && Controls.instance.rateTriggerEnabled
                        && PFExtension.GetTimestamp() - UserData.instance.lastShowRateApp > Controls.instance.showRateApp
                        && !(currentLevel < Controls.instance.rateTriggerLevel);
    }

    /// <summary>
    /// Shows the book for the current integration when the user has not recorded it yet and its
    /// type is not "map". The step completes right away, without waiting for the book to close.
    /// </summary>
    private void TryShowIntegrationBook()
    {
        var currentIntegration = IntegrationsManager.Instance.currentIntegration;

        if (currentIntegration != null && !UserData.instance.integrations.Contains(currentIntegration.integrationId) && currentIntegration.type != "map")
        {
            ShowIntegrationBook(currentIntegration.integrationId);
        }

        callChain.ChainComplete();
    }
	
	/// <summary>
	/// Shows the daily bonus at most once per app run, guarded by Main.dailyBonusShown. It is shown
	/// only when the date of the last bonus differs from today's date and the unlocked dotID is
	/// above 7. Otherwise the step completes immediately.
	/// </summary>
	private void TryShowDailyBonus()
	{
        Debug.Log("-== dailyBonusLastTaken: " + UserData.instance.dailyBonusLastTaken + "   " + UserData.instance.dailyBonusLastTaken.TimestampToDate());
        Debug.Log("-== ServerTime: " + ServerTimestampHandler.ServerTime);
        Debug.Log("-== dailyBonusShow: " + !Main.dailyBonusShown);
        Debug.Log("-== UserData.instance.dailyBonusDelta: " + UserData.instance.dailyBonusDelta + "   " +  new System.DateTime(Math.Abs(UserData.instance.dailyBonusDelta)));
        
        // Online, "today" is the server date.
        DateTime tims = ServerTimestampHandler.ServerTime.Date;
        if (!DeviceInfo.IsNetworkAvailable())
        {
            // Offline, "today" is the local clock shifted by the stored dailyBonusDelta ticks.
            tims = new DateTime(System.DateTime.Now.Ticks + UserData.instance.dailyBonusDelta);
        }
        
        if (!Main.dailyBonusShown && UserData.instance.dailyBonusLastTaken.TimestampToDate().Date != tims.Date && UserData.instance.CurrentUnlockedLevel.dotID > 7 )
        {
            Main.dailyBonusShown = true;

            // The chain waits here. It resumes only when the bonus window reports, through this
            // callback, whether the daily button should stay visible.
            WindowsManager.instance.ShowDailyBonus((activeDaily) => 
            {	
                needShowDailyBonusButton = activeDaily;
                callChain.ChainComplete();
            }) ;
        } else
        {
            callChain.ChainComplete();
        }
	}
	
	/// <summary>
	/// Applies the flag left by the previous step. If no bonus window opened this run, the static
	/// value from an earlier run is used, and it is false before any run has set it.
	/// </summary>
	private void TryShowDailyBonusButton() {
		dailyBtn.SetActive(needShowDailyBonusButton);
		callChain.ChainComplete();
	}
	
    /// <summary>
    /// Lazily creates the tutorial cat under rightGO and decides, from the unlocked level, whether
    /// the cat may appear. For ids from 2 to 8 the cat is allowed. Above 8, scenario 100500 is
    /// marked passed and the cat is disallowed. When the cat is allowed and the scenario is needed,
    /// it queues integration news, then either the special offer or the bank, then the cat slide.
    /// </summary>
    public void TryShowCatTutorial()
    {
        if (TutorialCat == null)
        {
            TutorialCat = Instantiate(Resources.Load("Tutorial/Cat/Tutor_cat_mirror", typeof(GameObject))) as GameObject;
            TutorialCat.transform.SetParent(rightGO.transform);
            TutorialCat.transform.localScale = Vector3.one;
            TutorialCat.transform.localPosition = new Vector3(0, 0, -1);
            // Places the cat two panel widths to the right of the parent's origin. For example, a
            // panel width of 300 gives an x of 600.
            TutorialCat.transform.localPosition = new Vector3(TutorialCat.transform.localPosition.x + TutorialCat.transform.GetComponent<UIPanel>().width * 2, 0, -1);
            TutorialCat.transform.GetChild(0).GetComponent<TutorialHelpWindowController>()
                .Load(100500);
        }
        if (UserData.instance.CurrentUnlockedLevel.id > 1 && UserData.instance.CurrentUnlockedLevel.id <= 8)
        {
            TutorialController.CanToShowCat = true;
        }
        else if (UserData.instance.CurrentUnlockedLevel.id > 8)
        {
            if (TutorialController.instance.OnlyCheckNeedTutorial(100500))
                UserData.instance.tutorial.PassScenario(100500);
            TutorialController.CanToShowCat = false;
        }

        if (TutorialController.CanToShowCat && TutorialController.instance.CheckNeedTutorial(100500))
        {
            // Adds to a chain that is already running rather than replacing it, so earlier queued
            // popups still complete.
            if (callChain == null)
            {
                callChain = new CallChain(() =>
                {
                    callChain = null;
                });
            }
            
            callChain.AddChain(TryShowIntegrationNews);
            
            // Shows the special offer when the sale manager wants it, and the bank window
            // otherwise.
            if (SaleManager.Instance.NeedShow())
            {
                Debug.Log("try show salemanager");
                callChain.AddChain(TryShowOffer);
            }
            else
            {
                callChain.AddChain(TryShowBank);
            }
            
            callChain.AddChain(TryShowCatLater);
            callChain.Start();
            
        }

        // If the cat is already open, the pillow of the current level is highlighted right away.
        if (TutorialCatAnimationSlide.catOpened)
        {
            HiderWithHighlightedAreaManager.Instance.Show(MapScene.instance.GetPillowWorldPosition(UserData.instance.CurrentUnlockedLevel.id));
        }
        // Always reactivates the cat and the hider, which undoes an earlier TryHideCatOnAWhile.
        TryShowCatHided();
    }

    /// <summary>
    /// Resets the cat's position and reloads its help window, then slides it up and highlights the
    /// current level's pillow. The step completes immediately after the slide starts.
    /// </summary>
    private void TryShowCatLater()
    {
        if (TutorialCat != null)
        {
            TutorialCat.transform.localScale = Vector3.one;
            TutorialCat.transform.localPosition = new Vector3(0, 0, -1);
            TutorialCat.transform.localPosition = new Vector3(TutorialCat.transform.localPosition.x + TutorialCat.transform.GetComponent<UIPanel>().width * 2, 0, -1);
            TutorialCat.transform.GetChild(0).GetComponent<TutorialHelpWindowController>()
                .Load(100500);
        }
        TutorialCat.transform.GetComponent<TutorialCatAnimationSlide>().SlideCatOnMapUp();
        HiderWithHighlightedAreaManager.Instance.Show(MapScene.instance.GetPillowWorldPosition(UserData.instance.CurrentUnlockedLevel.id));
        callChain.ChainComplete();
    }

    /// <summary>
    /// Uses a coroutine so that the offer opens after a short delay rather than in the same frame.
    /// </summary>
    private void TryShowOffer()
    {
        StartCoroutine(TryShowOfferLater());
    }

    /// <summary>
    /// Tries to open the special offer twice, after 0.2 s and then after another 0.5 s, passing
    /// ChainComplete as the close callback. If both attempts return false, it falls back to the
    /// bank window, whose close continues the chain. If there is no offer instance, the step
    /// completes at once.
    /// </summary>
    private IEnumerator TryShowOfferLater()
    {
        yield return new WaitForSeconds(0.2f);
        
        Debug.Log("Try show offer later");
        
        if (MapSpecialOffer.instance == null)
        {
            callChain.ChainComplete();
        }
        else if (!MapSpecialOffer.instance.OpenOfferWithoutClick(callChain.ChainComplete))
        {
            Debug.Log("Try show offer later again");
            
            yield return new WaitForSeconds(0.5f);
            
            if (!MapSpecialOffer.instance.OpenOfferWithoutClick(callChain.ChainComplete))
            {
                TryShowBank();
            }
        }
    }

    private void TryShowBank()
    {
        Debug.Log("TryShowBank");
        
        // The chain resumes when the bank window closes.
        WindowsManager.instance.ShowBank(callChain.ChainComplete);
    }
    

    /// <summary>
    /// Temporarily hides the cat and the highlight overlay. TryShowCatHided is the matching call
    /// that brings them back.
    /// </summary>
    public void TryHideCatOnAWhile()
    {
        if (TutorialCat != null)
        {
            TutorialCat.SetActive(false);
        }
        HiderWithHighlightedAreaManager.Instance.HideOnAWhile();
    }
    
    public void TryShowCatHided()
    {
        if (TutorialCat != null)
        {
            TutorialCat.SetActive(true);
        }

        HiderWithHighlightedAreaManager.Instance.ShowAfterHide();
    }
    
    /// <summary>
    /// Logs and completes the step at once.
    /// </summary>
    private void TryShowMessage()
    {
        Debug.Log("TryShowMessage");
        
        if (UserData.instance.viralityCount > Main.instance.prevMessageCount)
        {
            callChain.ChainComplete();
        }
        else
        {
            callChain.ChainComplete();
        }
    }

    /// <summary>
    /// Shows the bulbulyator window, with the chain continuing when it closes. It records and saves
    /// that the window was shown, so CheckNeedShowBulbulyator rejects it later. The flag is cleared
    /// whether or not the window appeared.
    /// </summary>
    private void TryShowBulbulator()
    {
        Debug.Log("TryShowBulbulator");
        if(NeedShowBulbulyator)
        {
            WindowsManager.instance.ShowBulbulyator(callChain.ChainComplete);
            UserData.instance.isBulbulyatorForceShowed = true;
            UserData.instance.Save();
        }
        else
        {
            callChain.ChainComplete();
        }

        NeedShowBulbulyator = false;
    }

    private void TryShowNews()
    {
        Debug.Log("TryShowNews");
        // NewsManager calls back when its news has finished, and that callback continues the
        // chain.
        NewsManager.instance.ShowNews(() => callChain.ChainComplete());
    }

    /// <summary>
    /// Shows the rate-app window when the flag is set, then clears the flag either way, so the
    /// prompt appears at most once per CheckNeedShowRateApp.
    /// </summary>
    private void TryShowRateApp()
    {
        Debug.Log("TryShowRateApp");
        if (NeedShowRateApp)
        {
            WindowsManager.instance.ShowRateApp(callChain.ChainComplete);
        }
        else
        {
            callChain.ChainComplete();
        }

        NeedShowRateApp = false;
    }

    /// <summary>
    /// Each call consumes one alert. A null alert, meaning none is left, completes the step without
    /// showing anything.
    /// </summary>
    private void TryShowAlert()
    {
        Debug.Log("TryShowAlert");
        var alert = MapAlerts.instance.GetAlert();
        if(alert == null)
        {
            callChain.ChainComplete();
            return;
        }
        
        WindowsManager.instance.ShowInfo(alert.title, alert.message, () => callChain.ChainComplete());
    }

    /// <summary>
    /// Only logs and passes control on.
    /// </summary>
    private void TryShowIntegrationButtons()
    {
        Debug.Log("TryShowIntegrationButtons");
        callChain.ChainComplete();
    }

    private void OnMessageCountChange()
    {
        // The mail indicator is on whenever the virality count is above zero.
        mailBtnIndicator.SetActive(UserData.instance.viralityCount > 0);
    }

    /// <summary>
    /// Removes the subscriptions made in Awake and Start. Without this, the UserData and
    /// VideoAdsManager events would keep calling handlers on the destroyed UI.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        UserData.instance.money.onMoneyChange -= OnMoneyChange;
        UserData.instance.life.onLifesChange -= OnLifesChange;
        UserData.instance.onMessageCountChange -= OnMessageCountChange;

        VideoAdsManager.Instance.onDayChanged -= TryShowVideoAdsBtn;
    }
    protected override void OnChangeOrientationToLandscape(object sender, EventArgs e)
    {
        base.OnChangeOrientationToLandscape(sender, e);
        
        // The first orientation event arrives while the scene is loading and only arms the flag.
        // Later changes show the splash while the layout switches.
        if(alreadyLoad)
            StartCoroutine(ChangeOrientationCoroutine());
        else
            alreadyLoad = true;
    }

    protected override void OnChangeOrientationToPortrait(object sender, EventArgs e)
    {
        base.OnChangeOrientationToPortrait(sender, e);
        
        if(alreadyLoad)
            StartCoroutine(ChangeOrientationCoroutine());
        else
            alreadyLoad = true;
    }

    /// <summary>
    /// Updates the life display in one of three states and reschedules itself every second until
    /// lives are full and no infinite-life buff is active. With the buff, the count label shows the
    /// remaining buff time instead of a count. While lives are refilling, the timer panel shows the
    /// time until the next life. When lives are full, the timer is hidden and no further update is
    /// scheduled.
    /// </summary>
    public void UpdateLifeTime()
    {
        if (UserData.instance.buffs.ContainsKey(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR) && UserData.instance.IsInfinityLifeBuffActive(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR))
        {
            int buffTimeLeft = UserData.instance.buffs[BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR].GetTimeLeft();
            lifeCountLabel.text = buffTimeLeft.SecondsToTime(true, true, true);
            lifeTimerPanel.SetActive(false);
            _heartIcon.spriteName = "item_22_80x80";
            
            // this.Invoke comes from PFExtensions and runs the delegate again one second later.
            this.Invoke(1f, () => UpdateLifeTime());
        }
        else if (!UserData.instance.life.isFull)
        {
            int buffTimeLeft = UserData.instance.life.GetTimeToNextAutoIncrement();
            lifeTimeLabel.text = buffTimeLeft.SecondsToTime(false, true, true);
            lifeTimerPanel.SetActive(true);
            lifeCountLabel.text = FormLifeCountText();

            this.Invoke(1f, () => UpdateLifeTime());
            _heartIcon.spriteName = "ico_life_82x82"; 
        }
        else
        {
            lifeTimerPanel.SetActive(false);
            lifeCountLabel.text = FormLifeCountText();
            _heartIcon.spriteName = "ico_life_82x82";
        }
    }

    /// <summary>
    /// Waits three end-of-frame points before refreshing the presents count, so that work finishing
    /// in those frames is done before the count is read.
    /// </summary>
    public IEnumerator UpdateVirality()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        PresentsUI.GetPresentsCount();
    }

    /// <summary>
    /// The button is visible only when bulbulyator is enabled in Controls, active for the user, and
    /// a network is available. The click handler is assigned with = rather than +=, so calling this
    /// again does not stack duplicate handlers.
    /// </summary>
    public void CheckBulbylator()
    {
        if (Controls.instance.bulbEnabled && UserData.instance.bulbulyatorActive && DeviceInfo.IsNetworkAvailable())
        {
            bulbulyatorBtn.SetActive(true);

            UpdateBulbulyatorCounter();
			UIEventListener.Get(bulbulyatorBtn).onClick = OnBulbulyatorClick;
        }
        else
        {
            bulbulyatorBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Counts the completed tasks out of three: account synchronized, app rated, friends shared.
    /// For example, synchronized and rated but not shared gives "2[FEDE59]/3[-]", which NGUI
    /// displays as 2/3 with "/3" colored. It does nothing while the button is hidden.
    /// </summary>
    public void UpdateBulbulyatorCounter()
    {
        if (bulbulyatorBtn != null && bulbulyatorBtn.activeSelf)
        {
            var counter = 0;

            if (SettingsManager.IsSynchronized())
                counter++;

            if (UserData.instance.appRateDone)
                counter++;

            if (UserData.instance.shareFriendsDone)
                counter++;

            bulbulyatorCounter.text = counter + "[FEDE59]/3[-]";
        }
    }

    private void OnLifesChange()
    {
        lifeCountLabel.text = FormLifeCountText();
        UpdateLifeTime();
    }

    /// <summary>
    /// Uses NGUI color markup around the maximum. For example, 3 of 5 lives gives "3[FEDE59]/5[-]".
    /// </summary>
    private string FormLifeCountText()
    {
        return UserData.instance.life.count + "[FEDE59]/" + UserData.instance.life.maxCount + "[-]";
    }
    
    private void OnMoneyChange()
    {
        CurrencyLibItem currency = CurrencyLibrary.instance.GetItem(Currency.Money);
        moneyCountLabel.text = UserData.instance.money.GetCount(currency).ToString();
    }

    private void OnBulbulyatorClick(GameObject btn)
    {
		// The window opens only after NetworkChecker confirms a connection.
		NetworkChecker.CheckConnection(delegate {
            WindowsManager.instance.ShowBulbulyator();
        });
    }

    private void OnSettingsClick(GameObject btn)
    {
        WindowsManager.instance.ShowSettings();
    }

    private void OnCancelAdsClick(GameObject btn)
    {
        WindowsManager.instance.ShowCancelAds();
    }

    public void HideCancelAdsButton()
    {
        cancelAdsBtn.SetActive(false);
    }

    /// <summary>
    /// The cancel-ads button is visible only on the FB_AND build, with ads enabled and an unlocked
    /// dotID above 50. On other builds it is always hidden.
    /// </summary>
    public void TryShowCancelAdsButton()
    {
        if (Main.instance.pfevents.BuildName() == PFEvents.FB_AND ) 
        {
            if (AdvertisementManager.Instance.adsStatus != AdsStatus.Enabled || UserData.instance.CurrentUnlockedLevel.dotID <= 50)
            {
                cancelAdsBtn.SetActive(false);
            } else
            {
                cancelAdsBtn.SetActive(true);
            }
        } else
        {
            cancelAdsBtn.SetActive(false);
        }
    }

    /// <summary>
    /// Moves both endpoints of the cancel-ads tween down by the height of the integration button
    /// grid and of the video ad button, each including a 40-unit gap. For example, 2 grid children
    /// with a cellHeight of 100 give 40 + 200 = 240, and an 80-unit video button gives 120, so both
    /// endpoints drop by 360. Each call subtracts again from the current values.
    /// </summary>
    public void CancelAdsButtonAllign ()
    {
        TweenPosition cancelAdsPos = cancelAdsBtn.gameObject.GetComponent<TweenPosition>();
        
        float addPosY = 40;
        
        // Отступ между кнопками миссий задается в инспекторе. Размер зависит от кол-ва активных миссий
        float integrationButtonsSizeY = 0;
        if(_integrationButtonGridController != null)
        {
            int countIntegrationsButton = _integrationButtonGridController.gameObject.transform.childCount;
            // An empty grid contributes nothing, not even the 40-unit gap.
            if(countIntegrationsButton > 0)
                integrationButtonsSizeY = addPosY + (countIntegrationsButton * _integrationButtonGridController.GetComponent<UIGrid>().cellHeight);
        }
        
        //Размер кнопки видеорекламы
        float videoAdsButtonSizeY = 0;
        // The video button is counted only if it is active at the moment this runs.
        if(videoAdvBtn != null && videoAdvBtn.activeSelf)
        {
            videoAdsButtonSizeY = NGUIMath.CalculateRelativeWidgetBounds(videoAdvBtn.transform).size.y;
            videoAdsButtonSizeY += addPosY;
        }

        // Расчет нового положения и позиции кнопки "NO AD"
        cancelAdsPos.from.y -= (integrationButtonsSizeY + videoAdsButtonSizeY);
        cancelAdsPos.to.y -= (integrationButtonsSizeY + videoAdsButtonSizeY);

        cancelAdsLabel.text = LocaleManager.instance.GetItem("cancel-ads-button");
    }

    private void OnMarketClick(GameObject btn)
    {
            // Records the market click in the transaction log and sends the events before
            // switching scenes.
            LogTable.AddTransactionMarketClick();
            Main.instance.pfevents.LogSend();
           
            GlobalSceneManager.instance.ShowMarket();
    }

    private void OnMoneyClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
                WindowsManager.instance.ShowBank();
        }
    }

    private void OnLivesClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
                // The no-lives window is parented under the scene object named "Panel", like the
                // other popup prefabs in this class.
                PrefabHelper.InstantiatePrefab(_noLivesPrefabWindow, GameObject.Find("Panel") );
        }
    }

    private void OnHomeClick(GameObject btn)
    {
            // The home button always opens the map at level 0.
            GlobalSceneManager.instance.ShowMap(0);
    }

    private void OnNavigatorClick(GameObject btn, bool isPressed)
    {
            if (isPressed)
                navigator.ToggleState();
    }

    private void OnDailyBonusClick(GameObject btn)
    {
        if (dailyBtn == null)
        {
            return;
        }
        // The window's callback updates both the static flag and the button, so the button can
        // disappear right after the bonus is taken.
        Action<bool> callbackDailyBonus = (activeDailyBonus) => 
        {	
            needShowDailyBonusButton = activeDailyBonus;
            dailyBtn.SetActive(needShowDailyBonusButton);
        };
           
        WindowsManager.instance.ShowDailyBonus(callbackDailyBonus);
    }

    /// <summary>
    /// For users without an active bulbulyator and with a network, it asks for a retention friend
    /// filter. If the request succeeds and returns at least one friend, it shows the bulbulyator
    /// button with a press handler that opens the return-friend window.
    /// </summary>
    private void ShowReturnFriendWindow()
    {
        if (!UserData.instance.bulbulyatorActive && DeviceInfo.IsNetworkAvailable())
        {
            TALTETRA.RequestVirality.GetFilter(TALTETRA.FilterType.RETANTION, 1, ((status, friendsId) =>
            {
                // The response is parsed and "response.data" is read as a JArray before the status
                // is checked.
                JArray array = (JArray) JToken.Parse(friendsId)["response"]["data"];
                if (status == TALTETRA.Request.ResponseStatus.SUCCESS)
                {
                    if (array.Count > 0)
                    {
                        bulbulyatorBtn.SetActive(true);
                        
                        UIEventListener.Get(bulbulyatorBtn).onPress = OnSecondBulbulyatorClick;
                    }
                }
            }));
        }
    }

    private void OnSecondBulbulyatorClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            WindowsManager.instance.ShowReturnFriend();
        }
    }

    /// <summary>
    /// Covers the layout change with the splash for its configured duration plus three more
    /// end-of-frame waits, then hides the splash.
    /// </summary>
    private IEnumerator ChangeOrientationCoroutine()
    {
        GlobalSceneManager.instance.ShowSplash();

        yield return new WaitForSeconds(GlobalSceneManager.splashDuration);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        GlobalSceneManager.instance.HideSplash();
    }
	
    /// <summary>
    /// Shows the catch-me reward popup when the flag is set, and clears the flag either way. The
    /// step does not wait for the popup to close.
    /// </summary>
    private void TryShowCatchMeRewardPopup()
    {
        if (NeedShowCatchMeRewardPopup)
        {
            var catchGameReward = PrefabHelper.InstantiatePrefab(_catchMeRewardPrefab, GameObject.Find("Panel"));
            var catchMeRewardController = catchGameReward.GetComponent<CatchMeRewardController>();

            catchGameReward.transform.localScale = Vector3.one;
            
            catchMeRewardController.Init();   
        }
        NeedShowCatchMeRewardPopup = false;
        callChain.ChainComplete();
    }

    public void ShowIntegrationButtons(List<string> integrationIds)
    {
        _integrationButtonGridController.Initialize(integrationIds);
    }

    /// <summary>
    /// Creates the book view under "Panel" at unit scale and loads the given integration into it.
    /// It does not touch the chain.
    /// </summary>
    public void ShowIntegrationBook(string integrationTextId)
    {
        Debug.Log("Try to show book id: " + integrationTextId);
        
        var bookGameObject = PrefabHelper.InstantiatePrefab(_bookPrefab, GameObject.Find("Panel"));
        var bookViewController = bookGameObject.GetComponent<BookViewController>();

        bookGameObject.transform.localScale = Vector3.one;
        
        bookViewController.Load(integrationTextId);
    }

    /// <summary>
    /// Acts only when the user came from a window into the GALVEZA integration. In that case, the
    /// integration news is shown only if no level in the integration's zone has statistics yet. The
    /// from-window flag is cleared and the step completes whatever the outcome, without waiting for
    /// the news window.
    /// </summary>
    private void TryShowIntegrationNewsOnAdv()
    {
        if (IntegrationsManager.Instance.tryGoToIntegrationFromWindow && IntegrationsManager.Instance.currentIntegration != null && IntegrationsManager.Instance.currentIntegration.integrationId == PFEvents.GALVEZA_INTEGRATION)
        {
            var reset = false;
            var zones = IntegrationLibrary.instance.GetZoneLevels(IntegrationsManager.Instance.currentIntegration.zoneId);
            // Any single level with statistics is enough to skip the news.
            foreach (var id in zones)
            {
                var status = UserData.instance.levelStatistics.GetStatistics(id);
                if (status != null)
                {
                    reset = true;
                    break;
                }
            }
            if (!reset)
            {
                var integrationNewsPrefabController = PrefabHelper.InstantiatePrefab(_integrationNewsPrefab, GameObject.Find("Panel"));
                var newsControl = integrationNewsPrefabController.GetComponent<IntegrationNewsViewController>();
                integrationNewsPrefabController.transform.localScale = Vector3.one;
                newsControl.Load(IntegrationsManager.Instance.currentIntegration.integrationId, IntegrationsManager.SHOW_FROM_ADVERTISING_MAP, null);
            }
        }

        IntegrationsManager.Instance.tryGoToIntegrationFromWindow = false;
        callChain.ChainComplete();
    }

    /// <summary>
    /// When the reward flag is set, it shows the reward popup, and the chain continues from
    /// endCallback once the popup finishes. For the GALVEZA integration, endCallback also opens the
    /// completion news before continuing. The flag is cleared in both branches.
    /// </summary>
    private void TryShowIntegrationReward()
    {
        Action endCallback = () =>
        {
            if (IntegrationsManager.Instance.currentIntegration.integrationId == PFEvents.GALVEZA_INTEGRATION)
            {
                var integrationNewsPrefabController = PrefabHelper.InstantiatePrefab(_integrationNewsPrefab, GameObject.Find("Panel"));
                var newsControl = integrationNewsPrefabController.GetComponent<IntegrationNewsViewController>();
                integrationNewsPrefabController.transform.localScale = Vector3.one;
                newsControl.Load(IntegrationsManager.Instance.currentIntegration.integrationId, IntegrationsManager.SHOW_FROM_COMPLETE, null);
            }
            
            callChain.ChainComplete();
        };
        
        if (NeedShowIntegrationReward)
        {
            var integrationRewardPrefabController = PrefabHelper.InstantiatePrefab(_integrationRewardPrefab, GameObject.Find("Panel"));
            var rewardControl = integrationRewardPrefabController.GetComponent<IntegrationRewardController>();

            integrationRewardPrefabController.transform.localScale = Vector3.one;

            rewardControl.Init(IntegrationsManager.Instance.currentIntegration, endCallback);
        }
        else
        {
            callChain.ChainComplete();
        }

        NeedShowIntegrationReward = false;
    }
    
    private bool isNextMapAvailable = false;
    private bool isPreviousMapAvailable = false;

    /// <summary>
    /// Does nothing on an advertising zone. Showing either button overwrites NeededLevel with
    /// levelID. Hiding a button leaves NeededLevel unchanged.
    /// </summary>
    public void TryShowChangeMapBtn(bool nextMap, bool show=false, int levelID=0)
    {
        if (MapScene.instance.currentZone.isAdvertasing == true)
            return;

        if (nextMap)
        {
            if (!show)
            {
                nextMapLabel.gameObject.SetActive(false);
                nextMapBtn.SetActive(false);
            }
            else
            {
                nextMapLabel.gameObject.SetActive(true);
                nextMapBtn.SetActive(true);
                NeededLevel = levelID;
            }
        }
        else
        {
            if (!show)
            {
                previousMapLabel.gameObject.SetActive(false);
                previousMapBtn.SetActive(false);
            }
            else
            {
                previousMapLabel.gameObject.SetActive(true);
                previousMapBtn.SetActive(true);
                NeededLevel = levelID;
            }
        }
    }

    public bool checkNextMapBtnActive() {
        return nextMapBtn.activeSelf;
    } 

    public bool checkPreviousMapBtnActive() {
        return previousMapBtn.activeSelf;
    }

    /// <summary>
    /// Only ever sets the availability flags to true, and nothing in this class resets them. Order
    /// 1 marks the next map available and returns early. Orders 2 and 3 mark the previous map
    /// available. Otherwise a neighbour counts as available only when its bundle URL is in the
    /// cache. For example, at order 4, map 5 and map 3 are each checked in the bundle cache.
    /// </summary>
    public void SetNextAndPreviousMapsAvailability(int curMapOrder)
    {
        int nextMapOrder = curMapOrder + 1;
        int prevMapOrder = curMapOrder - 1;

        if (curMapOrder == 1)
        {
            isNextMapAvailable = true; 
            return;
        }

        if (curMapOrder == 3 || curMapOrder == 2)
        {
            isPreviousMapAvailable = true;
        }

        var pref = Resources.Load<GameObject>("Maps/map_" + prevMapOrder + "/map");

        var nextCachedMap = MapLibrary.instance.GetByOrder(nextMapOrder);
        var prevCachedMap = MapLibrary.instance.GetByOrder(prevMapOrder);

        if (nextCachedMap != null)
        {
            var nextMap = BundleLibrary.instance.GetItemByMap(nextCachedMap.id);
            if (nextMap != null && !string.IsNullOrEmpty(nextMap.url)
                            && Caching.IsVersionCached(nextMap.url, Hash128.Parse(0.ToString())))
            {
                isNextMapAvailable = true; 
            }
        }

        if (prevCachedMap != null)
        {
            var prevMap = BundleLibrary.instance.GetItemByMap(prevCachedMap.id);
            if (prevMap != null && !string.IsNullOrEmpty(prevMap.url)
                            && Caching.IsVersionCached(prevMap.url, Hash128.Parse(0.ToString())))
            {
                isPreviousMapAvailable = true; 
            }
        }
    }
    
    private List<IntegrationLibItem> _activeMapIntegrations;

    /// <summary>
    /// Shows news for the first active map integration at most once per app run, guarded by
    /// Main.integrationNewsShown. It requires that the integration's reward has not been given and
    /// that the unlocked dotID is above 6. The chain continues from the news window's close
    /// callback.
    /// </summary>
    private void TryShowIntegrationNews()
    {
        //Если в пачке интеграций есть новые, показать окно с предложением перейти в интеграцию
        if (!Main.integrationNewsShown && _activeMapIntegrations.Count > 0 && !IntegrationsManager.Instance.HasRewardAlreadyGiven(_activeMapIntegrations[0].integrationId)
            && UserData.instance.CurrentUnlockedLevel.dotID > 6)
        {
            var integrationNewsPrefabController = PrefabHelper.InstantiatePrefab(_integrationNewsPrefab, GameObject.Find("Panel"));
            var newsControl = integrationNewsPrefabController.GetComponent<IntegrationNewsViewController>();
            integrationNewsPrefabController.transform.localScale = Vector3.one;
            newsControl.Load(_activeMapIntegrations[0].integrationId, IntegrationsManager.SHOW_FROM_MAIN_MAP, () => callChain.ChainComplete());
            Main.integrationNewsShown = true;
        }
        else
        {
            callChain.ChainComplete();
        }
    }
    
    /// <summary>
    /// Opens integration news outside the chain, with no completion callback. The from argument
    /// defaults to 1.
    /// </summary>
    public void ShowIntegrationNews(string integrationId, int from = 1)
    {
        var integrationNewsPrefabController = PrefabHelper.InstantiatePrefab(_integrationNewsPrefab, GameObject.Find("Panel"));
        var newsControl = integrationNewsPrefabController.GetComponent<IntegrationNewsViewController>();
        integrationNewsPrefabController.transform.localScale = Vector3.one;
        newsControl.Load(integrationId, from, null);
    }

    /// <summary>
    /// A zone that does not exist gives false. Maps of order 1 or 2 are always enterable. Any other
    /// map is enterable only when its bundle URL is in the cache.
    /// </summary>
    public bool CheckMapAvailability(int zoneID)
    {
        // Проверяем возможность захода на карту
        // 1. Существует ли зона?
        var zone = ZoneLibrary.instance.GetItem(zoneID);
        if (zone == null) {
            return false;
        }

        var map = MapLibrary.instance.GetByZone(zoneID);

        var cachedMapOrder = MapLibrary.instance.GetByZone(zoneID).order;
        if (cachedMapOrder == 1 || cachedMapOrder == 2)
        {
            return true;
        }

        var bundle = BundleLibrary.instance.GetItemByMap(map.id);

        if (bundle != null && !string.IsNullOrEmpty(bundle.url)
            && Caching.IsVersionCached(bundle.url, Hash128.Parse(0.ToString())))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Asks for feedback only from paying users, and at most once per run through
    /// Main.feedBackShow. The chain continues from the server reply.
    /// </summary>
    private void TryShowFeedback()
    {
        if (UserData.instance.paid && Main.feedBackShow == false)
        {
            RequestFeedback.Check(OnCheckDone);
        }
        else
        {
            callChain.ChainComplete();
        }
    }

    /// <summary>
    /// A request error or an "error" field in the response continues the chain. Otherwise
    /// feedBackShow is set, and only when "used" is "no" does the ask window open. The ask window's
    /// close then decides the next step.
    /// </summary>
    private void OnCheckDone(TALTETRA.Request.ResponseStatus status, string result)
    {
        if (status == TALTETRA.Request.ResponseStatus.ERROR)
        {
            Debug.Log(result);
            callChain.ChainComplete();
        }
        else
        {
            var response = JToken.Parse(result)["response"];

            if (response["error"] != null)
            {
                Debug.Log("on check feedback response error");
                callChain.ChainComplete();
            }
            else
            {
                var data = response["data"];

                var used = (string)data["used"];

                Main.feedBackShow = true;

                if (used == "no")
                {
                    WindowsManager.instance.ShowFeedbackAsk(OnAskWindowClose);
                }
                else
                {
                    callChain.ChainComplete();
                }
            }
        }
    }

    /// <summary>
    /// Declining continues the chain, and accepting opens the send window.
    /// </summary>
    private void OnAskWindowClose(bool next)
    {
        if (next)
        {
            WindowsManager.instance.ShowFeedbacSend(OnSendWindowClose);
        }
        else
        {
            callChain.ChainComplete();
        }
    }

    /// <summary>
    /// A successful send shows a money reward of Controls.feedbackPrizeCount with no extra items.
    /// The chain continues when that informer closes, or immediately if sending failed.
    /// </summary>
    private void OnSendWindowClose(bool success)
    {
        if (success == false)
        {
            callChain.ChainComplete();
        }
        else
        {

            WindowsManager.instance.ShowRewardInformerWithMoney(new List<BaseDropItem>(), Controls.instance.feedbackPrizeCount, delegate
            {
                callChain.ChainComplete();
            });
        }
    }

    private void OnAuthClick(GameObject btn)
    {
            WindowsManager.instance.ShowAuthorize();
    }

    /// <summary>
    /// After the connection check, a synchronized account opens presents and any other account is
    /// sent to authorize.
    /// </summary>
    private void OnMailClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(delegate
        {
                if (SettingsManager.IsSynchronized())
                    GlobalSceneManager.instance.ShowPresents();
                else
                    WindowsManager.instance.ShowAuthorize();
        });
    }

    private void OnFriendsClick(GameObject btn)
    {
        // Same gate as mail: a synchronized account opens the friends screen, and any other
        // account gets the authorize window.
        NetworkChecker.CheckConnection(delegate
        {
            if (SettingsManager.IsSynchronized())
            {
                    GlobalSceneManager.instance.ShowFriends();
            }
            else
            {
                    WindowsManager.instance.ShowAuthorize();
            }
        });
    }
    
}
