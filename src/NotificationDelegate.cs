using UnityEngine;

/// <summary>
/// Schedules the local notifications the player has allowed when the game goes to the background or
/// quits, and cancels them when the player comes back. Added on Main after loading.
/// </summary>
public class NotificationDelegate : MonoBehaviour
{
	private const int LIVES_NOTIFICATION_ID = 1;

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Schedule();
		}
		else
		{
			Notification.CancelAll();
		}
	}

	/// <summary>
	/// The game is about to quit: schedules as on pause.
	/// </summary>
	public void QuitGame()
	{
		Schedule();
	}

	/// <summary>
	/// With notifications and the lives notification on, a player short of lives is told when the
	/// lives are full again.
	/// </summary>
	private void Schedule()
	{
		Notification.CancelAll();

		if (!UserData.instance.mainNotification || !UserData.instance.liveNotification)
		{
			return;
		}

		PlayerLifeData life = UserData.instance.life;
		if (!life.isFull)
		{
			int missing = life.maxCount - life.count;
			long delay = life.GetTimeToNextAutoIncrement() + (long)(missing - 1) * life.autoIncrementPeriod;
			Notification.Send(LIVES_NOTIFICATION_ID, delay, LocaleManager.instance.GetItem("notification-lives-title"), LocaleManager.instance.GetItem("notification-lives-full"));
		}
	}
}
