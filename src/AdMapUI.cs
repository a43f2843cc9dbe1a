/*
 * Runs the map-screen HUD: Awake wires the buttons and picks between the auth and mail buttons,
 * and Start fills the star, crystal and life labels and subscribes to UserData change events,
 * which OnDestroy removes again. Start also queues a CallChain of startup popups: one alert step
 * per MapAlerts entry, then a message step, then an integration step. A one-second
 * self-rescheduling timer keeps the life countdown current until lives are full. Static helpers
 * compute the rate-app and bulbulyator flags from network state, user data, Controls settings and
 * the level number.
 */
using System.Collections;
using System.Collections.Generic;
using Garmerel.Native.Crossplatform;
using PFExtensions;
using UnityEngine;

public class AdMapUI : BaseUI
{

    [SerializeField] private GameObject bulbulyatorBtn;
    [SerializeField] private UILabel bulbulyatorCounter;
    [SerializeField] private GameObject settingsBtn;
    [SerializeField] private GameObject marketBtn;
    [SerializeField] private GameObject moneyBtn;
    [SerializeField] private GameObject livesBtn;
    [SerializeField] private GameObject authBtn;
    [SerializeField] private GameObject mailBtn;
    [SerializeField] private GameObject mailBtnIndicator;
    [SerializeField] private GameObject homeBtn;
    [SerializeField] private GameObject lifeTimerPanel;         
    [SerializeField] private GameObject friendsBtn;
    [SerializeField] private UILabel starsCountLabel;
    [SerializeField] private UILabel moneyCountLabel;
    [SerializeField] private UILabel lifeCountLabel;
    [SerializeField] private UILabel lifeTimeLabel;
    UILabel messageCountLabel;

    CallChain callChain;
    /// <summary>
    /// False until the first orientation callback; that first call only sets it, so the splash runs
    /// only on later orientation changes.
    /// </summary>
    bool alreadyLoad;


    /// <summary>
    /// Set by CheckNeedShowRateApp; the setter is also public, so other code can set or clear it.
    /// </summary>
    public static bool NeedShowRateApp { get; set; }
    /// <summary>
    /// Only CheckNeedShowBulbulyator can set this, because the setter is private.
    /// </summary>
    public static bool NeedShowBulbulyator { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // Runs before any click handler is attached, so the bulbulyator button's visibility and
        // handler come first.
        CheckBulbylator();
        UIEventListener.Get(settingsBtn).onClick += OnSettingsClick;
        UIEventListener.Get(marketBtn).onClick += OnMarketClick;
        // Money and lives use onPress, and their handlers check isPressed, so they fire on
        // press-down and ignore the release.
        UIEventListener.Get(moneyBtn).onPress += OnMoneyClick;
        UIEventListener.Get(livesBtn).onPress += OnLivesClick;
        UIEventListener.Get(homeBtn).onClick += OnHomeClick;
        UIEventListener.Get(friendsBtn).onClick += OnFriendsClick;
        // Exactly one of the auth and mail buttons is activated here, and neither is deactivated,
        // so the other keeps its scene state. An unsynchronized user sees auth and a synchronized
        // user sees mail.
        if (!SettingsManager.IsSynchronized())
        {
            authBtn.SetActive(true);
            UIEventListener.Get(authBtn).onClick += OnAuthClick;
        }
        else
        {
            mailBtn.SetActive(true);
            UIEventListener.Get(mailBtn).onClick += OnMailClick;
            
        }
        mailBtnIndicator.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();
        SettingsManager.SetFirstRunCompleted(true);
        AudioManager.instance.RemoveMusic("level");
        if (!AudioManager.instance.HasMusic("map"))
        {
            GameObject obj = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
            AudioManager.instance.AddMusic("map", obj);
        }

        // The market appears only after level 7 is passed: a value of 6 hides it and 7 shows it.
        if(UserData.instance.levelStatistics.lastPassedLevel > 6)
        {
            marketBtn.SetActive(true);
        }
        else
        {
            marketBtn.SetActive(false);
        }

        

        starsCountLabel.text = UserData.instance.levelStatistics.GetTotalStarCount().ToString();

        UserData.instance.money.onMoneyChange += OnMoneyChange;
        // Called once by hand so the crystal label is filled before any change event arrives.
        OnMoneyChange();

        UserData.instance.life.onLifesChange += OnLifesChange;
        lifeCountLabel.text = FormLifeCountText();
        UpdateLifeTime();
        UserData.instance.onMessageCountChange += OnMessageCountChange;

        PresentsUI.GetPresentsCount();

		// The lambda clears the field when the chain finishes. The alert and message steps each
		// call ChainComplete on this field when they are done.
		callChain = new CallChain (() => callChain = null);
		// One alert step is queued per entry counted now; each step pulls the next alert from
		// GetAlert itself.
		for (int i = 0; i < MapAlerts.instance.Count; i++) {
			callChain.AddChain (TryShowAlert);
		}
		callChain.AddChain (TryShowMessage);
		callChain.AddChain (TryShowIntegrationStartWindow);
		callChain.Start ();
        
    }

