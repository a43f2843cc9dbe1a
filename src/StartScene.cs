using Facebook.Unity;
using UnityEngine;
using System;
using Garmerel.Native.Crossplatform;
using Garmerel.Native.Crossplatform.Cloud;
using PFExtensions;
using UnityEngine.Purchasing;
using TALTETRA;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public class StartScene: BaseScene
{
	#region Inspector

	[SerializeField]
	private UISlider progress;
	[SerializeField]
	private StartUI ui;
	[SerializeField]
	private UISprite progressBar;
	[SerializeField]
	private UILabel progressCountLabel;

	#endregion

	#region Fields

	CallChain callChain;
	float progressValue;
	bool isLoad = true;

	#endregion

	#region Mono

	protected override void Awake()
	{
		base.Awake();

		isLoad = GlobalSceneManager.instance.isLoad;
		if(isLoad)
		{
			base.Awake();

			progress.value = 0;
			progressValue = progress.value;

			progress.onChange.Add(new EventDelegate(this, "OnProgressChange"));
		}
	}

	protected override void Start()
	{
		base.Start();

		if(isLoad)
		{
			base.Start();

			Main.instance.saveBlock = true;
			progressValue = 0.9f;

			AppVersionChecker.Check(OnAppVersionCheckSuccess);
		}
		else
		{
			UserData.instance.BeginNewSession(true);
			UserData.instance.Save(true);
			Debug.LogWarning("session id: " + UserData.instance.SessionID);
		}
	}

	#endregion

	#region Create chain

	void OnAppVersionCheckSuccess()
	{
		ui.ActivateLoadUI();

		AppsFlyerHelper.TryInitialize();

		CreateStartChain();
	}

	void CreateStartChain()
	{
		callChain = new CallChain(() => {
				progressValue = 1;
		});

		callChain.AddChain(CreateLibrary);
		callChain.AddChain(FBInit);
        callChain.AddChain(InitializeAdv);
        callChain.AddChain(UserSync);

        callChain.AddChain(TryCleanOldCache);
		callChain.AddChain(PostLoad);
        callChain.AddChain(CloudSync);
        callChain.Start();
	}

    void CreateLibrary()
	{
		#if SPAMTEST
		Debug.Log("START LOAD: start library create");
		#endif

		progressValue = 0.15f;
		LibraryManager.instance.CreateLibrary(() => {
			
			#if SPAMTEST
			Debug.Log("START LOAD: finish library create");
			#endif

			callChain.ChainComplete();
		});

		
	}

	void FBInit()
	{
		#if SPAMTEST
		Debug.Log("START LOAD: start FB init");
		#endif

		progressValue = 0.2f;

		if(!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			#if SPAMTEST
			Debug.Log("START LOAD: finish FB init (internet not available)");
			#endif

			callChain.ChainComplete();
			return;
		}

	    FB.Init(()=> {
			
			#if SPAMTEST
			Debug.Log("START LOAD: finish FB init");
			#endif

			PlatformFB.isInit = true;
			callChain.ChainComplete();

	    });

	}

	void UserSync()
	{
		#if SPAMTEST
		Debug.Log("START LOAD: start user sync");
		#endif

		progressValue = 0.7f;

		if(!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			UserData.instance.Load();
			UserData.instance.Save(true);

			#if SPAMTEST
			Debug.Log("START LOAD: finish user sync (internet not available)");
			#endif

			callChain.ChainComplete();

			return;
		}

		PlatformCurrent.Sync(successCallback: (profileChange, platform) => {
			
			#if SPAMTEST
			Debug.Log("START LOAD: finish user sync");
			#endif

			callChain.ChainComplete();

		}, failCallback: (isSyncRequestError) => {
			Debug.LogError("START LOAD: finish user sync with error");
			callChain.ChainComplete();
		});
	}

	void CloudSync()
	{
		/*
		 * Этот метод завершает цепь в любом случае!
		 */
		UserData.instance.isCloudChainInited = true;
		Debug.Log("=== isCloudChainInited set to " + UserData.instance.isCloudChainInited);
        progressValue = 0.8f;

		if(SettingsManager.IsPlatform(PlatformLocal.name) && SettingsManager.IsSynchronized() && !UserData.instance.isCloudAuthSynced)
		{
			CloudDelegate.OnFinish += OnCloudFinishLoadStartScene;
			GameObject.FindObjectOfType<CloudDelegate>().LoadFromCloud("indikot_fb"+SettingsManager.GetId());
		}else{
			OnCloudFinishLoadStartScene(CloudDelegate.ECloudStatusCode.None);
		}
	}

	void OnCloudFinishLoadStartScene(CloudDelegate.ECloudStatusCode statusCode)
	{
		progressValue = 1;
		callChain.ChainComplete();
	}
		

	void TryCleanOldCache()
	{
		Debug.Log("START LOAD: TryCleanOldCache");
		
		bool isFirstRun = !PlayerPrefs.HasKey("OldCacheCleaned");

		if (isFirstRun)
		{
			// Try and clean the cache first. It can be purged at any time.
			if (Caching.ClearCache())
			{
				PlayerPrefs.SetString("OldCacheCleaned", "true");
				Debug.Log("Successfully cleaned all caches.");
			}
			else
				Debug.Log("Can't clean cache. Cache in use.");
		}

		callChain.ChainComplete();
	}
	   

	void PostLoad()
	{
		#if SPAMTEST
		Debug.Log("START LOAD: start post load");	
		#endif

		Main.instance.PostLoad(OnPostLoadComplete);
	}

	void OnPostLoadComplete()
	{
        progressValue = 0.9f;
		Main.instance.saveBlock = false;

        IAPManager.Instance.InitializePurchasing();
		callChain.ChainComplete();

		UserData.instance.BeginNewSession();
        UserData.instance.Save(true);
        Debug.LogWarning("session id isLoad: " + UserData.instance.SessionID);

        #if SPAMTEST
        Debug.Log("START LOAD: finish post load");
        #endif
    }

	#endregion

	#region Update

	protected override void Update()
	{
		base.Update();

		if(isLoad && progress.value < progressValue)
		{
		    progress.value += 0.015f;
		}

		if(Input.GetKeyDown(KeyCode.Escape) && AppVersionChecker.IsAppNeedUpdate)
		{
		    Application.Quit();
		}
	}

	#endregion

	#region Events

	void OnProgressChange()
	{
		progressCountLabel.text = Math.Round(progress.value * 100) + "%";
		if(progress.value >= 1)
		{
			isLoad = false;
			GlobalSceneManager.instance.isLoad = false;
			ui.ShowStartUI();
		}
	}

	#endregion

    void InitializeAdv()
	{
        AdvertisementManager.Instance.InitAdvertisement();
        callChain.ChainComplete();
    }
}
