/*
 * Holds the no-lives window's widgets and fills their texts: the title, the speed-up caption, the
 * buy labels and a countdown to the next life. SetTimeLeft schedules itself every second until the
 * countdown reaches zero, then shows the full text and refreshes the buttons. SetButtonActivity
 * only ever disables buttons, so it narrows whatever state the controller has set.
 */
using DorbeVans;
using UnityEngine;

public class NoLivesWindowView : MonoBehaviour
{
	[SerializeField]
	public GameObject closeBtn;

	[SerializeField]
	public GameObject buyBtn;

	[SerializeField]
	public GameObject socialBtn;

	[SerializeField]
	private UILabel buyLabel;

	[SerializeField]
	private UILabel buyCountLabel;

	[SerializeField]
	public GameObject watchBtn;

	[SerializeField]
	private UILabel reduceTime;

	[SerializeField]
	private UILabel timeLeftTimer;

	[SerializeField]
	private UILabel mainTitle;

	public void SetMainTitleText()
	{
		mainTitle.text = LocaleManager.instance.GetItem("window-no-lives-title");
	}

	public void SetBuyLabelText(string text)
	{
		// Prefixes a plus sign, so a count of 3 shows as +3.
		buyLabel.text = string.Format("+{0}", text);
	}

	public void SetBuyCountLabelText(string text)
	{
		buyCountLabel.text = text;
	}

	public void SetReduceTimeLabel()
	{
		reduceTime.text = LocaleManager.instance.GetItem("nolives-speed-up-time");
	}

	public void SetTimeLeft()
	{
		string timerText = LocaleManager.instance.GetItem("nolives-time-left-timer");
		int timeToNextAutoIncrement = UserData.instance.life.GetTimeToNextAutoIncrement();
		// Replaces the {time_left} placeholder in the localized template with the formatted
		// seconds.
		timeLeftTimer.text = timerText.Replace("{time_left}", DorbeVan.SecondsToTime(timeToNextAutoIncrement));
		if (timeToNextAutoIncrement == 0)
		{
			timeLeftTimer.text = LocaleManager.instance.GetItem("nolives-full");
			SetButtonActivity();
		}
		else
		{
			this.Invoke(1f, SetTimeLeft);
		}
	}

	public void SetButtonActivity()
	{
		// Lives count as unlimited only if the one-hour infinite-life buff is present and active.
		bool hasInfiniteLives = UserData.instance.buffs.ContainsKey(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR) && UserData.instance.IsInfinityLifeBuffActive(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR);
		if (UserData.instance.life.isFull || hasInfiniteLives)
		{
			buyBtn.GetComponent<UIButton>().isEnabled = false;
			socialBtn.GetComponent<UIButton>().isEnabled = false;
			watchBtn.GetComponent<UIButton>().isEnabled = false;
		}
		if (!Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
		{
			socialBtn.GetComponent<UIButton>().isEnabled = false;
			watchBtn.GetComponent<UIButton>().isEnabled = false;
		}
		// The watch button stays enabled only above dot 50, with the cooldown passed and an ad
		// ready.
		if (UserData.instance.CurrentUnlockedLevel.dotID <= 50 || !CanShowAdv())
		{
			watchBtn.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Stricter than the controller's CanShowAdv because it also needs the advertisement manager's
	/// ready flag.
	/// </summary>
	private bool CanShowAdv()
	{
		bool isAdReady = AdvertisementManager.Instance.CheckReadyFlag();
		return UserData.instance.lastTimeLife + Controls.instance.advShowDeltaTimeForLifes <= DorbeVan.GetTimestamp() && isAdReady;
	}
}
