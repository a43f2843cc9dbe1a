/*
 * Runs the settings window: sound, music and orientation switches, profile, sync and login
 * actions, and Google Play leaderboard, achievement and sign-in buttons. Start wires the buttons,
 * fills the version and uid labels, and shows only the profile buttons that fit the current scene
 * and sync state. The Google sign-in buttons follow the authenticator's AuthChanged event and a
 * polling coroutine. Several actions close the window first and then open a confirm or info window
 * or send a server request. The Close override removes the authenticator handlers and stops the
 * polling before the base close runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Facebook.Unity;
using Garmerel.Native;
using Garmerel.Native.Crossplatform;

public class SettingsWindowController : WindowController
{
    /// <summary>
    /// Seconds between checks in LoggedInCheckRoutine, measured in real time.
    /// </summary>
    private const float LOGGED_IN_CHECK_INTERVAL = 5f;

    [SerializeField] private Switch soundBtn;
    [SerializeField] private UISprite soundIcon;
    [SerializeField] private Switch musicBtn;
    [SerializeField] private Switch lockOrientationBtn;
    [SerializeField] private UISprite musicIcon;
    
    [SerializeField] private GameObject changeProfileBtn;
    [SerializeField] private GameObject notificationsBtn;
    [SerializeField] private GameObject appErrorBtn;
    [SerializeField] private GameObject syncBtn;
    [SerializeField] private GameObject loginBtn;
    [SerializeField] private GameObject exitBtn;
    [SerializeField] private GameObject closeBtn;
    [SerializeField] private DownloadTexTop userAvatar;
    [SerializeField] private GameObject googleTopBtn;
    [SerializeField] private GameObject googleAchievementsBtn;

    // DEBUG
    [SerializeField]
    private UILabel version;
    [SerializeField]
    private UILabel uid;
    // END OF DEBUG

    [SerializeField] private GameObject googleAuthBtn;
    [SerializeField] private GameObject googleLogoutBtn;

    /// <summary>
    /// Handle of the polling coroutine, kept so Close can stop it.
    /// </summary>
    private Coroutine _loggedInCheckRoutine;
    /// <summary>
    /// Sign-in state seen on the last poll; a change from true to false triggers a button update.
    /// </summary>
    private bool _lastKnownLoggedIn;
    
    protected override void Start()
    {
        base.Start();

        // Handlers hooked to onPress check isPressed and so act on touch down; the onClick
        // handlers act once per click.
        UIEventListener.Get(soundBtn.gameObject).onPress += OnSoundClick;
        UIEventListener.Get(musicBtn.gameObject).onPress += OnMusicClick;
        UIEventListener.Get(lockOrientationBtn.gameObject).onPress += OnLockOrientationClick;
        UIEventListener.Get(loginBtn).onClick += OnLoginClick;
        UIEventListener.Get(exitBtn).onClick += OnExitClick;
        UIEventListener.Get(changeProfileBtn).onClick += OnChangeProfileClick;
        UIEventListener.Get(notificationsBtn).onClick += OnNotificationsClick;
        UIEventListener.Get(appErrorBtn).onClick += OnAppErrorPress;
        UIEventListener.Get(syncBtn).onClick += OnSyncClick;
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        
        UIEventListener.Get(googleTopBtn).onClick += OnGoogleTopClick;
        UIEventListener.Get(googleAchievementsBtn).onClick += OnGoogleAchievementsClick;
        UIEventListener.Get(googleAuthBtn).onClick += OnGoogleAuthClick;
        UIEventListener.Get(googleLogoutBtn).onClick += OnGoogleLogoutClick;
        
        version.text = "v " + DeviceInfo.BundleVersion;
        uid.text = LocaleManager.instance.GetItem("uid-user").Replace("{uid}", UserData.instance.uid);

        // Hides the four scene-dependent buttons so UpdateUserPanel can turn on just the set for
        // the current state.
        TurnOffAllSwitchableButtons();

        UpdateMusicStatus();
        UpdateSoundStatus();
        UpdateUserPanel();
        UpdateOrientationStatus();
        UpdateGoogleAuthBtns(Social.localUser.authenticated);

        // Set before the coroutine starts so the first poll compares against the current state.
        _lastKnownLoggedIn = Social.localUser.authenticated;
        _loggedInCheckRoutine = StartCoroutine(LoggedInCheckRoutine());
        // Sign-in changes reported by the authenticator update the buttons at once; Close removes
        // this handler.
        PFGooglePlayAuthenticator.Instance.AuthChanged += UpdateGoogleAuthBtns;
        
		Open(true);
    }

    private IEnumerator LoggedInCheckRoutine()
    {
        while (true)
        {
            // Only a change from signed in to signed out is acted on here; sign-ins reach the
            // buttons through AuthChanged.
            if (_lastKnownLoggedIn && !Social.localUser.authenticated)
            {
                UpdateGoogleAuthBtns(Social.localUser.authenticated);
            }

            _lastKnownLoggedIn = Social.localUser.authenticated;
            // WaitForSecondsRealtime ignores Time.timeScale, so polling goes on while the game is
            // paused.
            yield return new WaitForSecondsRealtime(LOGGED_IN_CHECK_INTERVAL);
        }
    }

    void OnExitClick(GameObject btn)
    {
		// OK leaves the level through onFailConfirm; cancel resumes the play panel.
		Action<bool> acb = (bool isOK) => 
		{
			if (isOK)
			{
				LevelScene.instance.onFailConfirm();
			}
			else
			{
				PlayPanel.instance.Resume();
			}
		};

		// The settings window closes before the confirm window appears.
		Close();
		WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("window-quit-to-menu-title"), LocaleManager.instance.GetItem("exit-confirm"), acb);
    }
   
    void OnSoundClick(GameObject btn, bool isPressed)
    {
		if (isPressed)
		{
			AudioManager.instance.ToggleSound();
			UpdateSoundStatus();
		}
    }

    void OnMusicClick(GameObject btn, bool isPressed)
    {
		if (isPressed)
		{
			AudioManager.instance.ToggleMusic();
			UpdateMusicStatus();
		}
    }

    void OnLockOrientationClick(GameObject btn, bool isPressed)
    {
      if (isPressed)
      {
        print("orientation: OnLockOrientationClick");

        // When locked, the screen goes to AutoRotation; when unlocked, it is pinned to the
        // orientation it reports now. Both the screen and the saved setting change, and then the
        // switch is refreshed.
        if (SettingsManager.IsOrientationLocked())
        {
          Screen.orientation = ScreenOrientation.AutoRotation;
          SettingsManager.SetScreenOrientation(ScreenOrientation.AutoRotation);
        }
        else
        {
          ScreenOrientation orientation = Screen.orientation; // ScreenOrientation in case of disabled lock !SettingsManager.IsOrientationLocked()
          Screen.orientation = orientation;
          SettingsManager.SetScreenOrientation(orientation);
        }

        UpdateOrientationStatus();
      }
    }

    void OnChangeProfileClick(GameObject btn)
    {
      Action<bool> acb = (bool isOK) =>
      {
        // On OK the first-run and cloud flags are reset and saved before friends are cleared, the
        // platform logs out and the start screen opens.
        if (isOK)
				{
					UserData.instance.isFirstRunVK = false;
          UserData.instance.isCloudChainInited = false;
          UserData.instance.isCloudAuthSynced = false;

          // console
          Debug.Log("=== isCloudChainInited set to " + UserData.instance.isCloudChainInited);

          UserData.instance.Save(true);

					FriendsManager.Clear();
					PlatformCurrent.LogOut();
					GlobalSceneManager.instance.ShowStart();
				}
      };

      // Only a synchronized profile asks for confirmation and resets saved flags; otherwise the
      // start screen opens at once with UserData untouched.
      if (SettingsManager.IsSynchronized())
      {
        WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("change-profile-confirm"), acb);
        Close(true);
      }
      else
      {
        Close(true);
        GlobalSceneManager.instance.ShowStart();
      }
    }

    void OnNotificationsClick(GameObject btn)
    {
      WindowsManager.instance.ShowNotifications();
    }

    void OnSyncClick(GameObject btn)
    {
      if (!DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

      // Runs when the sync request returns. It first hides the loading shown below, then stops
      // with an error window on an error status, a missing response or a response with an error
      // field.
      Action<TALTETRA.Request.ResponseStatus, string> syncCallback = (status, response) =>
      {
        WindowsManager.instance.HideLoading();

        if (status == TALTETRA.Request.ResponseStatus.ERROR)
        {
          WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("sync-error"));
          return;
        }

        JToken syncResponse = JToken.Parse(response)["response"];

        if (syncResponse == null || syncResponse["error"] != null)
        {
          WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("sync-error"));
          return;
        }

        // Only a good response gets here: the server time is processed, and response.data is
        // loaded into UserData and saved.
        ServerTimestampHandler.ProcessResponse(status, response);
        UserData.instance.Load(syncResponse["data"]);
        UserData.instance.Save(true);

        // The success window's callback reloads the map when the map scene is active.
        WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("sync-success-title"), LocaleManager.instance.GetItem("sync-success"), () =>
        {
          if (GlobalSceneManager.instance.IsMapScene())
            GlobalSceneManager.instance.ShowMap();
        });
      };

      // Loading is shown before the request so every path of syncCallback can hide it.
      WindowsManager.instance.ShowLoading();

      // Close settings window
      Close();

      TALTETRA.RequestSync.Default(SettingsManager.GetPlatform(), SettingsManager.GetId(), syncCallback, false, false);
    }

    void OnLoginClick(GameObject btn)
    {
			// The map is shown again whatever isChange and platform report.
			FacebookAuthorizer authorizer = new FacebookAuthorizer(btn, (isChange, platform) => { 
        GlobalSceneManager.instance.ShowMap();
      });

			authorizer.Authorize();
    }

    void OnCloseClick(GameObject btn, bool isPressed)
    {
      if (isPressed)
      {
        // Only a level scene has its play panel resumed; elsewhere the window just closes.
        if (GlobalSceneManager.instance.IsLevelScene())
          PlayPanel.instance.Resume();
      
			  Close();
      }
    }

    void UpdateMusicStatus()
    {
		bool enabled = AudioManager.instance.GetMusicEnabled();
		musicBtn.SetState(enabled);
    }

    void UpdateSoundStatus()
    {
		bool enabled = AudioManager.instance.GetSoundEnabled();
		soundBtn.SetState(enabled);
    }

    void UpdateOrientationStatus()
    {
      bool isOrientationLocked = SettingsManager.IsOrientationLocked();
      
      // console
     print("orientation: state is " + !isOrientationLocked);

      // The switch is on when orientation is not locked, that is, when the screen rotates freely.
      lockOrientationBtn.SetState(!isOrientationLocked);
    }

    void TurnOffAllSwitchableButtons()
    {
      changeProfileBtn.SetActive(false);
      syncBtn.SetActive(false);
      exitBtn.SetActive(false);
      loginBtn.SetActive(false);
    }

    void UpdateUserPanel()
    {
      // A level scene shows only exit. Elsewhere a synchronized profile shows change profile, sync
      // and the avatar, and an unsynchronized one shows login.
      if (GlobalSceneManager.instance.IsLevelScene())
      {
        exitBtn.SetActive(true);
      }
      else if (SettingsManager.IsSynchronized())
      {
        changeProfileBtn.SetActive(true);
        syncBtn.SetActive(true);
        userAvatar.url = UserData.instance.avatar;
        userAvatar.gameObject.SetActive(true);
      }
      else
      {
		 loginBtn.SetActive(true);
      }
    }

    void OnGoogleTopClick(GameObject btn) 
    {
      if (!DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

      // When signed out, a one-shot handler is hooked to AuthAttemptDone before the explicit
      // sign-in, so the leaderboard opens only if that attempt succeeds.
      if (!Social.localUser.authenticated)
      {
        PFGooglePlayAuthenticator.Instance.AuthAttemptDone += TryShowLeaderboardOnAuth;
        PFGooglePlayAuthenticator.Instance.TryAuthenticateExplicitly();
      }
      else
      {
        Social.ShowLeaderboardUI();
      }
    }
    
    void OnGoogleAchievementsClick(GameObject btn) 
    {
      if (!DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

      if (!Social.localUser.authenticated)
      {
        // Same flow as the leaderboard: sign in first, then TryShowAchievementsOnAuth shows
        // achievements on success.
        PFGooglePlayAuthenticator.Instance.AuthAttemptDone += TryShowAchievementsOnAuth;
        PFGooglePlayAuthenticator.Instance.TryAuthenticateExplicitly();
      }
      else
      {
        Social.ShowAchievementsUI();
      }
    }

    void TryShowLeaderboardOnAuth(bool authenticated)
    {
      // Unhooks itself first, so a later sign-in attempt does not reopen the leaderboard; a failed
      // attempt shows nothing.
      PFGooglePlayAuthenticator.Instance.AuthAttemptDone -= TryShowLeaderboardOnAuth;

      if (authenticated)
      {
        Social.ShowLeaderboardUI();
      }
    }

    void TryShowAchievementsOnAuth(bool authenticated)
    {
      // Same one-shot pattern as TryShowLeaderboardOnAuth, for achievements.
      PFGooglePlayAuthenticator.Instance.AuthAttemptDone -= TryShowAchievementsOnAuth;

      if (authenticated)
      {
        Social.ShowAchievementsUI();
      }
    }

    void OnGoogleAuthClick(GameObject btn) 
    {
      if (!DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

      // The buttons are not changed here; they follow AuthChanged.
      PFGooglePlayAuthenticator.Instance.TryAuthenticateExplicitly();
    }

    void OnGoogleLogoutClick(GameObject btn) 
    {
      if (!DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
				return;
			}

      // The buttons are not changed here; LoggedInCheckRoutine swaps them within 5 seconds once
      // Social.localUser reports signed out, and AuthChanged can do so sooner.
      PFGooglePlayAuthenticator.Instance.SignOut();
    }

    void UpdateGoogleAuthBtns(bool authenticated)
    {
      // One of the two Google buttons is always active and the other hidden.
      if (authenticated)
      {
        googleAuthBtn.SetActive(false);
        googleLogoutBtn.SetActive(true);
      }
      else
      {
        googleLogoutBtn.SetActive(false);
        googleAuthBtn.SetActive(true);
      }
    }

    public override void Close(bool forced = false, bool needHide = true)
    {
      // The authenticator is reached through its static Instance, so its handlers are removed here
      // to stop calls into a closed window; removing a handler that was never added does nothing.
      PFGooglePlayAuthenticator.Instance.AuthChanged -= UpdateGoogleAuthBtns;
      PFGooglePlayAuthenticator.Instance.AuthAttemptDone -= TryShowLeaderboardOnAuth;
      PFGooglePlayAuthenticator.Instance.AuthAttemptDone -= TryShowAchievementsOnAuth;
      
      // Stops the 5-second polling before the base close.
      StopCoroutine(_loggedInCheckRoutine);
      _loggedInCheckRoutine = null;

      base.Close(forced, needHide);
    }

    void OnAppErrorPress(GameObject btn)
    {
      Main.OpenSupportWebView();
    }
}
