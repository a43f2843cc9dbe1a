/*
 * Fetches the friends' top list for a level and turns it into at most three podium places that
 * include the player. Start shows the auth panel when the account is not synchronized and the
 * network is up. Otherwise it requests the top list, and its response is stored in topsResponse
 * before the subclass's Show runs. GetPlaces merges the player's best score with the friends'
 * entries, and subclasses call it again whenever they need the places.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TALTETRA;
using static TALTETRA.Request;
using Garmerel.Native.Crossplatform;
using UnityEngine;

public abstract class SocialFriendsBaseController : MonoBehaviour
{
	[SerializeField]
	protected SocialFriendsWindowController windowController;

	private bool onDestroyed;

	protected string topsResponse = string.Empty;

	public virtual void Start()
	{
		// Reset because Start can run again, called directly when authorization succeeds. Without
		// the reset, the guard in OnTopGet would drop the new response.
		onDestroyed = false;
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
		// The response can arrive after the component is destroyed. The flag keeps Show from
		// touching a dead window.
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
		// With a full list, the player is inserted only into a free top-three slot. A shorter list
		// lets the player in at the first friend entry they tie or beat.
		bool isFullList = jArray.Count >= ChampionsPanelController.MAX_ITEMS_COUNT;
		int bestScore = 0;
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(GetLevelNumber());
		if (statistics != null)
		{
			bestScore = statistics.bestScore;
		}
		SocialFriendsTopPlayerData.Places places = SocialFriendsTopPlayerData.Places.Gold;
		bool isPlayerPlaced = false;
		Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> dictionary = new Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData>();
		foreach (JToken item in jArray)
		{
			JObject entry = (JObject)item;
			string pid = (string)entry.GetValue("pid");
			int.TryParse((string)entry.GetValue("point"), out var point);
			// Example with a short list, best score 500 and points 800, 400, 300 (all known
			// friends): 800 gives the friend Gold, 400 puts the player at Silver and the friend at
			// Bronze, and 300 is skipped.
			if (bestScore >= point && !isPlayerPlaced && !isFullList)
			{
				dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, bestScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				isPlayerPlaced = true;
				places = places + 1;
			}
			if (bestScore >= point && isFullList && !isPlayerPlaced && places <= SocialFriendsTopPlayerData.Places.Bronze)
			{
				dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, bestScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
				isPlayerPlaced = true;
				places = places + 1;
			}
			// Entries whose pid matches no known friend take no place.
			if (places <= SocialFriendsTopPlayerData.Places.Bronze)
			{
				BaseFriendData friend = FriendsManager.GetBySocialId(pid);
				if (friend != null)
				{
					FriendData friendData = friend as FriendData;
					dictionary.Add(places, new SocialFriendsTopPlayerData(friendData.FirstName, point, LocaleManager.instance.GetItem("label-your-friend"), friendData.AvatarUrl, pid, friendData.HasMobile));
					places = places + 1;
				}
			}
		}
		// A player who was never placed but has a best score above 0 is added after the last
		// entry.
		if (!isPlayerPlaced && !isFullList && bestScore > 0)
		{
			dictionary.Add(places, new SocialFriendsTopPlayerData(UserData.instance.firstName, bestScore, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, "self", true));
		}
		// If the place is still Gold, no entry was placed in the loop. Null is then returned even
		// if the player was added just above.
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
