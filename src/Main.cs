/*
 * Persistent application controller: Awake makes it the static instance, keeps its GameObject
 * across scene loads and starts notifications, device info, preferences and Play Games.
 * OnApplicationPause has a resume path that restores orientation, full screen, the level or the
 * map's presents check, and a pause path that pauses the level and saves locally and to the cloud.
 * Update turns the Escape key into the onEscapeClick event that scenes subscribe to, unless a
 * tutorial blocks it. Static helpers map the system language, open the support page and classify
 * orientations.
 */
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Garmerel;
using Garmerel.Native;
using Garmerel.Native.Crossplatform;
using Garmerel.Misc;
using PFExtensions;
using TALTETRA;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class Main : MonoBehaviour
{
    public TALTETRA.IServer server = new TALTETRA.Server();

    public PFEvents pfevents;

    public static string googleLeaderbordID = "YOUR_GOOGLE_LEADERBOARD_ID";

    public static string iosLeaderbordID = "12345";

    public static string appStoreLink = "itms-apps://itunes.apple.com/app/idYOUR_APP_STORE_ID";

    public static string playStoreLink = "market://details?id=com.garmerel.indicatfb";

    public static int messageShowCount;

    public static bool dailyBonusShown;

    public static bool feedBackShow;

    public static bool integrationNewsShown;

    /// <summary>
    /// When true, pausing the app skips the local and cloud save.
    /// </summary>
    public bool saveBlock;

    private bool shownQuitConfirm;

    public int prevMessageCount;

    public const string DEFAULT_LANGUAGE = "ru";

    public const string FBPermissions = "email, public_profile, publish_actions, user_birthday, user_friends, user_games_activity";

    public static ScreenOrientation screenOrientation;

    public bool isAmazonBuild;

    public static bool showDefaultAds;

    public static Main instance { get; private set; }

    /// <summary>
    /// Scene behaviours such as MarketScene add handlers in Awake and remove them in OnDestroy;
    /// since this object outlives scenes, a handler left attached would still be invoked after its
    /// scene unloads.
    /// </summary>
    public event EscapeHandler onEscapeClick;

    private void Awake()
    {
        Main.instance = this;

        this.pfevents = base.gameObject.AddComponent<PFEvents>();

        Notification.Init();
        Notification.CancelAll();
        DeviceInfo.Init();
        SharedPrefs.Init();

        AndroidUI.EnableFullScreen();
        // -1 is SleepTimeout.NeverSleep, which keeps the screen on during play.
        Screen.sleepTimeout = -1;
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;

        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // After a resume with automatic or unknown orientation, auto-rotation is set again one
            // second later through ResetOrientation.
            if (Screen.orientation == ScreenOrientation.AutoRotation || Screen.orientation == ScreenOrientation.Unknown)
            {
                base.StartCoroutine(this.ResetOrientation(ScreenOrientation.AutoRotation));
            }

            DeviceInfo.Init();
            AndroidUI.EnableFullScreen();

            if (GlobalSceneManager.instance.IsLevelScene())
            {
                // The level resumes only when no window is open; otherwise it stays paused.
                if (WindowsManager.instance.GetOpenWindowsCount() == 0)
                {
                    PlayPanel.instance.Resume();
                }
            }
            else if (GlobalSceneManager.instance.IsMapScene())
            {
                // Records the count before PresentsUI.GetPresentsCount runs, so
                // OnMessageCountChange can tell whether it grew.
                this.prevMessageCount = UserData.instance.viralityCount;
                // A handler left by an earlier resume whose request changed no count is not added twice.
                UserData.instance.onMessageCountChange -= OnMessageCountChange;
                UserData.instance.onMessageCountChange += OnMessageCountChange;
                PresentsUI.GetPresentsCount();
            }

            if (!GlobalSceneManager.instance.isLoad)
            {
                UserData.instance.life.CheckAutoIncrement();
            }

            FacebookEventManager.ActivateApp();

        }
        else
        {
            if (GlobalSceneManager.instance.IsLevelScene())
            {
                PlayPanel.instance.Pause();
            }

            // Saving is skipped while saveBlock is set or a scene is loading; otherwise user data
            // is saved locally first, then the CloudDelegate found in the scene is asked to save
            // to the cloud.
            if (!saveBlock && !GlobalSceneManager.instance.isLoad)
            {
                UserData.instance.Save(false);
                FindObjectOfType<Garmerel.Native.Crossplatform.Cloud.CloudDelegate>().SaveToCloud();
            }
        }

    }

    private IEnumerator ResetOrientation(ScreenOrientation orientation = ScreenOrientation.AutoRotation)
    {
        yield return new WaitForSeconds(1f);
        Screen.orientation = orientation;
    }

    /// <summary>
    /// One-shot handler that removes itself on its first call after a resume. Example:
    /// prevMessageCount 3 and a new viralityCount of 5 increments messageShowCount and opens the
    /// presents window; a new count of 3 or less does nothing.
    /// </summary>
    private void OnMessageCountChange()
    {
        UserData.instance.onMessageCountChange -= OnMessageCountChange;
        if (UserData.instance.viralityCount > this.prevMessageCount)
        {
            messageShowCount++;
            GlobalSceneManager.instance.ShowPresents();
        }
    }

    /// <summary>
    /// Finishes start-up after loading: content helper, gem preload, friends list and notification
    /// delegate. callback runs from FriendsManager.Get's completion lambda, not from PostLoad
    /// itself, and a null callback is skipped; AddNotificationDelegate runs right after Get is
    /// issued without waiting for it.
    /// </summary>
    public void PostLoad(Action callback)
    {
        Debug.Log("POST LOAD");
        ContentHelper.instance.Init();
        ContentHelper.instance.PreloadGems(30);
        FriendsManager.Get(false, () => {
            if (callback != null)
            {
                callback.Invoke();
            }
            return;
        });
        this.AddNotificationDelegate();

        Debug.Log("POST LOAD END");
    }

    private void Start()
    {
        AppNotification.Init();

        // Invite data is read only when the file exists in persistent storage, and expired entries
        // are removed right after.
        if (FileManager.GetFileExists(FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat"))
        {
            FriendsManager.ReadDicFromFile(FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
            FriendsManager.DeleteExpiredFriendLim(7d);
        }

        PFGooglePlayAuthenticator auth = new PFGooglePlayAuthenticator();
        if (DeviceInfo.IsNetworkAvailable())
        {
            auth.TryAuthenticateOnGameStart();
        }
    }

    private void OnApplicationQuit()
    {
        TutorialController.instance.Clear();
        AppNotification.Clear();
    }

    private void Update()
    {
        // Called every frame to keep the Android navigation bar hidden.
        AndroidUI.HideNavigationBar();

        // Escape is ignored unless pressed this frame, and also while a tutorial scenario is
        // unfinished on the map or any tutorial scenario is current.
        if (!Input.GetKeyDown(KeyCode.Escape) || 
            (TutorialController.instance.NotEndedScenario > 0 && 
                GlobalSceneManager.instance.IsMapScene()) || 
                TutorialController.currentScenario > 0)
        {
            return;
        }

        // The NotEndedScenario check repeats here so that on non-map scenes an unfinished tutorial
        // also blocks the event; with no subscribers nothing happens.
        if (this.onEscapeClick != null && TutorialController.instance.NotEndedScenario <= 0)
        {
            this.onEscapeClick();
        }
    }

    private void OnDestroy()
    {
        if (!GlobalSceneManager.instance.isLoad)
        {
            UserData.instance.Save(false);
        }
    }

    public void PFInvoke(float delay, Action callback)
    {
        this.Invoke(delay, callback);
    }

    /// <summary>
    /// Maps the device language to the game's language code; Russian, Belarusian and Ukrainian
    /// share "ru", and any language not listed, English included, gives "en".
    /// </summary>
    public static string GetApplicationSystemLanguage()
    {
        string result;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Ukrainian:
                result = "ru";
                break;
            case SystemLanguage.French:
                result = "fr";
                break;
            case SystemLanguage.German:
                result = "de";
                break;
            case SystemLanguage.Korean:
                result = "ko";
                break;
            case SystemLanguage.Chinese:
                result = "zh_s";
                break;
            case SystemLanguage.Italian:
                result = "it";
                break;
            case SystemLanguage.Spanish:
                result = "es";
                break;
            case SystemLanguage.Norwegian:
                result = "no";
                break;
            case SystemLanguage.Japanese:
                result = "jp";
                break;
            case SystemLanguage.Portuguese:
                result = "por_br";
                break;
            default:
                result = "en";
                break;
        }
        return result;
    }

    public static void OpenSupportWebView()
    {
        // InitOmnidesk is passed as the callback of SharedPrefs.GenerateUniqueId, so
        // SharedPrefs.UniqueId is read there rather than here.
        SharedPrefs.GenerateUniqueId(string.Empty, InitOmnidesk);
    }

    private static void InitOmnidesk()
    {
        string platform = "andFB";
        if (SettingsManager.IsSynchronized())
        {
            platform += UserData.instance.socialID;
        }
        OmnideskBuilder omnideskBuilder = new OmnideskBuilder();
        string applicationSystemLanguage = Main.GetApplicationSystemLanguage();
        // The support page is limited to English and Russian; e.g. German maps to "de" above and
        // falls back to "en" here.
        if (applicationSystemLanguage != "en" && applicationSystemLanguage != "ru")
        {
            applicationSystemLanguage = "en";
        }
        Omnidesk omnidesk = omnideskBuilder.SetLocale(applicationSystemLanguage).SetPlatform(platform).SetPlatformID(SharedPrefs.UniqueId).SetProjectName("indikot").SetDevice(SystemInfo.deviceModel).SetBuild(DeviceInfo.BundleVersion);
        Debug.Log("Omni desk url : " + omnidesk.GetRequestURL());
        WebView.Instance.OpenUrl(omnidesk.GetRequestURL());
    }

    public void AddNotificationDelegate()
    {
        base.gameObject.AddComponent<NotificationDelegate>();
    }

    /// <summary>
    /// Unknown counts as landscape; AutoRotation and both portrait values return false, unlike
    /// OrientationController.IsLandscape, which treats everything but portrait as landscape.
    /// </summary>
    public static bool IsOrientationLandscape(ScreenOrientation orientation)
    {
        switch (orientation)
        {
            case ScreenOrientation.Unknown:
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
                return true;
            default:
                return false;
        }
    }

    public void LoadImage(string url, Action<Texture2D> callback)
    {
        base.StartCoroutine(this.LoadImageCoroutine(url, callback));
    }

    private IEnumerator LoadImageCoroutine(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return www;
        callback(www.texture);
        www.Dispose();
    }
    public delegate void EscapeHandler();
}
