/*
 * Shows app friends first, then non-app friends, in an infinite scrolling list once the window
 * finishes opening. On close, it writes the friend invite-limit data to a file under the
 * persistent data path. A global flag marks the window as active from Start until the close button
 * is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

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
		// The lists are copied before merging, so the shown order is fixed when the list loads:
		// all app friends, then all non-app friends.
		List<BaseFriendData> appFriendsList = new List<BaseFriendData>(FriendsManager.appFriendsList);
		List<BaseFriendData> nonAppFriendsList = new List<BaseFriendData>(FriendsManager.nonAppFriendsList);
		List<BaseFriendData> list = new List<BaseFriendData>();
		list.AddRange(appFriendsList);
		list.AddRange(nonAppFriendsList);
		infiniteList.Load(new ArrayList(list));
		WindowsManager.instance.HideLoading();
	}

	protected override void OnClosed()
	{
		base.OnClosed();
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		// Acts on press-down rather than release, so the window closes and the file is written as
		// soon as the button is touched.
		if (isPressed)
		{
			GlobalSceneManager.AllFriendWinActive = false;
			FriendsManager.WriteDicToFile(FriendsManager.GetFriendsInviteLim(), FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
			Close(false, true);
		}
	}
}
