/*
 * Extends the info window with reward icons. Load sets the localized title and text, then parses
 * the reward JSON from Controls into drops. It shows the money icon for money items and up to two
 * boost icons for boost items. If parsing throws, the error is logged and no icons are turned on.
 */
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class AppUpdateRewardWindowController : InfoWindowController
{
	[SerializeField]
	private GameObject moneyIcon;

	[SerializeField]
	private UISprite boost1Icon;
	
	[SerializeField]
	private UISprite boost2Icon;

	public void Load(Action callback)
	{
		string title = LocaleManager.instance.GetItem("update_app_reward_window_title");
		string description = LocaleManager.instance.GetItem("update_app_reward_window_description");
		Load(title, description, callback);
		ActivateIcons();
	}

	private void ActivateIcons()
	{
		Drops rewardDrops = GetRewardDrops();
		if (rewardDrops == null)
		{
			return;
		}
		for (int i = 0; i < rewardDrops.items.Count; i++)
		{
			if (rewardDrops.items[i] is MoneyDropItem)
			{
				moneyIcon.SetActive(true);
			}
			else if (rewardDrops.items[i] is BoostDropItem)
			{
				// The first boost uses boost1Icon. Once that icon is active, every later boost is
				// written to boost2Icon, so a third boost replaces the second one's sprite.
				ActivateBoostIcon((!boost1Icon.gameObject.activeSelf) ? boost1Icon : boost2Icon, rewardDrops.items[i] as BoostDropItem);
			}
		}
	}

	private Drops GetRewardDrops()
	{
		try
		{
			JToken jToken = JToken.Parse(Controls.instance.appUpdateReward);
			return new Drops(jToken);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
		return null;
	}

	private void ActivateBoostIcon(UISprite icon, BoostDropItem dropItem)
	{
		icon.spriteName = BoostLibrary.instance.GetItem(dropItem.libItem).GetSpriteName();
		icon.gameObject.SetActive(true);
	}
}
