/*
 * Builds the presents window. After a short delay it checks the network and the platform, requests
 * the list from the server, creates one grid row per entry and fills each row in its own
 * coroutine. The splash stays up until CheckNeedHideSplash has been called twice, from the loading
 * path and from the orientation coroutine, in either order. Get-all actions are kept in separate
 * landscape and portrait lists so the button runs those of the current orientation. Ids in
 * acceptIds and cancelIds are sent to the server when the window is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PFExtensions;
using TALTETRA;
using UnityEngine;

public class PresentsUI: ScrollableUI
{
	/// <summary>
	/// Number of CheckNeedHideSplash calls needed before the splash is hidden and the scroll view
	/// animates.
	/// </summary>
	const int NEED_HIDE_SPLASH = 2;

	#region Inspector

	[SerializeField]
	private GameObject itemGridPrototype;
	[SerializeField]
	private UILabel exceptionLabel;
	[SerializeField]
	private Texture avatarSystemUser;
	[SerializeField]
	private GameObject getAllButton;

	#endregion

	#region Fields

	public List<PresentsItemButtonsActions> landscapeGetAllActionList = new List<PresentsItemButtonsActions>();
	public List<PresentsItemButtonsActions> portraitGetAllActionList = new List<PresentsItemButtonsActions>();
	public List<string> acceptIds = new List<string>();
	public List<string> cancelIds = new List<string>();

	const string SYSTEM_USER = "0";

	/// <summary>
	/// When true, the network and platform checks are skipped and the response data is replaced
	/// with HUDWidget.mail.ResponseMail(); OnDestroy resets it.
	/// </summary>
	public static bool testMail = false;
	int canHideSplash = 0;

	#endregion

	#region Properties

	public int CurrentAction { get; set; }

	#endregion

	#region Mono

	protected override void Awake()
	{
		base.Awake();

		UIEventListener.Get(getAllButton).onClick += OnGetAllButtonClick;

		// Orientation handling stays off until OnLoaded enables it, after the rows have had
		// several frames to initialize.
		orientationController.enabled = false;

		StartCoroutine(CheckServerConnection());
	}

	protected override void Start()
	{
		base.Start();
		exceptionLabel.enabled = false;

		AudioManager.instance.RemoveMusic("level");
		if(!AudioManager.instance.HasMusic("map"))
		{
			GameObject music = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
			AudioManager.instance.AddMusic("map", music);
		}
	}

	protected override void OnDestroy()
	{
		testMail = false;
		GlobalSceneManager.PresentWinActive = false;
		// Sends the collected ids as the window closes; nothing is sent without network or outside
		// the FB platform.
		SendRequestOnServer();
		base.OnDestroy();
	}

	#endregion

	#region Overrides

	protected override IEnumerator ChangeOrientationCoroutine()
	{
		GlobalSceneManager.instance.ShowSplash();

		HideAnimatedElements();
		// The layout is reset halfway through the splash while both panels are transparent, so the
		// regrid is not seen.
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);
		ResetScrollView();
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);

		CheckNeedHideSplash();

		// Every TweenPosition in animatorsList is replayed from its start before the panels become
		// visible again.
		Array.ForEach(animatorsList, delegate(TweenPosition f) { f.Restart(); });

		ShowAnimatedElements();
	}

	private IEnumerator OnLoaded()
	{
		// waiting for the execution of the Start() method in ItemView
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		orientationController.enabled = true;

		// A child count of 0 here means the response had no entries, so the get-all button is
		// disabled.
		if(GetLeftedItemGridCount() <= 0)
		{
			TurnOffGetAllButton();
		}

		CheckNeedHideSplash();
	}

	#endregion

	#region Private Methods

	private void CheckNeedHideSplash()
	{
		canHideSplash++;
		if(canHideSplash >= NEED_HIDE_SPLASH)
		{
			GlobalSceneManager.instance.HideSplash();
			// For example, a 1080 px screen with Ratio 0.5 gives the vector (0, -540).
			Vector2 _to = new Vector2(0, -Screen.height * Ratio);
			scrollViewAnimator.AnimateToCurrentPosition(_to, 0.0f, 0.25f);
		}
	}

	IEnumerator CheckServerConnection()
	{
		// If either check fails, the message stays shown and LoadItems is not called.
		yield return new WaitForSeconds(0.2f);

		if(!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable() && !testMail)
		{
			exceptionLabel.text = LocaleManager.instance.GetItem("check-network-connection");
			exceptionLabel.enabled = true;
			yield break;
		}

		if(SettingsManager.GetPlatform() != PlatformFB.name && !testMail)
		{
			exceptionLabel.text = LocaleManager.instance.GetItem("authorization-required");
			exceptionLabel.enabled = true;
			yield break;
		}

		exceptionLabel.enabled = false;

		LoadItems();
	}

	private void OnGetAllButtonClick(GameObject btn)
	{
		// Accept actions run only through NetworkChecker.CheckConnection, which receives the
		// method as its callback.
		NetworkChecker.CheckConnection(InvokeAcceptActionsFromList);
	}

	public void TurnOffGetAllButton()
	{
		getAllButton.GetComponent<Collider>().enabled = false;
		getAllButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
	}

	public void AddGetAllActionInList(bool isLandscape, PresentsItemButtonsActions actions)
	{
		if(isLandscape)
		{
			landscapeGetAllActionList.Add(actions);
		}
		else
		{
			portraitGetAllActionList.Add(actions);
		}
	}

	public void RemoveGetAllActionFromList(bool isLandscape, PresentsItemButtonsActions actions)
	{
		CurrentAction = 0;
		if(isLandscape)
		{
			landscapeGetAllActionList.Remove(actions);
		}
		else
		{
			portraitGetAllActionList.Remove(actions);
		}
	}

	public void InvokeAcceptActionsFromList()
	{
		// The list is chosen from the controller's current orientation, while
		// InvokeAcceptWithoutAlertActionsFromList takes it as an argument.
		if(orientationController.IsLandscape())
		{
			foreach (var presentsItemButtonsActionse in landscapeGetAllActionList)
			{
				presentsItemButtonsActionse.acceptAction();
			};
		}
		else{
			
			foreach (var presentsItemButtonsActionse in portraitGetAllActionList)
			{
				presentsItemButtonsActionse.acceptAction();
			};
		}
	}

	public void InvokeAcceptWithoutAlertActionsFromList(bool isLandscape)
	{
		if(isLandscape)
		{
			foreach (var presentsItemButtonsActionse in landscapeGetAllActionList)
			{
				presentsItemButtonsActionse.acceptWithoutAlertAction();
			};
		}
		else
		{
			foreach (var presentsItemButtonsActionse in portraitGetAllActionList)
			{
				presentsItemButtonsActionse.acceptWithoutAlertAction();
			};
		}
	}

	#endregion

	#region Load Items

	void LoadItems()
	{
		RequestVirality.Get(OnViralityItemsGet);
	}

	void OnViralityItemsGet(Request.ResponseStatus status, string response)
	{
		// An error status or an error field in the JSON ends the method before any row is built or
		// OnLoaded is started.
		if(itemsGrid == null)
		{
			return;
		}
		
		if(status == Request.ResponseStatus.ERROR)
		{
			return;
		}

		JToken JResponse = JToken.Parse(response);
		if(JResponse["response"]["error"] != null)
		{
			return;
		}

		// In test mode the parsed reply is replaced wholesale by the mail response, after the
		// error check has run on the real one.
		if(testMail)
		{
			JResponse = HUDWidget.mail.ResponseMail();
		}

		JArray jItemArray = (JArray) JResponse["response"]["data"];
		// Set to the raw entry count here, while OnViralityGet counts only unexpired entries.
		UserData.instance.viralityCount = jItemArray.Count;
		foreach (var jItem in jItemArray)
		{
			// Each entry gets a new copy of itemGridPrototype under the grid; the copy is filled a
			// frame later, so CheckIsGridNull counts rows before any is filled.
			PresentsItemController presentsItemController = NGUITools.AddChild(itemsGrid.gameObject, itemGridPrototype).GetComponent<PresentsItemController>();
			StartCoroutine(LoadAllDataFromJTokenToItem(jItem, presentsItemController));
		}

		CheckIsGridNull();

		StartCoroutine(OnLoaded());
	}

	IEnumerator LoadAllDataFromJTokenToItem(JToken token, PresentsItemController goItem)
	{
		yield return new WaitForEndOfFrame();

		// virality_id, type and creation are read as ints; id, from_user_id and action are read as
		// strings.
		JObject jObject = (JObject) token;
		int viralityId = (int) jObject.GetValue("virality_id");
		goItem.viralityID = viralityId;

		string notificationId = jObject.GetValue("id").ToString();
		goItem.notificationID = notificationId;

		int type = (int) jObject.GetValue("type");

		// Rows of this type are left unfilled but stay in the grid.
		if(type == 38)
		{
			Debug.LogWarning("illegal viraity typeID: " + type);
			yield break;
		}

		Debug.Log("viraity typeID: " + type + " id: " + viralityId);

		string userId = jObject.GetValue("from_user_id").ToString();
		goItem.friend_id = userId;

		ViralityLibItem libItem = ViralityLibrary.instance.GetItem(viralityId);

		// Sender id "0" gets the system avatar, the icon name with 75x75 swapped for 256x256, and
		// localized library text; other senders get the plain icon plus the friend's name and
		// avatar when FriendsManager knows them.
		if(userId == SYSTEM_USER)
		{
			goItem.SetSystemAvatar(avatarSystemUser);
			goItem.SetupButtonForSystem(libItem.drops.GetIcon(string.Empty).Replace("75x75", "256x256"),"0");
			goItem.SetSystemLabels(LocaleManager.instance.GetItem(libItem.ViralityTextId));
		}
		else
		{
			goItem.SetupButtonForSystem(libItem.drops.GetIcon(string.Empty),string.Empty);

			BaseFriendData _friend = FriendsManager.GetBySocialId(userId);
			if(userId != SYSTEM_USER && _friend != null)
			{
				goItem.SetFriendNameLabel(_friend.FirstName, _friend.LastName);

				if(!string.IsNullOrEmpty(_friend.AvatarUrl))
				{
					goItem.SetAvatar(_friend.AvatarUrl);
				}
			}

			goItem.SetUserMessage();
		}

		goItem.SetTimeToExpire((int) jObject.GetValue("creation") - 5, 0, 0);

		string actionStatus = jObject.GetValue("action").ToString();
		goItem.SetDescription(actionStatus, string.Empty);
	}

	void SendRequestOnServer()
	{
		if(!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			return;
		}

		if(!SettingsManager.IsPlatform(PlatformFB.name))
		{
			return;
		}

		// Ids are comma-joined, e.g. ["7","12"] becomes "7,12"; an empty list sends no request,
		// and both responses are ignored.
		if(acceptIds.Count != 0)
		{
			string acceptIdsJoin = string.Join(",", acceptIds.ToArray());
			RequestVirality.Accept(acceptIdsJoin, null);
		}

		if(cancelIds.Count != 0)
		{
			string cancelIdsJoin = string.Join(",", cancelIds.ToArray());
			RequestVirality.Cancel(cancelIdsJoin, null);
		}
	}

	/// <summary>
	/// Static, so it needs no window instance; it refreshes viralityCount with the same platform
	/// and network checks.
	/// </summary>
	public static void GetPresentsCount()
	{
		if(!SettingsManager.IsPlatform(PlatformFB.name))
		{
			return;
		}

		if(!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			return;
		}

		RequestVirality.Get(OnViralityGet);
	}

	static void OnViralityGet(Request.ResponseStatus status, string response)
	{
		if(status == Request.ResponseStatus.ERROR)
		{
			return;
		}

		JToken JResponse = JToken.Parse(response);
		if(JResponse["response"]["error"] != null)
		{
			return;
		}

		JArray jItemArray = (JArray) JResponse["response"]["data"];
		int currentCount = 0;
		foreach (var jItem in jItemArray)
		{
			JObject jObject = (JObject) jItem;
			
			// An entry counts while it has time left: creation 1000 and lifetime 86400 give 87395,
			// and at timestamp 50000 that leaves 37395, so it is counted.
			int creation = (int) jObject.GetValue("creation") - 5;
			int time = creation + Controls.instance.viralityLifetime;

			int timeLeft = time - PFExtension.GetTimestamp();
			if(timeLeft > 0)
			{
				currentCount++;
			}
		}

		UserData.instance.viralityCount = currentCount;
	}

	public int GetLeftedItemGridCount()
	{
		return itemsGrid.transform.childCount;
	}

	/// <summary>
	/// Every row whose local y is below boundCondition moves up one cellHeight over 0.25 s; an
	/// empty grid also shows the no-gifts message.
	/// </summary>
	public void ResortGrid(float boundCondition)
	{
		List<Transform> itemList = itemsGrid.GetChildList();

		if(itemList.Count == 0)
		{
			Debug.LogWarning("ARRAY SIZE IS NULL");
			exceptionLabel.enabled = true;
			exceptionLabel.text = LocaleManager.instance.GetItem("no-gifts");
		}

		foreach (var item in itemList)
		{
			if(item.localPosition.y < boundCondition)
			{
				TweenPosition.Begin(item.gameObject, 0.25f, item.transform.localPosition + new Vector3(0, itemsGrid.cellHeight, 0));
			}
		}
	}

	/// <summary>
	/// Runs from RebuildGridCrtn while the panel is fully transparent; an empty grid disables the
	/// get-all button.
	/// </summary>
	protected override void RebuildGridChangeablePart()
	{
		if(GetLeftedItemGridCount() <= 0)
		{
			TurnOffGetAllButton();
		}
	}

	private void CheckIsGridNull()
	{
		List<Transform> itemList = itemsGrid.GetChildList();
		if(itemList.Count == 0)
		{
			exceptionLabel.enabled = true;
			exceptionLabel.text = LocaleManager.instance.GetItem("no-gifts");
		}
	}

	public void ApplyDrop(ViralityLibItem libItem, string friendId)
	{
		UserData.instance.ApplyDrops(libItem.drops);
		UserData.instance.Save(true);
	}

	#endregion
}
