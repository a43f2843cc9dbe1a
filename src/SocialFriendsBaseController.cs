using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TALTETRA;
using static TALTETRA.Request;
using Garmerel.Native.Crossplatform;
using UnityEngine;

/// <summary>
/// Base for friend panels: asks for login when not synced, otherwise loads the level tops.
/// </summary>
public abstract class SocialFriendsBaseController : MonoBehaviour
{
	[SerializeField]
	protected SocialFriendsWindowController windowController;

	private bool onDestroyed;

	protected string topsResponse = string.Empty;

	public virtual void Start()
	{
		onDestroyed = false;
		// The login panel shows only when online; offline without sync falls to LoadTopPlayers,
		// which then does nothing.
		if (!SettingsManager.IsSynchronized() && DeviceInfo.IsNetworkAvailable())
		{
			windowController.SetAuthPanel();
		}
		else
		{
			LoadTopPlayers();
		}
	}

	private void LoadTopPlayers()
	{
		if (DeviceInfo.IsNetworkAvailable())
		{
			RequestFriends.GetTop(GetLevelNumber().ToString(), OnTopGet);
		}
	}

	private void OnTopGet(ResponseStatus status, string response)
	{
		// Replies that arrive after the object is destroyed are dropped.
		if (status == ResponseStatus.SUCCESS && !onDestroyed)
		{
			topsResponse = response;
			Show();
		}
	}

	protected void ShowTopPanel()
	{
		UserData.instance.InitializeViralityFriends(FriendsManager.nonAppFriendsList, FriendsManager.appFriendsList);
		Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> places = GetPlaces();
		if (places != null)
		{
			windowController.SetTopPanel();
			windowController.LoadAllItemsToTopPanel(places);
		}
	}

	/// <summary>
	/// Builds up to three places, Gold first, with the player's best score placed among friends
	/// sorted by points; returns null when nothing was placed.
	/// </summary>
	protected Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> GetPlaces()
	{
		if (string.IsNullOrEmpty(topsResponse))
		{
			return null;
		}
		JArray jArray = null;
		JToken jToken = JToken.Parse(topsResponse)["response"];
		if (jToken != null && jToken["error"] == null)
		{
			jArray = (JArray)jToken["data"];
		}
		if (jArray == null || jArray.Count == 0)
		{
			return null;
		}
		// flag marks a full list; flag2 marks that the player was already placed.
		bool flag = jArray.Count >= ChampionsPanelController.MAX_ITEMS_COUNT;
		int num = 0;
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(GetLevelNumber());
		if (statistics != null)
		{
			num = statistics.bestScore;
		}
		SocialFriendsTopPlayerData.Places places = SocialFriendsTopPlayerData.Places.Gold;
		bool flag2 = false;
		Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> dictionary = new Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData>();
		foreach (JToken item in jArray)
		{
			JObject val = (JObject)item;
			string text = (string)val.GetValue("pid");
			int.TryParse((string)val.GetValue("point"), out var result);
			// The player is placed before the first friend with an equal or lower score.
			if (num >= result && !flag2 && !flag)
			{
				dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, num, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				flag2 = true;
				places = (SocialFriendsTopPlayerData.Places)(places + 1);
			}
			if (num >= result && flag && !flag2 && places <= SocialFriendsTopPlayerData.Places.Bronze)
			{
				dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, num, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				flag2 = true;
				places = (SocialFriendsTopPlayerData.Places)(places + 1);
			}
			// Friends beyond Bronze, or unknown locally, are skipped.
			if (places <= SocialFriendsTopPlayerData.Places.Bronze)
			{
				BaseFriendData bySocialId = FriendsManager.GetBySocialId(text);
				if (bySocialId != null)
				{
					FriendData friendData = bySocialId as FriendData;
					dictionary.Add(places, new SocialFriendsTopPlayerData(friendData.FirstName, result, LocaleManager.instance.GetItem("label-your-friend"), friendData.AvatarUrl, text, friendData.HasMobile));
					places = (SocialFriendsTopPlayerData.Places)(places + 1);
				}
			}
		}
		// With a short list and a positive best score, the player goes after all friends.
		if (!flag2 && !flag && num > 0)
		{
			dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, num, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
		}
		// Still Gold means no friend was added, so the panel is not shown.
		if (places == SocialFriendsTopPlayerData.Places.Gold)
		{
			return null;
		}
		return dictionary;
	}

	private void OnDestroy()
	{
		onDestroyed = true;
	}

	protected abstract void Show();

	protected abstract int GetLevelNumber();
}
