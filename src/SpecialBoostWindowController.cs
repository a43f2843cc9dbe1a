/*
 * Drives the special boost window: it swaps between the landscape and portrait friends panels as
 * the orientation controller raises events, and it closes on the close button. The panels are
 * switched only when isNeedShowFriends is set. That flag is set in the virality callback when
 * settings are synchronized and the network is available.
 */
using System;
using Facebook.Unity;
using UnityEngine;


public class SpecialBoostWindowController : WindowController
{
	[SerializeField]
	GameObject friendsPanelLandscape;
	[SerializeField]
	GameObject friendsPanelPortrait;
	[SerializeField]
	GameObject btnBuy;
	[SerializeField]
	GameObject closeBtn;

	OrientationController orientation;
	bool isNeedShowFriends;

	void Awake()
	{		
		orientation = GetComponent<OrientationController>();
		orientation.ToLandscapeEvent += OnLandscapeOrientation;
		orientation.ToPortraitEvent += OnPortraitOrientation;

		UserData.IsOnVirality(()=>
			{
				if(SettingsManager.IsSynchronized() && Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
				{
					isNeedShowFriends = true;
				}
			});

		UIEventListener.Get(btnBuy).onPress += OnBuyClick;
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
	}

	void OnLandscapeOrientation (object sender, EventArgs e)
	{
		if(!isNeedShowFriends)
		{
			return;
		}
		friendsPanelPortrait.SetActive(false);
		friendsPanelLandscape.SetActive(true);
	}

	void OnPortraitOrientation (object sender, EventArgs e)
	{
		if (!isNeedShowFriends)
		{
			return;
		}
		friendsPanelPortrait.SetActive(true);
		friendsPanelLandscape.SetActive(false);
	}

	protected void OnCloseClick (GameObject btn, bool isPressed)
	{
		if (isPressed)
			Close(false, true);
	}

	protected void OnBuyClick (GameObject btn, bool isPressed)
	{
		if (isPressed) {

		}
	}

	/// <summary>
	/// Unsubscribes from the orientation controller so its events no longer call into this
	/// destroyed window.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		orientation.ToLandscapeEvent -= OnLandscapeOrientation;
		orientation.ToPortraitEvent -= OnPortraitOrientation;
	}
}
