/*
 * Runs the rate-the-app window. Tapping a star lights that many stars one after another. Rate
 * opens the store only at five stars and otherwise opens the submit window. Closing or postponing
 * refreshes the last-shown timestamp, and closing runs the Load callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garmerel.Misc;
using DorbeVans;

public class RateAppController: WindowController
{	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject laterBtn;
	[SerializeField]
	private GameObject rateAppBtn;

	[SerializeField]
	private List<GameObject> stars;

	[SerializeField]
	private rateSettings rateSetting;
	[Serializable]
	private struct rateSettings
	{	public string iOSAppLink;
		public string AndroidAppLink;
	}

	private Action callback;
	private int rateApp = 0;

	protected override void Start()
	{	base.Start();

		showHider = true;

		UIEventListener.Get(closeBtn)  .onPress += OnCloseClick;
		UIEventListener.Get(laterBtn)  .onPress += OnCloseClick;
		UIEventListener.Get(rateAppBtn).onPress += OnRateAppClick;

		foreach (var star in stars)
		{	UIEventListener.Get(star)  .onPress += OnStarClick;
		}

	    Open(true);
	}

	/// <summary>
	/// Marks the prompt as shown now, so the map stops requesting it.
	/// </summary>
	public void Load(Action callback = null)
	{	MapUI.NeedShowRateApp = false;
		UserData.instance.lastShowRateApp = DorbeVan.GetTimestamp();
		this.callback = callback;
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{	if (isPressed)
		{	UserData.instance.lastShowRateApp = DorbeVan.GetTimestamp();
			Close(false, true);
		}
	}

	private void OnRateAppClick(GameObject btn, bool isPressed)
	{	if (isPressed)
		{	if (rateApp == 5)
			{	Close(false, true);
				UserData.instance.showRateApp = false;
				UserData.instance.appRateDone = true;
				LogTable.AddTransactionBulbulatorStepClick(1);
				Main.instance.pfevents.LogSend();
				UserData.instance.Save(false);
				RateApp.Instance.OpenMarket(LocaleManager.instance.GetItem("rate-market-hint"));
			}
			else
			{	WindowsManager.instance.ShowSubmit();
			}
		}
	}

	private void OnStarClick(GameObject btn, bool isPressed)
	{	if (isPressed)
		{	for (int i = 0; i < stars.Count; i++)
			{	stars[i].transform.Find("empty_star")
				        .Find("gold_star").gameObject.SetActive(false);

				stars[i].transform.Find("empty_star")
				        .Find("gold_star")
				        .GetComponent<TweenScale>().enabled = false;
			}

			// Each star object's name must be an integer string, or Convert.ToInt32 throws.
			rateApp = Convert.ToInt32(btn.name);
			AnimStar();
		}
	}

	/// <summary>
	/// Lights one star per call and schedules the next after 0.2 seconds; for rateApp 3, stars 0, 1
	/// and 2 light at 0, 0.2 and 0.4 seconds.
	/// </summary>
	private void AnimStar(int star = 0)
	{	if (star < rateApp)
		{	stars[star].transform.Find("empty_star")
				   .Find("gold_star").gameObject.SetActive(true);
			
			stars[star].transform.Find("empty_star")
				   .Find("gold_star")
				   .GetComponent<TweenScale>().enabled = true;
			star++;
			this.Invoke(0.2f, ()=>AnimStar(star));
		}
	}

	protected override void OnClosed()
	{	base.OnClosed();
		if (callback != null)
		{	callback();
		}
	}
}
