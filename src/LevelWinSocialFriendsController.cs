/*
 * After a level is won, this fills the win screen's fading part and shares the result on Facebook.
 * The base class fetches the friends' top list and calls Show. Show fills the top panel and then
 * picks one of three displays. If the player is best on the level, the podium is shown. Otherwise
 * a server request looks for a friend beaten by score, and when none is found, one beaten by
 * level. Each check records a flag, and outrunFriendId and wallPicture are stored along the way.
 * ShareWithFriends reads the flags to choose a virality entry and a share call. After a successful
 * targeted share, an open-graph overtake action is posted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using TALTETRA;
using static TALTETRA.Request;
using Garmerel.Native.Crossplatform;
using UnityEngine;

public class LevelWinSocialFriendsController : SocialFriendsBaseController
{
	[SerializeField]
	private LevelWinFadingPartController fadingController;

	[SerializeField]
	private Transform bestPanel;

	[SerializeField]
	private Transform scoreOutrunPanel;

	[SerializeField]
	private Transform levelOutrunPanel;

	[SerializeField]
	private LevelWinLevelIdController _fadingPartLevelId;

	/// <summary>
	/// Set by ShowResult. ShareWithFriends checks it first, so it outranks the two outrun flags.
	/// </summary>
	private bool isFirstPlace;

	/// <summary>
	/// Reset and set by OnScoreOutrunGet. It stays false when the request fails or returns an
	/// error.
	/// </summary>
	private bool isOutranFriendByScore;

	private bool isOutranFriendByLevel;

	private LevelData levelData;

	private string wallPicture;

	/// <summary>
	/// Set by the JToken overload of GetDataForFriend and by checkOutranByLevel. The share calls
	/// and PostOvertake read it to address and name the friend.
	/// </summary>
	private string outrunFriendId = string.Empty;

	public override void Start()
	{
		// Must be assigned before base.Start, because base.Start can call GetLevelNumber
		// synchronously when it requests the top list. The cast throws if the window is not a
		// LevelWinWindowController.
		levelData = ((LevelWinWindowController)windowController).LevelData;
		base.Start();
	}

	protected override int GetLevelNumber()
	{
		return levelData.levelLib.id;
	}

	protected override void Show()
	{
		ShowTopPanel();
		ShowResult();
	}

	private void ShowResult()
	{
		// This parses the top list the same way GetPlaces does. An empty response, an error field
		// or an empty data array shows nothing extra.
		if (string.IsNullOrEmpty(topsResponse))
		{
			return;
		}
		JArray jArray = null;
		JToken jToken = JToken.Parse(topsResponse)["response"];
		if (jToken != null && jToken["error"] == null)
		{
			jArray = (JArray)jToken["data"];
		}
		if (jArray == null || jArray.Count == 0)
		{
			return;
		}
		// Any non-null result from CheckIfBestOnLevel, given the current score and the friends'
		// entries, counts as first place.
		isFirstPlace = FriendsManager.CheckIfBestOnLevel(levelData.score, jArray) != null;
		_fadingPartLevelId.LoadLevelId();
		if (isFirstPlace)
		{
			fadingController.ShowFirstPlace();
			// Each of the three podium slots is filled if GetPlaces produced that place and hidden
			// if not. When GetPlaces returns null, all three slots are left as they are.
			Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> places = GetPlaces();
			if (places != null)
			{
				if (places.ContainsKey(SocialFriendsTopPlayerData.Places.Gold))
				{
					LoadDataToFadingPart(bestPanel, "Gold", places[SocialFriendsTopPlayerData.Places.Gold]);
				}
				else
				{
					bestPanel.Find("Gold").gameObject.SetActive(false);
				}
				if (places.ContainsKey(SocialFriendsTopPlayerData.Places.Silver))
				{
					LoadDataToFadingPart(bestPanel, "Silver", places[SocialFriendsTopPlayerData.Places.Silver]);
				}
				else
				{
					bestPanel.Find("Silver").gameObject.SetActive(false);
				}
				if (places.ContainsKey(SocialFriendsTopPlayerData.Places.Bronze))
				{
					LoadDataToFadingPart(bestPanel, "Bronze", places[SocialFriendsTopPlayerData.Places.Bronze]);
				}
				else
				{
					bestPanel.Find("Bronze").gameObject.SetActive(false);
				}
			}
		}
		else if (DeviceInfo.IsNetworkAvailable())
		{
			// The outrun check runs only when the network is available. Its answer arrives in
			// OnScoreOutrunGet, which falls back to the level check.
			RequestFriends.GetOutrun(levelData.levelLib.id, levelData.score, OnScoreOutrunGet);
		}
	}

	private SocialFriendsTopPlayerData GetDataForYourself()
	{
		// Uses the score from this play, not the stored best score, with an empty user id and the
		// mobile flag false.
		return new SocialFriendsTopPlayerData(UserData.instance.firstName, levelData.score, LocaleManager.instance.GetItem("label-you"), UserData.instance.avatar, string.Empty, false);
	}

	private SocialFriendsTopPlayerData GetDataForFriend(JToken data)
	{
		// A missing or non-numeric point leaves the score at 0. Building the entry also records
		// the friend's id in outrunFriendId.
		int.TryParse((string)data["point"], out var point);
		outrunFriendId = (string)data["pid"];
		BaseFriendData friend = FriendsManager.GetBySocialId(outrunFriendId);
		return new SocialFriendsTopPlayerData(friend.FirstName, point, LocaleManager.instance.GetItem("label-your-friend"), friend.AvatarUrl, string.Empty, false);
	}

	private SocialFriendsTopPlayerData GetDataForFriend(BaseFriendData bestFriendData)
	{
		// Level outruns carry no score, so this entry always shows 0.
		int score = 0;
		return new SocialFriendsTopPlayerData(bestFriendData.FirstName, score, LocaleManager.instance.GetItem("label-your-friend"), bestFriendData.AvatarUrl, string.Empty, false);
	}

	private void LoadDataToFadingPart(Transform panelTransform, string place, SocialFriendsTopPlayerData playerData)
	{
		// Slots are found by child name: "Name" is optional, while "Score" and "Avatar/Photo" are
		// needed. The photo's url is set before the object is activated.
		Transform slot = panelTransform.Find(place);
		Transform nameTransform = slot.Find("Name");
		if (nameTransform != null)
		{
			UILabel nameLabel = nameTransform.GetComponent<UILabel>();
			nameLabel.text = playerData.name;
			LabelTranslator translator = nameLabel.gameObject.GetComponent<LabelTranslator>();
			if (translator != null)
			{
				translator.FontChange();
			}
			nameLabel.CheckTextHasNotSupportedSymbols(playerData.youOrFriendText);
		}
		UILabel scoreLabel = slot.Find("Score").GetComponent<UILabel>();
		scoreLabel.text = playerData.score.ToString();
		DownloadTexTop photo = slot.Find("Avatar").Find("Photo").GetComponent<DownloadTexTop>();
		photo.url = playerData.avatarURL;
		photo.gameObject.SetActive(true);
	}

	private void OnScoreOutrunGet(ResponseStatus status, string response)
	{
		// The flag is cleared first so that a failed request leaves no score outrun recorded. In
		// that case the level check is not run either.
		isOutranFriendByScore = false;
		if (status == ResponseStatus.SUCCESS)
		{
			JToken responseToken = JToken.Parse(response)["response"];
			if (responseToken["error"] == null)
			{
				isOutranFriendByScore = true;
				JToken data = responseToken["data"];
				// An empty JSON array in data means no friend was beaten by score, so control
				// passes to the level check.
				if (data.ToString() == "[]")
				{
					isOutranFriendByScore = false;
				}
				if (isOutranFriendByScore)
				{
					fadingController.ShowFriendsScoreOutrun();
					Debug.Log("#@data: " + data);
					LoadDataToFadingPart(scoreOutrunPanel, "Winner", GetDataForYourself());
					LoadDataToFadingPart(scoreOutrunPanel, "Looser", GetDataForFriend(data));
				}
				else
				{
					checkOutranByLevel();
				}
			}
		}
	}

	private void checkOutranByLevel()
	{
		// Only a friend returned by FriendsManager sets this flag. The winner/loser pair then goes
		// to the level-outrun panel.
		isOutranFriendByLevel = false;
		FriendData outrunnedByLevelFriend = FriendsManager.GetOutrunnedByLevelFriend();
		if (outrunnedByLevelFriend != null)
		{
			outrunFriendId = outrunnedByLevelFriend.SocialId;
			fadingController.ShowFriendsLevelOutrun();
			LoadDataToFadingPart(levelOutrunPanel, "Winner", GetDataForYourself());
			LoadDataToFadingPart(levelOutrunPanel, "Looser", GetDataForFriend(outrunnedByLevelFriend));
			isOutranFriendByLevel = true;
		}
	}

	private void WallPost(string nameObj, string query, string data)
	{
		Debug.Log("DATA: " + data);
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// Posts made under the "friend" parameter are sent with fb:explicitly_shared set to false,
		// and every other name with true.
		string explicitlyShared = nameObj == "friend" ? "false" : "true";
		dictionary["fb:explicitly_shared"] = explicitlyShared;
		dictionary[nameObj] = data;
		// The Graph API takes privacy as a JSON string, so the object is serialized to
		// {"value":"EVERYONE"} before it is added.
		JObject privacy = new JObject(new object[1]
		{
			new JProperty("value", "EVERYONE")
		});
		dictionary["privacy"] = privacy.ToString();
		Debug.Log(nameObj + " " + query);
		// The POST response is only logged, and nothing else depends on it.
		FB.API(query, HttpMethod.POST, delegate(IGraphResult result)
		{
			Debug.Log("#@result: " + result.RawResult);
		}, dictionary);
	}

	public void ShareWithFriends()
	{
		// Everything runs inside the IsOnVirality callback. The branches are tried in a fixed
		// order: first place, score outrun, level outrun, three or more stars, and finally plain
		// completion.
		UserData.IsOnVirality(delegate
		{
			IntegrationLibItem integrationByLevel = IntegrationLibrary.instance.GetIntegrationByLevel(levelData.levelLib.id);
			string levelTitle = LocaleManager.instance.GetItem("start-level-title");
			// Example: if the title text is "Level {level}" and dotID is 12, with an integration
			// titled "Forest", the result is Level 12 "Forest".
			levelTitle = levelTitle.Replace("{level}", levelData.levelLib.dotID.ToString());
			if (integrationByLevel != null)
			{
				levelTitle += string.Format("{0}\"{1}\"", " ", LocaleManager.instance.GetItem(integrationByLevel.title));
			}
			if (isFirstPlace)
			{
				Debug.Log("TYPE_FIRST_PLACE_ON_POINTS");
				ViralityLibItem virality = ViralityLibrary.instance.GetByType(5);
				string wallTitle = LocaleManager.instance.GetItem(virality.WallTitleId);
				// The macro array alternates placeholder and replacement. Here {level.title} gets
				// the full level title.
				string wallMessage = LocaleManager.instance.ReplaceMacrosItem(virality.wallMessage, new[] { "{level.title}", levelTitle, "{level.num}", levelData.levelLib.dotID.ToString() });
				Debug.Log($"id: {outrunFriendId}; wallTitle: {wallTitle}; wallMessage: {wallMessage}; isPicNull: {virality.wall_picture}");
				FB.ShareLink(new Uri("https://apps.facebook.com/indycat/"), wallTitle, wallMessage, new Uri(virality.wall_picture));
			}
			else if (isOutranFriendByScore)
			{
				Debug.Log("TYPE_RECORD_FRIEND_EXCEEDED");
				ViralityLibItem virality = ViralityLibrary.instance.GetByType(2);
				// In the two outrun branches, {level.title} is given the dotID rather than
				// levelTitle. The friend's first name is looked up by outrunFriendId.
				string wallMessage = LocaleManager.instance.ReplaceMacrosItem(virality.wallMessage, new[] { "{level.title}", levelData.levelLib.dotID.ToString(), "{friend.name}", FriendsManager.GetBySocialId(outrunFriendId).FirstName, "{level.num}", levelData.levelLib.dotID.ToString() });
				string wallTitle = LocaleManager.instance.GetItem(virality.WallTitleId);
				// Stored so that PostOvertake can reuse the same picture if the feed share
				// succeeds.
				wallPicture = virality.wall_picture;
				Debug.Log($"id: {outrunFriendId}; wallTitle: {wallTitle}; wallMessage: {wallMessage}; isPicNull: {virality.wall_picture}");
				// Unlike the ShareLink branches, this feed share is addressed to the beaten
				// friend, and its callback can trigger the overtake post.
				FB.FeedShare(outrunFriendId, new Uri("https://apps.facebook.com/indycat"), string.Empty, wallTitle, wallMessage, new Uri(virality.wall_picture), string.Empty, OnScoreOvertake);
			}
			else if (isOutranFriendByLevel)
			{
				Debug.Log("TYPE_EXCESS_ON_MAP");
				ViralityLibItem virality = ViralityLibrary.instance.GetByType(11);
				string wallMessage = LocaleManager.instance.ReplaceMacrosItem(virality.wallMessage, new[] { "{level.title}", levelData.levelLib.dotID.ToString(), "{friend.name}", FriendsManager.GetBySocialId(outrunFriendId).FirstName, "{level.num}", levelData.levelLib.dotID.ToString() });
				string wallTitle = LocaleManager.instance.GetItem(virality.WallTitleId);
				wallPicture = virality.wall_picture;
				Debug.Log($"id: {outrunFriendId}; wallTitle: {wallTitle}; wallMessage: {wallMessage}; isPicNull: {virality.wall_picture}");
				FB.FeedShare(outrunFriendId, new Uri("https://apps.facebook.com/indycat"), string.Empty, wallTitle, wallMessage, new Uri(virality.wall_picture), string.Empty, OnLevelOvertake);
			}
			else if (levelData.levelLib.GetCompleteStarsCount(levelData.score) >= 3)
			{
				Debug.Log("TYPE_FINISH_3_STARS_LEVEL");
				ViralityLibItem virality = ViralityLibrary.instance.GetByType(29);
				string wallTitle = LocaleManager.instance.GetItem(virality.WallTitleId, new string[] { "{level.title}", levelTitle });
				string wallMessage = LocaleManager.instance.ReplaceMacrosItem(virality.wallMessage, new[] { "{level.title}", levelTitle, "{user.score}", levelData.score.ToString() });
				Debug.Log($"id: {outrunFriendId}; wallTitle: {wallTitle}; wallMessage: {wallMessage}; isPicNull: {virality.wall_picture}");
				FB.ShareLink(new Uri("https://apps.facebook.com/indycat/"), wallTitle, wallMessage, new Uri(virality.wall_picture));
			}
			else
			{
				Debug.Log("TYPE_LEVEL_COMPLETED");
				ViralityLibItem virality = ViralityLibrary.instance.GetByType(13);
				string wallTitle = LocaleManager.instance.GetItem(virality.WallTitleId);
				string wallMessage = LocaleManager.instance.ReplaceMacrosItem(virality.wallMessage, new[] { "{level.title}", levelTitle, "{user.score}", levelData.score.ToString() });
				Debug.Log($"id: {outrunFriendId}; wallTitle: {wallTitle}; wallMessage: {wallMessage}; isPicNull: {virality.wall_picture}");
				FB.ShareLink(new Uri("https://apps.facebook.com/indycat/"), wallTitle, wallMessage, new Uri(virality.wall_picture));
			}
		}, null);
	}

	private void OnLevelOvertake(IShareResult fbRes)
	{
		// A share counts as done only when there is no error and the raw result is not exactly
		// {"cancelled":true}. A cancel or an error is just logged.
		if (fbRes.Error == null && fbRes.RawResult != "{\"cancelled\":true}")
		{
			PostOvertake("virality-level-overtake");
		}
		else
		{
			Debug.Log(fbRes.Error);
		}
	}

	private void OnScoreOvertake(IShareResult fbRes)
	{
		if (fbRes.Error == null && fbRes.RawResult != "{\"cancelled\":true}")
		{
			PostOvertake("virality-score-overtake");
		}
		else
		{
			Debug.Log(fbRes.Error);
		}
	}

	private void PostOvertake(string titleLocale)
	{
		Debug.Log("Posting overtake!");
		BaseFriendData friend = FriendsManager.GetBySocialId(outrunFriendId);
		// The full name fills {name}, then the dotID fills {level}, in the localized overtake
		// title.
		string friendName = friend.FirstName + " " + friend.LastName;
		string title = LocaleManager.instance.GetItem(titleLocale).Replace("{name}", friendName);
		title = title.Replace("{level}", levelData.levelLib.dotID.ToString());
		// The object JSON goes under the "friend" parameter, so WallPost marks this action as not
		// explicitly shared.
		WallPost("friend", "me/indycat:overtake", CreateJObject(title, wallPicture, string.Empty, "https://apps.facebook.com/indycat").ToString());
	}

	/// <summary>
	/// Builds the open-graph object as app id, title, image, description and url properties, in
	/// that order.
	/// </summary>
	private JObject CreateJObject(string title, string image, string desc, string url)
	{
		return new JObject(new object[5]
		{
			new JProperty("fb:app_id", "YOUR_FACEBOOK_APP_ID"),
			new JProperty("og:title", title),
			new JProperty("og:image", image),
			new JProperty("og:description", desc),
			new JProperty("og:url", url)
		});
	}

	public void OnNotificationDone(string response)
	{
		WindowsManager.instance.HideLoading();
		// Invoke calls OnSharingDone on this component by name, after a 2 second delay.
		Invoke("OnSharingDone", 2f);
	}

	public void OnWallPostDone(string response)
	{
		// Same steps as OnNotificationDone: hide the loading overlay, then call OnSharingDone by
		// name after 2 seconds.
		WindowsManager.instance.HideLoading();
		Invoke("OnSharingDone", 2f);
	}
}
