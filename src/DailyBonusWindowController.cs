/*
 * Runs the daily bonus window: opening it recalculates the bonus and fills both orientation views,
 * and on Facebook it may offer one random invitable friend. Continue shows a loading indicator,
 * checks the connection and fetches the server timestamp. The bonus is granted only when the
 * last-taken date differs from the server date; with a friend chosen and the share toggle on, a
 * Facebook app request must succeed first. Whether or not the bonus was granted, closing saves the
 * user data and reports to the callback given to Load whether the bonus is still untaken.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Facebook.Unity;
using Garmerel.Misc;
using Garmerel.Native.Crossplatform;
using DorbeVans;

public class DailyBonusWindowController: PanelWindowController
{
	[SerializeField] private UIToggle   shareToggle;
	[SerializeField] private GameObject friendPanel;
	[SerializeField] private DownloadTexTop friendAvatar;
	[SerializeField] private GameObject closeBtn;
	[SerializeField] private GameObject continueBtn;

	private DateTime        startTime;
	private BaseFriendData  viralityFriendData;
	/// <summary>
	/// Friend picked by OnInviteFriends; while null, Continue grants the bonus without sending an
	/// invite.
	/// </summary>
	private FriendData      _friendForInvite;
	private Action<bool>    callback;
	private Drops           bonusDrops;

	private DailyBonusWindowView portraitView;
	private DailyBonusWindowView landscapeView;

	private bool isFriendForInvite = true;

	private static Action<TweenPosition> tweenRestartAction;
	/// <summary>
	/// Passed to the Load callback on close; it stays true only when the window closes without the
	/// bonus being given or refused, for example via the close button.
	/// </summary>
	private bool activeDailyBonus = true;


	/// <summary>
	/// Stores the callback that OnClosed invokes with activeDailyBonus; if Load is never called,
	/// closing invokes nothing.
	/// </summary>
	public void Load(Action<bool> callback)
	{	this.callback = callback;
	}

	protected override void Start()
	{	base.Start();
		isFriendForInvite = true;
		UIEventListener.Get(closeBtn)   .onClick += OnCloseClick;
		UIEventListener.Get(continueBtn).onClick += OnContinueClick;
		// The friend panel stays hidden until OnInviteFriends finds a friend who has not been
		// invited yet.
		TurnOffFriendPanel();

		startTime = UserData.instance.CalcDailyBonus();

		if (Controls.instance.daily_bonus_invite_enabled)
		{	UserData.IsOnVirality(InviteFriends);
		}

		// Both orientation views are filled so that the bonus items are already set in whichever
		// layout is shown after a rotation.
		portraitView  = uiPortrait .GetComponent<DailyBonusWindowView>();
		landscapeView = uiLandscape.GetComponent<DailyBonusWindowView>();

		portraitView .SetBonusItems();
		landscapeView.SetBonusItems();

		Open(true);
	}

	/// <summary>
	/// Queries the Graph API for invitable friends with 50x50 pictures, but only when settings are
	/// synchronized, the network is up and the platform is Facebook; otherwise the panel stays
	/// hidden.
	/// </summary>
	private void InviteFriends()
	{	if (!SettingsManager.IsSynchronized() || !DeviceInfo.IsNetworkAvailable())
		{	return;
		}

		if (!SettingsManager.IsPlatform(PlatformFB.name))
		{	return;
		}

		FB.API(
			"/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)",
			HttpMethod.GET,
			OnInviteFriends
		);
	}

	/// <summary>
	/// Any missing result, error or empty body ends here silently, leaving no friend offered.
	/// </summary>
	private void OnInviteFriends(IGraphResult result)
	{	if (result == null)
		{	return;
		}
		
		if (result.Error != null)
		{	return;
		}
		
		if (string.IsNullOrEmpty(result.RawResult))
		{	return;
		}
	
		var resultInfo = JToken.Parse(result.RawResult);
		UserData.instance.InitializeViralityFriends(FriendsManager.nonAppFriendsList,
													FriendsManager.appFriendsList);

		var freeFriends = new List<JToken>();
		_friendForInvite = null;
		// The key is first name plus last name with no separator, the same concatenation OnRequest
		// stores via AddFriendsRequestLife, so friends already invited are skipped.
		foreach (JToken idInfo in resultInfo["data"])
		{	string key = idInfo["first_name"] + "" + idInfo["last_name"];

			if (!UserData.instance.FriendsRequestLife.ContainsKey(key))
			{	freeFriends.Add(idInfo);
			}
		}

		if (freeFriends.Count > 0)
		{	var friendData  = freeFriends.GetRandomElement();
			_friendForInvite = new FriendData(friendData);

			TurnOffFriendAvatar();
			// Turning the panel off and then on makes Unity run its OnDisable and OnEnable
			// callbacks even when it was already active.
			TurnOffFriendPanel();
			TurnOnFriendPanel();
			TurnOnFriendAvatar(_friendForInvite.AvatarUrl);
		}
	}

	/// <summary>
	/// Until the window counts as opened, a rotation restarts the animators and forces the panel
	/// fully visible instead of running the base handling.
	/// </summary>
	protected override void OnOrientationChanged()
	{	if (isOpened)
		{	base.OnOrientationChanged();
		}
		else
		{	Array.ForEach(animatorsList, f => f.Restart());
			changebaleObjectsPanel.alpha = 1;
			isOpened = true;
		}
	}

	private void OnContinueClick(GameObject obj)
	{	WindowsManager.instance.ShowLoading();
		NetworkChecker.CheckConnection(
			() => { ServerTimestampHandler.Get(OnServerTimestampReceive); },
			WindowsManager.instance.HideLoading
		);
	}

	/// <summary>
	/// On success the bonus is available only if the calendar date of dailyBonusLastTaken differs
	/// from the server date; a second tap on the same server day ends in the take-daily-bonus
	/// message.
	/// </summary>
	private void OnServerTimestampReceive(TALTETRA.Request.ResponseStatus status)
	{	if (status == TALTETRA.Request.ResponseStatus.SUCCESS)
		{	Debug.Log("-== serverTimestamp: " + ServerTimestampHandler.Timestamp);
			Debug.Log("-== startTime.Date: " + startTime.Date);
			Debug.Log("-== UserData.instance.ServerTime.Date: " + ServerTimestampHandler.ServerTime.Date);
			if (UserData.instance.dailyBonusLastTaken.TimestampToDate().Date != ServerTimestampHandler.ServerTime.Date)
			{	TurnOffContinueBtn();
				if (_friendForInvite != null && shareToggle.value)
				{	UserData.IsOnVirality(FriendRequest);
				}
				else
				{	GiveDailyBonus();
					WindowsManager.instance.ShowRewardInformer(bonusDrops.items);
					AnimateForExit();
				}
			}
			else
			{	AnimateForExit();
				activeDailyBonus = false;
				WindowsManager.instance.ShowInfo("ERROR", LocaleManager.instance.GetItem("take-daily-bonus"));
			}
		}
		else
		{	AnimateForExit();
			activeDailyBonus = false;
			WindowsManager.instance.ShowInfo("ERROR", LocaleManager.instance.GetItem("sync-error"));
		}
		WindowsManager.instance.HideLoading();
	}

	/// <summary>
	/// Reads drops for the current grade and then increments it, so grade 3 grants day 3 drops and
	/// leaves grade 4.
	/// </summary>
	private void GiveDailyBonus()
	{	Debug.Log("-== db day set to " + UserData.instance.dailyBonusGrade);

		// Adds one day in seconds: 60 * 60 * 24 = 86400.
		UserData.instance.dailyBonusLastInc += 60 * 60 * 24;
		int dayNum = UserData.instance.dailyBonusGrade;
		bonusDrops = DailyBonusLibrary.instance.GetItemByDay(dayNum).drops;
		UserData.instance.dailyBonusGrade++;
		UserData.instance.ApplyDrops(bonusDrops);
		UserData.instance.dailyBonusLastTaken = UserData.instance.GetServerTime().GetTimestamp();
		// Stores the offset in ticks between server time and the local clock.
		UserData.instance.dailyBonusDelta = ServerTimestampHandler.ServerTime.Ticks - DateTime.Now.Ticks;
		activeDailyBonus = false;

		foreach (BoostDropItem drop in bonusDrops.GetBoostItems())
		{	LogTable.AddTransactionGifts(LogTable.TransactionType.DAILY_BONUS, drop.libItem, drop.count);
		}

		if (bonusDrops.GetCurrency2Count() > 0)
		{	LogTable.AddTransactionGifts(LogTable.TransactionType.DAILY_BONUS, 0, bonusDrops.GetCurrency2Count());
		}
	}

	private void FriendRequest()
	{	if (_friendForInvite == null)
		{	Debug.LogWarning("_friendForInvite is null!");
			AnimateForExit();
			return;
		}

		var message     = LocaleManager.instance.GetItem(
			"come-play",
			new string[] { "{friend.sex:sex}", _friendForInvite.PlatformSex }
		);

		FB.AppRequest(message, new [] { _friendForInvite.SocialId }, null, null, null, string.Empty, string.Empty, OnRequest);
		WindowsManager.instance.ShowLoading();
	}

	/// <summary>
	/// A cancelled or failed request re-enables Continue and, when invites are enabled, queries
	/// friends again, so the user can retry or uncheck sharing.
	/// </summary>
	private void OnRequest(IAppRequestResult result)
	{	if (_friendForInvite != null)
		{	if (result.Cancelled || result.Error != null)
			{	TurnOnContinueBtn();
				if (Controls.instance.daily_bonus_invite_enabled)
				{	UserData.IsOnVirality(InviteFriends);
					TurnOffFriendPanel();
					TurnOnFriendPanel();
				}
				return;
			}

			GiveDailyBonus();

			

			
			LogTable.AddTransactionPlatformAction(ViralityLibrary.instance.GetByType(ViralityType.RequestLife).id,
												  false,
												  UserData.instance.socialID,
												  _friendForInvite.SocialId,
												  "send");
			// Besides the daily drops, a successful invite adds daily_bonus_invite_reward money
			// and records the friend so that later queries skip them.
			UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(Currency.Money).name,
										     	 Controls.instance.daily_bonus_invite_reward);
			UserData.instance.AddFriendsRequestLife(_friendForInvite.FirstName + _friendForInvite.LastName);
			LogTable.AddTransactionGifts(LogTable.TransactionType.VIRALITY, 0, Controls.instance.daily_bonus_invite_reward);

			WindowsManager.instance.HideLoading();
			if (bonusDrops != null)
			{	WindowsManager.instance.ShowRewardInformerWithMoney(bonusDrops.items, Controls.instance.daily_bonus_invite_reward);
			}
			AnimateForExit();
		}
		else
		{	TurnOnContinueBtn();
			Debug.LogWarning("_friendForInvite is null!");
		}
	}

	/// <summary>
	/// Both views are hidden before the exit animation so that neither is visible during it.
	/// </summary>
	private void OnCloseClick(GameObject obj)
	{	landscapeView.gameObject.SetActive(false);
		portraitView .gameObject.SetActive(false);
		AnimateForExit();
	}

	protected override void OnClosed()
	{	base.OnClosed();

		UserData.instance.Save(true);
		if (callback != null)
		{	callback(activeDailyBonus);
		}
	}

	#region TurnOn/TurnOff panels
	private void TurnOnFriendPanel()
	{	friendPanel.SetActive(true);
	}
	
	private void TurnOffFriendPanel()
	{	friendPanel.SetActive(false);
	}

	private void TurnOffFriendAvatar()
	{	friendAvatar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the URL first, then deactivates and reactivates the avatar so its components get
	/// OnDisable and OnEnable with the new URL in place.
	/// </summary>
	private void TurnOnFriendAvatar(string url)
	{	friendAvatar.url = url;
		friendAvatar.gameObject.SetActive(false);
		friendAvatar.gameObject.SetActive(true);
	}

	private void TurnOffContinueBtn()
	{	continueBtn.GetComponent<Collider>().enabled = false;
	}

	private void TurnOnContinueBtn()
	{	continueBtn.GetComponent<Collider>().enabled = true;
	}
	#endregion
}
