/*
 * Keeps the notification flags in UserData in step with two sets of switches, one per orientation,
 * so both views show the same state. Show loads the saved flags into the switches each time the
 * window appears. Each category switch toggles its own flag and then adjusts the master flag
 * through SwitchGameNotificationsOn. The master switch sets every category at once.
 */
using UnityEngine;

public class NotificationsWindowController : OrientableWindowController
{
	[SerializeField]
	private NotificationsWindowView portraitView;

	[SerializeField]
	private NotificationsWindowView landscapeView;

	protected override void Start()
	{
		base.Start();
		Open(true);
	}

	private void Init()
	{
		// With the master flag off, SetGlobalState(false) shows every category as off and also
		// writes false into each saved category flag.
		if (UserData.instance.mainNotification)
		{
			SetGameNotificationsState(true);
			SetNoLifesState(UserData.instance.liveNotification);
			SetNewsState(UserData.instance.newsNotification);
			SetSpecialOffersState(UserData.instance.specialNotification);
			SetWallPostsState(UserData.instance.postsNotification);
		}
		else
		{
			SetGlobalState(false);
		}
	}

	public override void Show()
	{
		Init();
		base.Show();
	}

	private void SetGlobalState(bool bState)
	{
		SetGameNotificationsState(bState);
		SetNoLifesState(bState);
		SetNewsState(bState);
		SetSpecialOffersState(bState);
		SetWallPostsState(bState);
		if (bState)
		{
			// Turning everything on also clears showNotificationWindow.
			UserData.instance.showNotificationWindow = false;
		}
	}

	public void OnGameNotificationsSwitchClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			SetGlobalState(!UserData.instance.mainNotification);
		}
	}

	private void SetGameNotificationsState(bool bState)
	{
		UserData.instance.mainNotification = bState;
		portraitView.GameNotificationsSwitch.SetState(bState);
		landscapeView.GameNotificationsSwitch.SetState(bState);
	}

	public void OnNoLifesSwitchClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			bool isOn = !UserData.instance.liveNotification;
			SetNoLifesState(isOn);
			SwitchGameNotificationsOn(isOn);
		}
	}

	private void SetNoLifesState(bool bState)
	{
		UserData.instance.liveNotification = bState;
		portraitView.NoLifesSwitch.SetState(bState);
		landscapeView.NoLifesSwitch.SetState(bState);
	}

	public void OnNewsSwitchClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			bool isOn = !UserData.instance.newsNotification;
			SetNewsState(isOn);
			SwitchGameNotificationsOn(isOn);
		}
	}

	private void SetNewsState(bool bState)
	{
		UserData.instance.newsNotification = bState;
		portraitView.NewsSwitch.SetState(bState);
		landscapeView.NewsSwitch.SetState(bState);
	}

	public void OnSpecialOffersSwitchClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			bool isOn = !UserData.instance.specialNotification;
			SetSpecialOffersState(isOn);
			SwitchGameNotificationsOn(isOn);
		}
	}

	private void SetSpecialOffersState(bool bState)
	{
		UserData.instance.specialNotification = bState;
		portraitView.SpecialOffersSwitch.SetState(bState);
		landscapeView.SpecialOffersSwitch.SetState(bState);
	}

	public void OnWallPostsSwitchClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			bool isOn = !UserData.instance.postsNotification;
			SetWallPostsState(isOn);
			SwitchGameNotificationsOn(isOn);
		}
	}

	private void SetWallPostsState(bool bState)
	{
		UserData.instance.postsNotification = bState;
		portraitView.WallPostsSwitch.SetState(bState);
		landscapeView.WallPostsSwitch.SetState(bState);
	}

	/// <summary>
	/// Turning any category on forces the master flag on. Turning one off clears the master only
	/// when all four categories are off. For example, switching news off while special offers stays
	/// on leaves the master on.
	/// </summary>
	private void SwitchGameNotificationsOn(bool bState)
	{
		if (bState != UserData.instance.mainNotification)
		{
			if (bState)
			{
				SetGameNotificationsState(true);
			}
			else if (!UserData.instance.liveNotification && !UserData.instance.newsNotification && !UserData.instance.specialNotification && !UserData.instance.postsNotification)
			{
				SetGameNotificationsState(false);
			}
		}
	}

	public void OnClosePress(GameObject obj, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
		}
	}
}