    public static void CheckNeedShowBulbulyator(int currentLevel)
    {
        // All seven conditions must hold. The level test is inclusive, so with bongTriggerLevel
        // 10, level 10 qualifies and level 9 does not.
        NeedShowBulbulyator = DeviceInfo.IsNetworkAvailable()
            && LevelScene.IsItFirstWinForCurrentLevel
            && UserData.instance.bulbulyatorActive
            && !UserData.instance.isBulbulyatorForceShowed
            && Controls.instance.bongTriggerEnabled
            && Controls.instance.bulbEnabled
            && currentLevel >= Controls.instance.bongTriggerLevel;
    }

    public static void CheckNeedShowRateApp(int currentLevel)
    {
        // The elapsed-time test is strict. With a timestamp of 1000, lastShowRateApp of 400 and a
        // threshold of 500, the difference of 600 passes, and a difference of exactly 500 would
        // fail.
        NeedShowRateApp = DeviceInfo.IsNetworkAvailable()
            && UserData.instance.showRateApp
            && Controls.instance.rateTriggerEnabled
            && PFExtension.GetTimestamp() - UserData.instance.lastShowRateApp > Controls.instance.showRateApp
            && currentLevel >= Controls.instance.rateTriggerLevel;
    }

    void TryShowMessage()
    {
        Debug.Log("TryShowMessage");
        if (UserData.instance.viralityCount > Main.instance.prevMessageCount)
        {
			callChain.ChainComplete ();
        }
        else
        {
			callChain.ChainComplete ();
        }
    }

    void TryShowAlert()
    {
        Debug.Log("TryShowAlert");
        MapAlertItem item = MapAlerts.instance.GetAlert();
        // With no alert left, the step completes at once so the chain can move on.
        if (item == null)
        {
			callChain.ChainComplete ();
            return;
        }

        // The chain advances only in the dialog's callback, so the next popup waits until this one
        // is dismissed.
        WindowsManager.instance.ShowInfo(item.title, item.message, () => 
		{
			callChain.ChainComplete ();	
		});
    }

    void TryShowIntegrationStartWindow()
    {
        Debug.Log("TryShowIntegrationStartWindow");
    }

    void OnMessageCountChange()
    {
        // The indicator shows whenever the count is above zero, whatever the button's current
        // state.
        mailBtnIndicator.SetActive(UserData.instance.viralityCount > 0);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // These three unsubscribes mirror the subscriptions in Start, so the long-lived UserData
        // events stop calling into this destroyed UI.
        UserData.instance.money.onMoneyChange -= OnMoneyChange;
        UserData.instance.life.onLifesChange -= OnLifesChange;
        UserData.instance.onMessageCountChange -= OnMessageCountChange;
    }

    protected override void OnChangeOrientationToLandscape(object sender, System.EventArgs e)
    {
        base.OnChangeOrientationToLandscape(sender, e);

        if (alreadyLoad)
        {
            StartCoroutine(ChangeOrientationCoroutine());
        }
        else
        {
            alreadyLoad = true;
        }
    }

    protected override void OnChangeOrientationToPortrait(object sender, System.EventArgs e)
    {
        base.OnChangeOrientationToPortrait(sender, e);

        if (alreadyLoad)
        {
            StartCoroutine(ChangeOrientationCoroutine());
        }
        else
        {
            alreadyLoad = true;
        }
    }

    private void UpdateLifeTime()
    {
        // While lives are not full, the label shows the time to the next life and this method
        // reschedules itself one second later. Once lives are full, no new call is scheduled, so
        // the loop stops.
        if (!UserData.instance.life.isFull)
        {
            int lifeTime = UserData.instance.life.GetTimeToNextAutoIncrement();
            lifeTimeLabel.text = PFExtension.SecondsToTime(lifeTime, false);
            this.Invoke(1f, UpdateLifeTime);
            lifeTimerPanel.SetActive(true);
            livesBtn.SetActive(true);
            // The timer panel takes space, so the count label is narrowed to 70 and moved to
            // x=100. When full, it widens to 110 at x=117.
            lifeCountLabel.width = 70;
            lifeCountLabel.transform.localPosition = new Vector3(100, 33, 0);
        }
        else
        {
            lifeTimerPanel.SetActive(false);
            livesBtn.SetActive(false);
            lifeCountLabel.width = 110;
            lifeCountLabel.transform.localPosition = new Vector3(117, 33, 0);
        }
    }

