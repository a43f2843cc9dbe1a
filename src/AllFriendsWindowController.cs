using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full friends list: players who have the app come first, then those who do not.
/// </summary>
public class AllFriendsWindowController : WindowController
{
	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private AllFriendController itemPrefab;

	[SerializeField]
	private InfiniteListPopulator infiniteList;

	[SerializeField]
	private UILabel title;

	private void Awake()
	{
		title.text = LocaleManager.instance.GetItem("allfriend-title");
	}

	protected override void Start()
	{
		base.Start();
		GlobalSceneManager.AllFriendWinActive = true;
		// Closing reacts on press-down rather than click, so the handler checks isPressed.
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		Open(true);
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		LoadItems();
	}

	private void LoadItems()
	{
		WindowsManager.instance.ShowLoading();
		// The copies keep the manager's lists from being changed by the list view; app friends
		// stay ahead of non-app friends.
		List<BaseFriendData> list = new List<BaseFriendData>(FriendsManager.appFriendsList);
		List<BaseFriendData> list2 = new List<BaseFriendData>(FriendsManager.nonAppFriendsList);
		List<BaseFriendData> list3 = new List<BaseFriendData>();
		list3.AddRange(list);
		list3.AddRange(list2);
		infiniteList.Load(new ArrayList(list3));
		WindowsManager.instance.HideLoading();
	}

	protected override void OnClosed()
	{
		base.OnClosed();
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			GlobalSceneManager.AllFriendWinActive = false;
			// The invite limits are written to disk on every close.
			FriendsManager.WriteDicToFile(FriendsManager.GetFriendsInviteLim(), FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
			Close(false, true);
		}
	}
}
