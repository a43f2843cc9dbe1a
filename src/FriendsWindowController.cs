/*
 * A friend-picker window. Load stores a close callback and a public click callback, which takes a
 * string and this window. Once opening finishes, the list is filled with app friends followed by
 * non-app friends. The close callback runs from OnClosed before the base close logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendsWindowController : WindowController
{
	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private InfiniteListPopulator infiniteList;

	private Action onCloseCallback;

	public Action<string, FriendsWindowController> onClickCallback;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		Open(true);
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		LoadItems();
	}

	public void Load(Action onCloseCallback, Action<string, FriendsWindowController> onClickCallback)
	{
		this.onCloseCallback = onCloseCallback;
		this.onClickCallback = onClickCallback;
	}

	private void LoadItems()
	{
		WindowsManager.instance.ShowLoading();
		List<BaseFriendData> appFriendsList = FriendsManager.appFriendsList;
		List<BaseFriendData> nonAppFriendsList = FriendsManager.nonAppFriendsList;
		// AddRange copies the entries into a new combined list, so the manager's two lists are not
		// modified.
		List<BaseFriendData> list = new List<BaseFriendData>();
		list.AddRange(appFriendsList);
		list.AddRange(nonAppFriendsList);
		infiniteList.Load(new ArrayList(list));
		WindowsManager.instance.HideLoading();
	}

	protected override void OnClosed()
	{
		if (onCloseCallback != null)
		{
			onCloseCallback();
		}
		base.OnClosed();
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
		}
	}
}
