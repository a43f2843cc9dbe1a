/*
 * Drives the start screen: a loading view that reverses its progress tween to reveal the start
 * menu, and a menu whose play, social and settings buttons lead onward. Awake wires the buttons,
 * picks labels by sync state, and sets the logo and loading text by system language. Start
 * replaces level music with a looping map theme and hides the splash. ShowStartUI runs once
 * loading ends. It may quit for technical works, report earlier zones as achievements and apply
 * the saved orientation lock, then either go straight to the map when synchronized or play the
 * tween that reveals the menu.
 */
using UnityEngine;
using System.Collections;
using PFExtensions;
using System;
using System.Collections.Generic;
using TALTETRA;
using Garmerel.Native.Crossplatform;
using Garmerel.Native.Crossplatform.Cloud;
using UnityEngine.Purchasing;

public class StartUI : BaseUI
{
	[SerializeField] protected UITexture orientableBackground;
	[SerializeField] UITexture title;
	[SerializeField] GameObject loadUI;
	[SerializeField] GameObject startUI;
	[SerializeField] TweenPosition progressTween;
	[SerializeField] UILabel progressLabel;
	[SerializeField] GameObject playBtn;
	[SerializeField] UILabel playBtnLabel;
	[SerializeField] GameObject socialBtn;
	[SerializeField] UILabel socialBtnLabel;
	[SerializeField] GameObject settingsBtn;
	[SerializeField] GameObject vkBonusPanel;
	[SerializeField] UIAnchor centerAnchor;
	[SerializeField] UIAnchor rightAnchor;
	[SerializeField] UITexture icon;

	private bool isAlreadyOpened;

	protected override void Awake()
	{
		base.Awake();
		// The menu stays hidden while the global scene manager is loading; ActivateLoadUI shows
		// the load view under the same flag.
		startUI.SetActive(!GlobalSceneManager.instance.isLoad);
	
		UIEventListener.Get(playBtn).onClick += OnPlayClick;
		UIEventListener.Get(socialBtn).onClick += OnSocialClick;
		UIEventListener.Get(settingsBtn).onClick += OnSettingsClick;

		if (!GlobalSceneManager.instance.isLoad)
		{
			// ShowStartUI repeats this sync-dependent labelling unconditionally.
			if(SettingsManager.IsSynchronized())
			{
				socialBtnLabel.text = LocaleManager.instance.GetItem("quit-from-social-network");
				vkBonusPanel.SetActive(false);
				playBtnLabel.text = LocaleManager.instance.GetItem("social-play-continue");
			}
			else
			{
				socialBtnLabel.text = LocaleManager.instance.GetItem("login-to-vk");
				vkBonusPanel.SetActive(true);
				playBtnLabel.text = LocaleManager.instance.GetItem("login-to-social-network-later");
			}
		}
		SetLanguage();
	}

    public void ActivateLoadUI() {
        loadUI.SetActive(GlobalSceneManager.instance.isLoad);
    }

	protected virtual void OnDestroy()
	{
		base.OnDestroy();
	}

	private void SetLanguage()
	{
		// Only a system language of exactly "ru" gets the first texture and text; every other
		// language gets the second pair.
		if(Main.GetApplicationSystemLanguage() == "ru")
		{
			title.mainTexture = Resources.Load<Texture>("Textures/logo_rus");
			progressLabel.text = "Подождите, идет загрузка";
		}	
		else
		{
			title.mainTexture = Resources.Load<Texture>("Textures/logo_eng");
			progressLabel.text = "Loading";
		}
	}

	protected override void Start()
	{
		base.Start();
		AudioManager.instance.RemoveMusic("level");
		if (!AudioManager.instance.HasMusic("map"))
		{
			// Checking HasMusic first stops a second map theme from starting while "map" is still
			// registered.
			GameObject map = AudioManager.instance.PlayLooped("map_theme_1_1", everLooping: true, parent: AudioManager.instance.gameObject);
			AudioManager.instance.AddMusic("map", map);
		}

		GlobalSceneManager.instance.HideSplash();
		orientationController.UpdateOrientation();
	}

