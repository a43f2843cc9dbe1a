/*
 * Fills and animates the champions panel, which shows up to three top friends for a level and
 * offers one button that sends a life to all of them. LoadAllItems turns each present place into
 * an item view and collects the friends' IDs, without "self", in waitSendUserID. TurnGameObjectOn
 * waits one frame, then checks whether any collected friend still lacks a life request and, if so,
 * enables the send-all button half a second later. OnSendAllClick grants lives and marks friends
 * locally, then opens one app request whose callback disables the button on success.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Collections;

public class ChampionsPanelController : MonoBehaviour, IAnimatedSocialPanel
{
	public const float waitingInterval = 0.06f;

	/// <summary>
	/// Places are read as Places values 0, 1 and 2, matching the gold, silver and bronze sprites
	/// chosen in LoadItem.
	/// </summary>
	public static readonly int MAX_ITEMS_COUNT = 3;

	private const string goldCupSprite = "ico_gold";
	private const string silverCupSprite = "ico_silver";
	private const string bronzeCupSprite = "ico_bronze";
	private const string goldBorderSprite = "avatar_03";
	private const string silverBorderSprite = "avatar_04";
	private const string bronseBorderSprite = "avatar_05";

	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private GameObject sendAllBtn;
	[SerializeField]
	private TweenPosition[] animatorsList;
	[SerializeField]
	private TweenPosition[] itemsList;
	[SerializeField]
	private bool isLandscape;

	private List<ChampionPanelItemController> currentItemsList = new List<ChampionPanelItemController>();
	/// <summary>
	/// Social IDs of loaded friends other than the player; OnSendAllClick prunes it down to those
	/// actually sent a life.
	/// </summary>
	private List<string> waitSendUserID = new List<string>();

	private void Awake()
	{
		// Every item slot starts hidden, and LoadItem reactivates only slots that have data, so a
		// level with two champions shows two entries.
		Array.ForEach(itemsList, f => f.gameObject.SetActive(false));
		SetSendAllBtnEnabled(false);
	}

	private void Start()
	{
		transform.localPosition = Vector3.zero;
		UIEventListener.Get(sendAllBtn).onClick += OnSendAllClick;
	}

	void ActivateSendButton()
	{
		SetSendAllBtnEnabled(true);
	}

	/// <summary>
	/// Sets whether the button's collider accepts clicks. Deactivating and reactivating the object
	/// re-runs the OnDisable and OnEnable handlers of its components, and it leaves the button
	/// active even if it was hidden before.
	/// </summary>
	void SetSendAllBtnEnabled(bool value)
	{
		sendAllBtn.GetComponent<Collider>().enabled = value;
		sendAllBtn.SetActive(false);
		sendAllBtn.SetActive(true);
	}

	public void Animate ()
	{
		StartCoroutine(AnimateCoroutine());
	}

	/// <summary>
	/// Waits one frame so newly activated items exist before the grid repositions, then another so
	/// the new positions are final. Each tween's cross axis is pinned to the current position, y in
	/// landscape and x in portrait, so the restart slides items only along the other axis.
	/// </summary>
	private IEnumerator AnimateCoroutine ()
	{
		yield return new WaitForEndOfFrame();
		grid.Reposition();
		yield return new WaitForEndOfFrame();

		Array.ForEach(animatorsList, f => 
			{
				if(isLandscape)
				{
					f.from.y = f.to.y = f.gameObject.transform.localPosition.y;
				}
				else
				{
					f.from.x = f.to.x = f.gameObject.transform.localPosition.x;
				}
				f.Restart();
			});
	}

	public void TurnGameObjectOn ()
	{
		gameObject.SetActive(true);
		SetSendAllBtnEnabled(false);

		// When the freebie register-date check fails the button is hidden entirely; otherwise the
		// friend check runs one frame later.
		if(UserDataManager.CheckFreebieRegisterDate())
			this.InvokeAfterWaitFrame(CheckNeedSendAllButton);
		else
			sendAllBtn.SetActive(false);
	}

	void CheckNeedSendAllButton()
	{
		foreach(string itemID in waitSendUserID)
		{
			BaseFriendData friendData = FriendsManager.GetBySocialId(itemID);
			string key = friendData.FirstName + friendData.LastName;

			//request to this friend life - false
			if(UserData.instance.FriendsRequestLife.ContainsKey(key) == false)
			{
				this.Invoke(0.5f, ActivateSendButton);
				break;
			}
		}
	}

	public void TurnGameObjectOff ()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	public void LoadAllItems (Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		// Example: a dictionary with places 0 and 2 fills the gold slot and the bronze slot, while
		// slot 1 stays hidden from Awake.
		for(int i = 0; i < MAX_ITEMS_COUNT; i++)
		{
			SocialFriendsTopPlayerData.Places place = (SocialFriendsTopPlayerData.Places)i;
			if(playerDatasDictionary.ContainsKey(place))
			{
				LoadItem(i, playerDatasDictionary[place].userID, playerDatasDictionary[place].isUserMobile, playerDatasDictionary[place].name, playerDatasDictionary[place].avatarURL, playerDatasDictionary[place].score);
			}
		}
	}

	private void LoadItem (int currentNum, string userID, bool isUserMobile, string userName, string avatarUrl, int points)
	{
		itemsList[currentNum].gameObject.SetActive(true);

		ChampionPanelItemController item = itemsList[currentNum].GetComponent<ChampionPanelItemController>();
		currentItemsList.Add(item);

		item.SetUserID(userID);
		item.SetName(userName);
		item.SetAvatar(avatarUrl);
		item.SetPoints(points);

		// Index 0 gets gold, index 1 silver, and any other index bronze.
		if(currentNum == 0)
		{
			item.SetCup(goldCupSprite);
			item.SetBorder(goldBorderSprite);
		}
		else if(currentNum == 1)
		{
			item.SetCup(silverCupSprite);
			item.SetBorder(silverBorderSprite);
		}
		else
		{
			item.SetCup(bronzeCupSprite);
			item.SetBorder(bronseBorderSprite);
		}

		if(userID != "self")
		{
			waitSendUserID.Add(userID);
		}
	}

	private void OnSendAllClick(GameObject btn)
	{
		if(waitSendUserID != null)
		{
			ViralityLibItem libItem = ViralityLibrary.instance.GetByType(constKeys.SHARE_CHAMPIONS_LIFE);
			// Friends who already got a request are removed in place, and i-- keeps the next
			// element from being skipped. After the loop, waitSendUserID holds only the friends
			// who were sent a life, each marked as requested with its grant.
			for (int i = 0; i < waitSendUserID.Count; i++)
			{				
				BaseFriendData friendData = FriendsManager.GetBySocialId(waitSendUserID[i]);
				string key = friendData.FirstName + friendData.LastName;
				if (!UserData.instance.FriendsRequestLife.ContainsKey(key))
				{
					LogTable.AddTransactionPlatformAction(libItem.id, true, UserData.instance.socialID, waitSendUserID[i], "give");
					TALTETRA.RequestVirality.GiveLife(waitSendUserID[i]);
					UserData.instance.AddFriendsRequestLife(key);
				}
				else
				{
					waitSendUserID.RemoveAt(i);
					i--;
				}
			}

			// The request goes to the pruned list, so friends already asked are left out; if every
			// friend was pruned, the recipient array is empty.
			UserData.IsOnVirality(()=>
				{
					FB.AppRequest(
						message: libItem.wallMessage, 
						actionType: OGActionType.SEND, 
						objectId: "YOUR_FACEBOOK_OBJECT_ID",
						to: waitSendUserID.ToArray(),
						data: string.Empty,
						title: string.Empty,
						callback: OnLivesSent);
				}
			);
		}
	}

	void OnLivesSent(IAppRequestResult result)
	{
		// A cancelled or empty dialog result is treated as not sent, so the button stays enabled;
		// the friends were marked as requested with their grants.
		if(result == null || result.Error != null ||
			result.RawResult == string.Empty ||
			result.RawResult.Contains("\"cancelled\":true"))
			return;

		// Only a successful result disables the button and records each remaining friend's name
		// key in the request list.
		SetSendAllBtnEnabled(false);
		foreach(string itemID in waitSendUserID)
		{
			BaseFriendData friendData = FriendsManager.GetBySocialId(itemID);
			UserData.instance.AddFriendsRequestLife(friendData.FirstName + friendData.LastName);			
		}
		
	}
}
