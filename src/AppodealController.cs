/*
 * Runs the Appodeal ad SDK through one persistent MonoBehaviour. CreateController makes the
 * object, Awake records it as Instance, and Init enables the ad types named in
 * Controls.instance.appodealAds, registers their listeners and initializes the SDK. Listener
 * results are queued by AdListener and run in Update on the main thread, where they go to
 * AdvertisementManager. ShowAd shows rewarded video until a per-session limit and then
 * interstitial, and two coroutines report Failed if no result arrives within 30 seconds after the
 * show or after a resume. ShowInterstitial pays currency2 from the UpdateDrop list when an
 * interstitial finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Api;
using PFExtensions;

/// <summary>
/// Advertisement controller for sdk Appodeal
/// </summary>
public class AppodealController : MonoBehaviour, IAdv
{
    //tiemout for get callback about closing ad
    private const float CALLBACK_TIMEOUT = 30f;
    /// <summary>
    /// Seconds AfterPauseCallbackChecker waits after the app resumes during a show before it
    /// reports Failed.
    /// </summary>
    private const float CALLBACK_AFTER_PAUSE_TIMEOUT = 30f;

    //cotrols strings
    private const string INTERSTITIAL = "INTERSTITIAL";
    /// <summary>
    /// SetAdsForShow matches these strings, together with INTERSTITIAL, against the entries of
    /// Controls.instance.appodealAds, and has a case only for INTERSTITIAL and NON_SKIPPABLE_VIDEO.
    /// </summary>
    private const string SKIPPABLE_VIDEO = "SKIPPABLE_VIDEO";
    private const string NON_SKIPPABLE_VIDEO = "NON_SKIPPABLE_VIDEO";
    private const string REWARDED_VIDEO = "REWARDED_VIDEO";
    private const string BANNER = "BANNER";

    //ad listeners
    private InterstitialAdListener _interstitialAdListener;
    private NonSkippableVideoAdListener _nonSkippableVideoAdListener;
    /// <summary>
    /// Created for the NON_SKIPPABLE_VIDEO entry, because that entry enables the SDK's rewarded
    /// video type.
    /// </summary>
    private RewardedVideoAdListener _rewardedVideoAdListener;

    //main queue for callbacks from appodeal
    public static readonly Queue<System.Action> ExecuteOnMainThread = new Queue<System.Action>();

    //init data
    private const string APP_KEY = "YOUR_APPODEAL_APP_KEY";
    //ad types for initialization by Appodeal
    private int _adsForInitialization = 0;

    //check _created flag during any time
    private static bool _created;

    private bool _isInited;
    /// <summary>
    /// ShowAd clears this after a show, and any queued listener result sets it, Started included;
    /// CallbackCooldownChecker reads it after the timeout.
    /// </summary>
    private bool _callbackReceived;
    private bool _adsShowCallback = false;
    /// <summary>
    /// Counts rewarded video shows since this object was created; CurrentReadyAdTypeForShow
    /// compares it with Controls.instance.appodealNonskippableVideoShowLimit.
    /// </summary>
    private int _nonSkippableVideoShowCounter = 0;
    /// <summary>
    /// True from a show until a non-Started result or a timeout, and OnApplicationPause starts the
    /// after-resume check only while it is true.
    /// </summary>
    private bool _checkAfterPauseCallback = false;

    //drops for current ad showing (for get mincoins after ad readon with hyperad)
    private AdvDropListItem[] _currentDropList;

    //instance
    private static AppodealController _instance;
    
    /// <summary>
    /// Null until Awake runs on the object made by CreateController.
    /// </summary>
    public static AppodealController Instance
    {
        get
        {
            return _instance;
        }
    }
    
    /// <summary>
    /// Controls.instance must be loaded before the first call, because SetAdsForShow reads its ad
    /// list. Listeners are registered before Appodeal.initialize, and later calls return at once.
    /// </summary>
    public void Init()
    {
        if (_isInited) {
            return;
        }
        Debug.Log("appodeal: initialization");
        _isInited = true;
        SetAdsForShow();
        PluginInitialization();
    }

    /// <summary>
    /// A null or empty array is ignored and the previous drop list is kept.
    /// </summary>
    public void UpdateDrop(AdvDropListItem[] drops)
    {
        if (drops != null && drops.Length > 0) {
            _currentDropList = drops;
        }
    }

    /// <summary>
    /// The static flag allows one object per session however often this is called, and
    /// DontDestroyOnLoad keeps that object across scene loads.
    /// </summary>
    public static void CreateController()
    {
        if (_created) {
            return;
        }
        _created = true;

        GameObject controllerObject = new GameObject("AppodealController");
        controllerObject.AddComponent<AppodealController>();
        DontDestroyOnLoad(controllerObject);
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// set ads for show and set ad listeners
    /// </summary>
    private void SetAdsForShow()
    {
        // For example, ["INTERSTITIAL", "NON_SKIPPABLE_VIDEO"] builds the mask
        // Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO. Other strings add nothing, and a
        // repeated entry leaves the mask unchanged but replaces the listener.
        foreach (string ad in Controls.instance.appodealAds)
        {
            Debug.Log("appodeal: ad = " + ad);
            switch (ad)
            {
                case INTERSTITIAL:
                    _adsForInitialization = _adsForInitialization | Appodeal.INTERSTITIAL;
                    _interstitialAdListener = new InterstitialAdListener(AdListener);
                    Appodeal.setInterstitialCallbacks(_interstitialAdListener);
                    break;

                case NON_SKIPPABLE_VIDEO:
                    _adsForInitialization = _adsForInitialization | Appodeal.REWARDED_VIDEO;
                    _rewardedVideoAdListener = new RewardedVideoAdListener(AdListener);
                    Appodeal.setRewardedVideoCallbacks(_rewardedVideoAdListener);
                    break;
            }
        }
    }

    /// <summary>
    /// init Appodeal plugin
    /// you can disable some network, set testmod, log etc
    /// </summary>
    private void PluginInitialization()
    {
        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableNetwork("inmobi");
        // The mask is zero when no entry in the list matched a case.
        Appodeal.initialize(APP_KEY, _adsForInitialization);
    }

    /// <summary>
    /// Drains every queued action each frame, dequeuing under the same lock the SDK thread uses to
    /// enqueue, and runs each action after the lock is released.
    /// </summary>
    public virtual void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            System.Action action;
            lock (ExecuteOnMainThread)
            {
                action = ExecuteOnMainThread.Dequeue();
            }
            action.Invoke();
        }
    }

    /// <summary>
    /// callback from ad listeners, handled on main thread
    /// </summary>
    private void AdListener(AdResult result)
    {
        // A Started result only marks that a callback arrived. Any other result ends the
        // after-pause check and is forwarded only once a show method has set _adsShowCallback.
        System.Action action = () =>
        {
            _callbackReceived = true;
            Debug.Log("appodeal: _adsShowCallback = " + _adsShowCallback);
            Debug.Log("appodeal: OnAdShownEventInvoke with result = " + result);
            // Returning here leaves _checkAfterPauseCallback set, so a resume still waits for the
            // final result.
            if (result == AdResult.Started) {
                return;
            }
            _checkAfterPauseCallback = false;
            if (_adsShowCallback) {
                AdvertisementManager.Instance.OnAdShownEventInvoke(result);
            }
        };
        // The listeners call this on the SDK's thread, while Update dequeues on the main thread.
        lock (ExecuteOnMainThread)
        {
            ExecuteOnMainThread.Enqueue(action);
        }
    }

    /// <summary>
    /// show ad from Appodeal
    /// </summary>
	public void ShowAd()
    {
        _adsShowCallback = true;
        int adType = CurrentReadyAdTypeForShow;
        // Zero means nothing is loaded. Failed is sent at once, and no timeout coroutine is
        // started.
        if (adType == 0) {
            AdvertisementManager.Instance.OnAdShownEventInvoke(AdResult.Failed);
            return;
        }
        Appodeal.show(adType);
        Debug.Log("appodeal: show " + adType);
        _callbackReceived = false;
        _checkAfterPauseCallback = true;
        if (adType == Appodeal.REWARDED_VIDEO) {
            // Only rewarded video shows count toward the limit, so interstitials never use it up.
            _nonSkippableVideoShowCounter++;
            Debug.Log("_nonSkippableVideoShowCounter = "  + _nonSkippableVideoShowCounter);
        }
        // The coroutine runs on Main.instance rather than on this component.
        Main.instance.StartCoroutine(CallbackCooldownChecker());
    }

    /// <summary>
    /// get mincoins after ad reading with hyperad
    /// </summary>
    /// <param name="showRewardWindow">Show reward window or not</param>
    public bool GiveReward(bool showRewardWindow)
    {
        // Returns false only when UserData is missing. Otherwise it returns true, even when the
        // reward comes out as 0.
        if (UserData.instance == null)
        {
            Debug.LogWarning("hyperads: UserData.instance is null!");
            return false;
        }

        int rewardMoney = GetRewardMoney();

        UserData.instance.money.AddCount("currency2", rewardMoney);

        if (showRewardWindow)
        {
            WindowsManager.instance.ShowThanksForAdWatchingWindow(rewardMoney);
        }

        return true;
    }

    /// <summary>
    /// Returns currency2 from a weighted random pick in the list set by UpdateDrop. It returns 0
    /// when the list is empty, the pick is null or the pick has no reward.
    /// </summary>
    private int GetRewardMoney()
    {
        int rewardMoney = 0;

        if (_currentDropList != null && _currentDropList.Length > 0)
        {
            // Find the drop using random weighted algorithm
            AdvDropListItem dropListItem = _currentDropList.GetRandomElementByWeight();

            AdvReward reward = null;
            if (dropListItem != null)
            {
                reward = dropListItem.drops;
            }
            else
            {
                Debug.LogWarning("appodeal: no dropListItem!");
            }

            if (reward != null)
            {
                rewardMoney = reward.currency2;
            }
            else
            {
                Debug.LogWarning("appodeal: no reward!");
            }
        }
        else
        {
            Debug.LogWarning("appodeal: reward list is empty!");
        }

        return rewardMoney;
    }

    public void ShowInterstitial()
    {
        _adsShowCallback = true;
        Debug.LogWarning("### _interstitialAdListener :" + (_interstitialAdListener != null ? "not null" : "null"));
        if (_interstitialAdListener != null) 
        {
            Debug.LogWarning("### _interstitialAdListener.IsReady :" + _interstitialAdListener.IsReady);
        }
        Debug.LogWarning("### Appodeal.isLoaded(Appodeal.INTERSTITIAL: " + Appodeal.isLoaded(Appodeal.INTERSTITIAL));

        // Ready means either the listener's flag or the SDK's own isLoaded check. When neither
        // holds, nothing is shown and no result is reported.
        if ((_interstitialAdListener != null && 
            _interstitialAdListener.IsReady) || 
            Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            Debug.LogWarning("### Show intersitial");

            UserData.instance.lastHyperAdXShow = PFExtension.GetTimestamp();
            // AdvReward unsubscribes itself on the first result, and it pays only a Finished one;
            // a show before that result does not add a second handler.
            AdvertisementManager.Instance.OnAdShownEventReceived -= AdvReward;
            AdvertisementManager.Instance.OnAdShownEventReceived += AdvReward;
            Appodeal.show(Appodeal.INTERSTITIAL);
        }
    }

    /// <summary>
    /// Pays the reward window only on Finished, and unsubscribes on any result, so one show leads
    /// to at most one payment.
    /// </summary>
    private void AdvReward(AdResult result)
    {
        Debug.LogWarning("### ADVREWARD!");
        if (result == AdResult.Finished)
        {
            GiveReward(true);
        }
        AdvertisementManager.Instance.OnAdShownEventReceived -= AdvReward;
    }

    /// <summary>
    /// check callback.
    /// if no callback in CALLBACK_TIMEOUT time - send failed result to AdvertisementManager
    /// </summary>
    private IEnumerator CallbackCooldownChecker()
    {
        // Any listener result since the show counts, even Started. Before reporting Failed, the
        // flag is cleared so a later resume does not start a second report for the same show.
        yield return new WaitForSeconds(CALLBACK_TIMEOUT);
        if (!_callbackReceived) {
            _checkAfterPauseCallback = false;
            Debug.Log("appodeal: no callback from Appodeal plugin! Sending Failed result");
            AdvertisementManager.Instance.OnAdShownEventInvoke(AdResult.Failed);
        }
    }

    /// <summary>
    /// get current ad type for show
    /// if not finished try to show another ad type
    /// </summary>
    private int CurrentReadyAdTypeForShow
    {
        // Rewarded video comes first when it is loaded and either the build is VK_IOS, which has
        // no limit, or the counter is below the limit; otherwise interstitial if loaded; otherwise
        // 0. Example: limit 3, counter 3, both loaded gives INTERSTITIAL.
        get
        {
            if (Controls.instance == null)
            {
                Debug.Log("appodeal: ready: Controls instance is null!");
                return 0;
            }

            Debug.Log(
                string.Format(
                    "appodeal: _nonSkippableVideoShowCounter = {0}; Controls.instance.appodealNonskippableVideoShowLimit = {1}; _rewardedVideoAdListener.IsReady = {2}",
                    _nonSkippableVideoShowCounter,
                    Controls.instance.appodealNonskippableVideoShowLimit,
                    _rewardedVideoAdListener == null ? "false" : _rewardedVideoAdListener.IsReady.ToString()
                )
            );
            if ((_rewardedVideoAdListener != null && 
				_rewardedVideoAdListener.IsReady) || 
				Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
			{
                if (Main.instance.pfevents.BuildName() == PFEvents.VK_IOS)
                {
                    return Appodeal.REWARDED_VIDEO;
                }

                if (_nonSkippableVideoShowCounter < Controls.instance.appodealNonskippableVideoShowLimit)
                {
                    return Appodeal.REWARDED_VIDEO;
                }
            }
		
			if ((_interstitialAdListener != null && _interstitialAdListener.IsReady)
				|| (Appodeal.isLoaded(Appodeal.INTERSTITIAL)))
			{
				return Appodeal.INTERSTITIAL;
			}
		
			return 0;
        }
    }

    /// <summary>
    /// check _isReady flag for any ad type
    /// </summary>
    public bool CheckReadyFlag()
    {
        // Sends the same flag to AdvertisementManager through OnReadyAdEventInvoke before
        // returning it.
        bool isReady = CurrentReadyAdTypeForShow > 0;

        Debug.Log("appodeal: is appodeal ad available: " + isReady);
        AdvertisementManager.Instance.OnReadyAdEventInvoke(isReady);
        return isReady;
    }

    private void OnApplicationPause(bool pauseState)
    {
		Debug.Log("pause application from appodeal");
		
        // Only a resume starts the check, and only while a show is still waiting for its final
        // result.
        if (!pauseState && _checkAfterPauseCallback) {
            Main.instance.StartCoroutine(AfterPauseCallbackChecker());
        }
    }

    private IEnumerator AfterPauseCallbackChecker()
    {
        yield return new WaitForSeconds(CALLBACK_AFTER_PAUSE_TIMEOUT);
        // Whichever pending check fires first clears the flag, so checks started by later resumes
        // for the same show find it false and stay silent.
        if (_checkAfterPauseCallback) {
            _checkAfterPauseCallback = false;
            Debug.Log("appodeal: no callback about finish video from Appodeal plugin");
            AdvertisementManager.Instance.OnAdShownEventInvoke(AdResult.Failed);
        }
    }
}