    public IEnumerator UpdateVirality()
    {
        // Three end-of-frame waits pass before the presents count is requested.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        PresentsUI.GetPresentsCount();
    }

    public void CheckBulbylator()
    {
        if (Controls.instance.bulbEnabled &&  UserData.instance.bulbulyatorActive && DeviceInfo.IsNetworkAvailable())
        {
            bulbulyatorBtn.SetActive(true);
            UpdateBulbulyatorCounter();
            // Assigning with = instead of += means repeated calls leave one handler rather than
            // stacking duplicates.
            UIEventListener.Get(bulbulyatorBtn).onClick = OnBulbulyatorClick;            
        }
        else
        {
            bulbulyatorBtn.SetActive(false);
        }
    }

    public void UpdateBulbulyatorCounter()
    {
        // The counter is refreshed only while the button exists and is active.
        if (bulbulyatorBtn != null && bulbulyatorBtn.activeSelf)
        {
            // Counts the finished steps out of three. Example: synchronized and app rated but not
            // shared gives "2[FEDE59]/3[-]".
            int count = 0;
            if (SettingsManager.IsSynchronized())
            {
                count++;
            }
            if (UserData.instance.appRateDone)
            {
                count++;
            }
            if (UserData.instance.shareFriendsDone)
            {
                count++;
            }

            bulbulyatorCounter.text = count + "[FEDE59]/3[-]";
        }
    }
      
    void OnLifesChange()
    {
        lifeCountLabel.text = FormLifeCountText();
        UpdateLifeTime();
    }

    string FormLifeCountText()
    {
        // Builds the same count/max text, e.g. count 3 and maxCount 5 give "3[FEDE59]/5[-]".
        return UserData.instance.life.count + "[FEDE59]/" + UserData.instance.life.maxCount + "[-]";
    }

    void OnMoneyChange()
    {
        // The label shows only the Crystal currency balance.
        CurrencyLibItem currency = CurrencyLibrary.instance.GetItem(CurrencyLib.Crystal);
        moneyCountLabel.text = UserData.instance.money.GetCount(currency).ToString();
    }

    void OnBulbulyatorClick(GameObject btn)
    {
        // The window opens from CheckConnection's first callback; no second callback is passed.
        NetworkChecker.CheckConnection(() =>
        {
            WindowsManager.instance.ShowBulbulyator(null);
        }, null);
    }

    void OnSettingsClick(GameObject btn)
    {
        WindowsManager.instance.ShowSettings();
    }

    void OnMarketClick(GameObject btn)
    {
        GlobalSceneManager.instance.ShowMarket();
    }

    void OnMoneyClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            NetworkChecker.CheckConnection(() =>
            {
                WindowsManager.instance.ShowBank();
            }, null);
        }
    }

    void OnLivesClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            WindowsManager.instance.ShowNoLives();
        }
    }

    void OnAuthClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(() =>
        {
            ShowVkAuthWindow();
        }, null);
        
    }

    void ShowVkAuthWindow()
    {
        WindowsManager.instance.ShowVKBanner(false);
    }

    void OnMailClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(() =>
        {
            // Synchronization is checked again when the network check returns, not only when Awake
            // chose which button to show.
            if (SettingsManager.IsSynchronized())
            {
                GlobalSceneManager.instance.ShowPresents();
            }
            else
            {
                WindowsManager.instance.ShowAuthorize();
            }
        }, null);
    }

    void OnHomeClick(GameObject btn)
    {
        GlobalSceneManager.instance.ShowMap();
    }

    void OnFriendsClick(GameObject btn)
    {
        NetworkChecker.CheckConnection(() =>
        {
            if (SettingsManager.IsSynchronized())
            {
                GlobalSceneManager.instance.ShowFriends();
            }
            else
            {
                // Unsynchronized users get the same banner call as the auth button instead of the
                // friends screen.
                WindowsManager.instance.ShowVKBanner(false);
            }
        }, null);
    }

    IEnumerator ChangeOrientationCoroutine()
    {
        GlobalSceneManager.instance.ShowSplash();
        // The splash stays up for splashDuration and then three more frames before it is hidden.
        yield return new WaitForSeconds(GlobalSceneManager.splashDuration);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        GlobalSceneManager.instance.HideSplash();
    }
}
