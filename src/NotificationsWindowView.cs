/*
 * Exposes one orientation's close button and five notification switches to
 * NotificationsWindowController. In Awake it routes their press events to that controller's
 * handlers.
 */
using UnityEngine;

public class NotificationsWindowView : MonoBehaviour
{
	[SerializeField]
	private NotificationsWindowController windowController;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private Switch gameNotificationsSwitch;

	[SerializeField]
	private Switch noLifesSwitch;

	[SerializeField]
	private Switch newsSwitch;

	[SerializeField]
	private Switch specialOffersSwitch;

	[SerializeField]
	private Switch wallPostsSwitch;

	public GameObject CloseButton
	{
		get
		{
			return closeButton;
		}
	}

	public Switch GameNotificationsSwitch
	{
		get
		{
			return gameNotificationsSwitch;
		}
	}

	public Switch NoLifesSwitch
	{
		get
		{
			return noLifesSwitch;
		}
	}

	public Switch NewsSwitch
	{
		get
		{
			return newsSwitch;
		}
	}

	public Switch SpecialOffersSwitch
	{
		get
		{
			return specialOffersSwitch;
		}
	}

	public Switch WallPostsSwitch
	{
		get
		{
			return wallPostsSwitch;
		}
	}

	private void Awake()
	{
		// onPress fires for both press and release; each handler acts only when isPressed is true.
		UIEventListener.Get(closeButton).onPress += windowController.OnClosePress;
		UIEventListener.Get(gameNotificationsSwitch.gameObject).onPress += windowController.OnGameNotificationsSwitchClick;
		UIEventListener.Get(noLifesSwitch.gameObject).onPress += windowController.OnNoLifesSwitchClick;
		UIEventListener.Get(newsSwitch.gameObject).onPress += windowController.OnNewsSwitchClick;
		UIEventListener.Get(specialOffersSwitch.gameObject).onPress += windowController.OnSpecialOffersSwitchClick;
		UIEventListener.Get(wallPostsSwitch.gameObject).onPress += windowController.OnWallPostsSwitchClick;
	}
}
