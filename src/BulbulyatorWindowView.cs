/*
 * Holds one orientation's task buttons and goal label, and switches each button between available,
 * disabled and done. The controller keeps a portrait and a landscape instance and calls the same
 * setters on both, so the two stay in step.
 */
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class BulbulyatorWindowView : MonoBehaviour
{
	[SerializeField]
	private GameObject authBtn;

	[SerializeField]
	private GameObject rateBtn;

	[SerializeField]
	private GameObject shareBtn;

	[SerializeField]
	private GameObject rewardBtn;

	[SerializeField]
	private UILabel goalLabel;

	public GameObject AuthBtn { get { return authBtn; } }

	public GameObject RateBtn { get { return rateBtn; } }

	public GameObject ShareBtn { get { return shareBtn; } }

	public GameObject RewardBtn { get { return rewardBtn; } }

	public void SetAuthAvailable(bool available)
	{
		SetTaskAvailable(authBtn, available);
	}

	public void SetRateAvailable(bool available)
	{
		SetTaskAvailable(rateBtn, available);
	}

	public void SetShareAvailable(bool available)
	{
		SetTaskAvailable(shareBtn, available);
	}

	public void SetRewardAvailable(bool available)
	{
		SetTaskAvailable(rewardBtn, available);
	}

	public void SetGoalLabel(string text)
	{
		goalLabel.text = text;
	}

	public void SetAuthDone()
	{
		SetTaskDone(authBtn);
	}

	public void SetRateDone()
	{
		SetTaskDone(rateBtn);
	}

	public void SetShareDone()
	{
		SetTaskDone(shareBtn);
	}

	/// <summary>
	/// Availability sets both the NGUI button state and the collider. With the collider off, clicks
	/// no longer reach the button's listeners.
	/// </summary>
	void SetTaskAvailable(GameObject taskButton, bool available)
	{
		UIButtonColor.State state = available ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
		taskButton.GetComponent<UIButton>().SetState(state, true);
		taskButton.GetComponent<Collider>().enabled = available;
	}

	/// <summary>
	/// Done means disabled plus a visible tick. The button's first child must contain a child named
	/// Tick.
	/// </summary>
	void SetTaskDone(GameObject taskButton)
	{
		taskButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
		taskButton.transform.GetChild(0).Find("Tick").gameObject.SetActive(true);
		taskButton.GetComponent<Collider>().enabled = false;
	}
}
