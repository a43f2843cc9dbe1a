/*
 * Runs a reward window with three tasks shown in both a portrait and a landscape view: signing in,
 * rating the app and inviting a friend. Start shows the loading indicator, binds the same handlers
 * to both views and always ends in CheckTick. CheckTick marks finished tasks, enables the reward
 * only when sync, rating and sharing are all done, opens the window and hides loading. Sharing
 * runs through a chain of Graph API callbacks, and the chosen friend is kept in fields between
 * OnFilterGet and ShareCallback. Closing runs the action passed to Load.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BulbulyatorWindowController : PanelWindowController
{
	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject notificationBtn;
	[SerializeField]
	private GameObject catPlace;
	[SerializeField]
	private GameObject tutorialCat;
	[SerializeField]
	private GameObject cloud;
	[SerializeField]
	private UIWidget progressBarForeground;

	private BulbulyatorWindowView portraitView;
	private BulbulyatorWindowView landscapeView;

	[SerializeField]
	private rateSettings rateSetting;
	[Serializable]
	struct rateSettings
	{
		public string iOSAppLink;
		public string AndroidAppLink;
	}

	/// <summary>
	/// One-element recipient array passed to AppRequest; OnFilterGet overwrites slot 0 with the
	/// chosen friend's id on each share.
	/// </summary>
	string[] pids = new string[1];
	/// <summary>
	/// Name of the friend last invited. OnFilterGet sets it, and ShareCallback records it only once
	/// the request is confirmed.
	/// </summary>
	string firstLastName = string.Empty;

	const string bt02downState = "btn_02_down";
	const string bt03downState = "btn_03_down";

	/// <summary>
	/// Goal entry 1 supplies both the "+N" label and the drops granted by OnRewardClick.
	/// </summary>
	GoalLibItem libItem;

	GameObject uiRootGameObject;

	/// <summary>
	/// Set by Load and invoked from OnClosed.
	/// </summary>
	System.Action callback;

	protected override void Start()
	{
		base.Start();

		// Loading stays visible until CheckTick hides it; both paths through CheckAuth end there.
		WindowsManager.instance.ShowLoading();
		uiRootGameObject = GameObject.Find("UI Root");
		
		libItem = GoalLibrary.instance.GetItem(1);

		portraitView = uiPortrait.GetComponent<BulbulyatorWindowView>();
		landscapeView = uiLandscape.GetComponent<BulbulyatorWindowView>();

		// Example: a goal whose drops hold 25 of the second currency gives the label "+25".
		var valueStr =  "+" + libItem.drops.GetCurrency2Count();

		portraitView.SetGoalLabel(valueStr);
		landscapeView.SetGoalLabel(valueStr);

		// Bind events
		UIEventListener.Get(closeBtn).onClick += OnCloseClick;
		UIEventListener.Get(portraitView.AuthBtn).onClick += OnAuthClick;
		UIEventListener.Get(landscapeView.AuthBtn).onClick += OnAuthClick;

		UIEventListener.Get(portraitView.RateBtn).onClick += OnRateClick;
		UIEventListener.Get(landscapeView.RateBtn).onClick += OnRateClick;

		UIEventListener.Get(portraitView.ShareBtn).onClick += OnShareClick;
		UIEventListener.Get(landscapeView.ShareBtn).onClick += OnShareClick;

		UIEventListener.Get(portraitView.RewardBtn).onClick += OnRewardClick;
		UIEventListener.Get(landscapeView.RewardBtn).onClick += OnRewardClick;

		// First checks
		CheckShareFriendsDone();
		CheckAuth();
	}

	protected override void OnOrientationChanged()
	{
		// While closed, the base handler is skipped, so its panel hide, tween restart and alpha
		// reset run only on an open window.
		if (isOpened)
		{
			base.OnOrientationChanged();
		}
	}

	/// <summary>
	/// Stores the action OnClosed will invoke; calling Load again replaces the earlier action.
	/// </summary>
	public void Load(System.Action callback)
	{
		this.callback = callback;
	}

	private void CheckShareFriendsDone()
	{
		if (SettingsManager.IsSynchronized() && !UserData.instance.shareFriendsDone)
		{
			portraitView.SetShareAvailable(true);
			landscapeView.SetShareAvailable(true);
		}
		else
		{
			portraitView.SetShareAvailable(false);
			landscapeView.SetShareAvailable(false);
		}
	}

	private void CheckAuth()
	{
		if (SettingsManager.IsSynchronized())
		{
			CheckGroupLike();
		}
		else
		{
			CheckTick();
		}
	}

	/// <summary>
	/// Reflects stored progress: each finished task gets its tick and a disabled button, whatever
	/// availability was set earlier.
	/// </summary>
	private void CheckTick()
	{
		if (SettingsManager.IsSynchronized())
		{
			portraitView.SetAuthDone();
			landscapeView.SetAuthDone();
		}

		if (UserData.instance.shareFriendsDone)
		{
			portraitView.SetShareDone();
			landscapeView.SetShareDone();
		}

		if (UserData.instance.appRateDone)
		{
			portraitView.SetRateDone();
			landscapeView.SetRateDone();
		}

	
		// AvailableReward opens the window if needed, so the tween restart and alpha reset below
		// act on an open panel, as the base orientation handler does.
		AvailableReward();
		
		WindowsManager.instance.HideLoading();
		
		Array.ForEach(animatorsList, f => f.Restart());
		changebaleObjectsPanel.alpha = 1;
	}

	private void AvailableReward()
	{
		// The reward needs all three: synchronized settings, a rated app and a completed share.
		// For example, with rating done but sharing not, the button stays disabled.
		if (SettingsManager.IsSynchronized() && UserData.instance.appRateDone && UserData.instance.shareFriendsDone)
		{
			portraitView.SetRewardAvailable(true);
			landscapeView.SetRewardAvailable(true);
		}
		else
		{
			portraitView.SetRewardAvailable(false);
			landscapeView.SetRewardAvailable(false);
		}

		// On start this is where the window first opens.
		if (!isOpened)
			Open(true);
	}

	void OnCloseClick(GameObject btn)
	{
		AnimateForExit();
	}

	void OnAuthClick(GameObject btn)
	{
		// After authorization the map scene is shown and a step-2 click is logged; the isChange
		// and platform arguments are not read.
		FacebookAuthorizer auth = new FacebookAuthorizer(btn, (bool isChange, string platform) =>
			{
				GlobalSceneManager.instance.ShowMap();
				LogTable.AddTransactionBulbulatorStepClick(2);
				Main.instance.pfevents.LogSend();
			}
	   );

		auth.Authorize();
	}

	void OnRateClick(GameObject btn)
	{
		Close(false, true);
		WindowsManager.instance.ShowRateApp();
	}

	/// <summary>
	/// On press, closes the window, opens the group page and stores likeGroupDone at once; a
	/// release does nothing.
	/// </summary>
	void OnLikeClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
			Debug.Log("Like FB group");
			 
			Application.OpenURL("https://www.facebook.com/indycatgame");
			Debug.Log("Group like successful");
			
			UserData.instance.likeGroupDone = true;
			UserData.instance.Save();
		}
	}

	private void CheckGroupLike()
	{
		SettingsManager.IsSynchronized();
		CheckTick();
	}

	/// <summary>
	/// Reads the page id from a Graph result and asks whether the user likes that page. If the SDK
	/// is not initialized, it first initializes inside IsOnVirality and sets PlatformFB.isInit
	/// before the query.
	/// </summary>
	private void GetAppIDCallback(IGraphResult result)
	{
		JObject data = JObject.Parse(result.RawResult);

		string fanPageId = (string)data["id"];

		if (PlatformFB.isInit == false)
		{
			UserData.IsOnVirality(
				() =>
				{
					Facebook.Unity.FB.Init(
						() =>
						{
							PlatformFB.isInit = true;
							FB.API("/me/likes/" + fanPageId, Facebook.Unity.HttpMethod.GET, GroupLikeCallback);
						});
				});
		}
		else
		{
			FB.API("/me/likes/" + fanPageId, Facebook.Unity.HttpMethod.GET, GroupLikeCallback);
		}
	}

	private void GroupLikeCallback(IGraphResult result)
	{
		Debug.Log("FBResult LIKES: " + result.RawResult);

		var data = JObject.Parse(result.RawResult);
		// An empty "data" array means the page is not liked; any entry counts as liked. In both
		// cases CheckTick then refreshes the view.
		var hasValues = data["data"].HasValues;
		if (!hasValues)
		{
			Debug.Log("Group not like");
		}
		else
		{
			Debug.Log("Group like successful");
			UserData.instance.likeGroupDone = true;
			UserData.instance.Save();

		}
		CheckTick();
	}


	void OnShareClick(GameObject btn)
	{
		// All share work runs inside the IsOnVirality callback.
		UserData.IsOnVirality(
			() =>
			{
				// Virality entry 55 supplies the title, picture and text for the story. When the
				// entry is missing, the story is skipped but the friend invite still goes ahead.
				ViralityLibItem key = ViralityLibrary.instance.GetItem(55);

				if (key != null)
				{
					// {friend.name} in the text is replaced by the user's own first name.
					JObject linkCap = new JObject
					{
						{ "og:title", LocaleManager.instance.GetItem(key.WallTitleId) },
						{ "og:image", key.wall_picture },
						{ "og:description", LocaleManager.instance.GetItem(key.ViralityTextId).Replace("{friend.name}", UserData.instance.firstName) },
						{ "og:url", "https://apps.facebook.com/indycat" }
					};

					WallPost("friend", "me/indycat:tell", linkCap.ToString());

				}
				FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", Facebook.Unity.HttpMethod.GET, OnFilterGet);

			});
	}

	/// <summary>
	/// Posts an Open Graph action: nameObj keys the object JSON, the action is marked explicitly
	/// shared and its privacy is set to EVERYONE. No callback is passed, so the result is not
	/// checked.
	/// </summary>
	private void WallPost(string nameObj, string query, string data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic["fb:explicitly_shared"] = "true";
		dic[nameObj] = data;

		JObject privacy = new JObject { { "value", "EVERYONE" } };

		dic["privacy"] = privacy.ToString();

		Debug.Log(nameObj + "   " + query);
		FB.API(query, Facebook.Unity.HttpMethod.POST, null, dic);
	}

	/// <summary>
	/// Picks one invitable friend who has not been invited before and sends them an app request. A
	/// null, failed or empty result ends without any message.
	/// </summary>
	private void OnFilterGet(IGraphResult result)
	{
		if (result == null)
		{
			return;
		}

		if (result.Error != null)
		{
			return;
		}

		if (result.RawResult == string.Empty)
		{
			return;
		}

		JToken data = JToken.Parse(result.RawResult);

		List<string> ids = new List<string>();
		List<string> jsonNames = new List<string>();
		Debug.Log(data);
		UserData.instance.InitializeViralityFriends(FriendsManager.nonAppFriendsList, FriendsManager.appFriendsList);

		foreach (JToken friendInfo in data["data"])
		{
			// Names are joined with no separator, e.g. first "A" and last "B" give key "AB", the
			// same form ShareCallback later stores. This local shadows the field.
			string firstLastName = friendInfo["first_name"].ToString() + friendInfo["last_name"].ToString();

			if (UserData.instance.FriendsRequestLife.ContainsKey(firstLastName) == false)
			{
				ids.Add(friendInfo["id"].ToString());
				jsonNames.Add(firstLastName);
			}
		}

		if (ids.Count != 0)
		{
			// The int overload of Random.Range excludes the upper bound: with 3 candidates the
			// index is 0, 1 or 2.
			int index = UnityEngine.Random.Range(0, ids.Count);
			pids[0] = ids[index];
			// Assigns the field, not the loop local, so ShareCallback can record this name.
			firstLastName = jsonNames[index];

			if (PlatformFB.isInit == false)
			{
				UserData.IsOnVirality(
					() =>
					{
						Facebook.Unity.FB.Init(
							() =>
							{
								PlatformFB.isInit = true;
								Facebook.Unity.FB.AppRequest(LocaleManager.instance.GetItem("come-play"), pids, null, null, null, string.Empty, string.Empty, ShareCallback);
							});
					});
			}
			else
			{
				FB.AppRequest(LocaleManager.instance.GetItem("come-play"), pids, null, null, null, string.Empty, string.Empty, ShareCallback);
			}
		}
		else
		{
			// Shown when every invitable friend was already invited or the list is empty.
			WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("no-friends-alert-title"), LocaleManager.instance.GetItem("no-friends-alert-description"));
		}
	}

	void ShareCallback(IAppRequestResult result)
	{
		JToken data = JToken.Parse(result.RawResult);

		// A "request" entry in the response marks success. Without it nothing is saved, and the
		// window closes either way.
		if (data["request"] != null)
		{
			UserData.instance.shareFriendsDone = true;
			UserData.instance.AddFriendsRequestLife(firstLastName);
			UserData.instance.Save();
		}

		Close(false, true);
	}

	void OnRewardClick(GameObject btn)
	{
		// Clears the active flag before granting drops so that Save(true) persists both together;
		// the map marker is refreshed afterwards if the map is loaded.
		UserData.instance.bulbulyatorActive = false;
		UserData.instance.ApplyDrops(libItem.drops);
		UserData.instance.Save(true);

		if (GlobalSceneManager.instance.IsMapScene())
		{
			var mapBase = uiRootGameObject.GetComponentInChildren<MapUI>();
			if (mapBase != null)
				mapBase.CheckBulbylator();
		}


		var platform = SettingsManager.GetPlatform();
		var id = SettingsManager.GetId();

		// Requests a server sync using the platform and id from settings.
		TALTETRA.RequestSync.Default(platform, id);

		Close(false, true);

		// The alert count comes from GetRewardCount, not from the "+N" label set in Start.
		WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("reward-alert-title"), LocaleManager.instance.GetItem("get-free-bows", "{count}", GetRewardCount(libItem.drops)));
	}

	/// <summary>
	/// Returns a count only when the first drop item is money. If items[0] is a MoneyDropItem with
	/// count 30 the result is 30; a boost first gives 0 even if money follows; null or empty items
	/// give 0.
	/// </summary>
	int GetRewardCount(Drops drops)
	{
		int count = 0;

		if (drops.items != null && drops.items.Count > 0)
		{
			BaseDropItem item = drops.items[0];

			if (item is MoneyDropItem)
			{
				var itemMD = item as MoneyDropItem;
				count = itemMD.count;
			}
		}

		return count;
	}

	/// <summary>
	/// Refreshes the map's counter, runs the Load callback, then hands off to the base close
	/// handling.
	/// </summary>
	protected override void OnClosed()
	{
		if (GlobalSceneManager.instance.IsMapScene())
		{
			var mapBase = uiRootGameObject.GetComponentInChildren<MapUI>();
			if (mapBase != null)
				mapBase.UpdateBulbulyatorCounter();
		}

		if (callback != null)
			callback();

		base.OnClosed();
	}


}