	protected override void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		base.OnChangeOrientationToLandscape(sender, e);
		SetBackgroundForLandscape();
	}

	protected override void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		base.OnChangeOrientationToPortrait(sender, e);
		SetBackgroundForPortrait();
	}

	private void SetBackgroundForLandscape()
	{
		// Landscape derives the background's aspect from its width; portrait derives it from its
		// height.
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}

	private IEnumerator ShowSplashCoroutine()
	{
		// The first call only records that the screen has opened; later calls show the splash
		// again. Both paths hide it after splashDuration.
		if(isAlreadyOpened)
		{
			GlobalSceneManager.instance.ShowSplash();
		}
		else
		{
			isAlreadyOpened = true;
		}
	
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);

		GlobalSceneManager.instance.HideSplash();
	}

	private void SetOrientationLock()
	{
		if(SettingsManager.IsOrientationLocked())
		{
			Screen.orientation = SettingsManager.GetScreenOrientationFromSave();
		}
		else
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}

	#region ButtonHandlers

	private void OnPlayClick(GameObject btn)
	{
		// On the "local" platform, play first loads cloud data and OnCloudFinishLoadStartUi opens
		// the map; other platforms open map 0 directly.
		if (SettingsManager.GetPlatform() == "local")
		{
			WindowsManager.instance.ShowLoading();
			// The handler is attached before the load starts, so even an immediate finish reaches
			// it.
			CloudDelegate.OnFinish += OnCloudFinishLoadStartUi;
			UserData.instance.isCloudChainInited = true;
			Debug.Log("=== isCloudChainInited set to " + UserData.instance.isCloudChainInited);

			// This requires a CloudDelegate in the scene.
			FindObjectOfType<CloudDelegate>().LoadFromCloud("indikot_fb");
		}
		else
		{
			GlobalSceneManager.instance.ShowMap(0);
		}
	}
	
	private void OnSocialClick(GameObject btn)
	{
		var authoriser = new FacebookAuthorizer(socialBtn, OnSuccessAuthCallback, OnErrorAuthCallback);
		authoriser.Authorize();
	}
	
	private void OnSuccessAuthCallback(bool change, string platform)
	{
		GlobalSceneManager.instance.ShowMap(0);
	}

	private void OnErrorAuthCallback(bool isSyncError)
	{
	}

	private void OnSettingsClick(GameObject btn)
	{
		WindowsManager.instance.ShowSettings();
	}

	#endregion

	public void ShowStartUI()
	{
		// Under technical works, an alert is shown whose callback freezes time and quits the app;
		// nothing below runs.
		if (Controls.instance.technicalWorks)
		{
			WindowsManager.instance.ShowAlert(LocaleManager.instance.GetItem("technical-works"), delegate
				{
					Time.timeScale = 0;
					Application.Quit();
				});
			return;
		}

		if (DeviceInfo.IsNetworkAvailable())
		{
			ZoneLibItem currentZone = ZoneLibrary.instance.GetByLevel(UserData.instance.CurrentUnlockedLevel.id);
			if (currentZone == null)
			{
				Debug.Log("Level " + UserData.instance.CurrentUnlockedLevel.id + " not found zone!");
			}
			
			// The loop walks back through GetPrevZone until it returns null, reporting each
			// earlier zone's achievement at 100. The current zone itself is not reported: if its
			// predecessors are zones 2 and 1, both of those are reported.
			for (ZoneLibItem curZone = ZoneLibrary.instance.GetPrevZone(currentZone); curZone != null; curZone = ZoneLibrary.instance.GetPrevZone(curZone))
			{
				GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(curZone.googleAchievement, 100, success => {});
			}
		}

		SetOrientationLock();

		if(SettingsManager.IsSynchronized())
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("quit-from-social-network");
			vkBonusPanel.SetActive(false);		
			playBtnLabel.text =  LocaleManager.instance.GetItem("social-play-continue");
		}
		else
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("login-to-vk");
			vkBonusPanel.SetActive(true);		
			playBtnLabel.text = LocaleManager.instance.GetItem("login-to-social-network-later");
		}
		
		icon.gameObject.SetActive(false);

		// Synchronized players skip the start menu and go straight to map 0.
		if(SettingsManager.IsSynchronized())
		{
			GlobalSceneManager.instance.ShowMap(0);
		}
		else
		{
			progressTween.eventReceiver = gameObject;
			// When the reversed progress tween finishes, the loading view is swapped for the menu.
			EventDelegate.Add(progressTween.onFinished, delegate
				{
					loadUI.SetActive(false);
					startUI.SetActive(true);
				});
			progressTween.PlayReverse();
		}
		
	}

	private void OnCloudFinishLoadStartUi(CloudDelegate.ECloudStatusCode statusCode)
	{
		// Hides the loading window opened in OnPlayClick before going to map 0.
		WindowsManager.instance.HideLoading();
		GlobalSceneManager.instance.ShowMap(0);
	}
}
