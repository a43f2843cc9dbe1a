/*
 * Asks the player to allow notifications. Allow switches on all five notification flags and clears
 * showNotificationWindow before closing. Not Now only closes and changes no flags.
 */
using UnityEngine;

public class GameNotificationWindowController : WindowController
{
	[SerializeField]
	private GameObject allowButton;

	[SerializeField]
	private GameObject notNowButton;

	protected override void Start()
	{
		base.Start();
		Open(true);
		UIEventListener.Get(allowButton).onClick += OnAllowClick;
		UIEventListener.Get(notNowButton).onClick += OnNotNowClick;
	}

	public void OnAllowClick(GameObject obj)
	{
		UserData.instance.mainNotification = true;
		UserData.instance.liveNotification = true;
		UserData.instance.newsNotification = true;
		UserData.instance.specialNotification = true;
		UserData.instance.postsNotification = true;
		UserData.instance.showNotificationWindow = false;
		Close(false, true);
	}

	public void OnNotNowClick(GameObject obj)
	{
		Close(false, true);
	}
}
