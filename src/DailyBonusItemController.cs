/*
 * Fills one daily bonus cell from the library entry for a given day. It sets a title with the day
 * number, picks an icon and count from the entry's drops, and uses a highlighted look when that
 * day equals the user's current bonus grade.
 */
using UnityEngine;

public class DailyBonusItemController : MonoBehaviour
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel dayTitle;

	[SerializeField]
	private UISprite icon;

	[SerializeField]
	private UISprite background;

	[SerializeField]
	private UILabel countTitle;

	/// <summary>
	/// Set by SetTitle and read by SetToday, so SetTitle must run first.
	/// </summary>
	int day;

	public void SetAllDataByDay(int currentDay)
	{
		DailyBonusLibItem data = DailyBonusLibrary.instance.GetItemByDay(currentDay);

		string sprite = GetSpriteName(data);

		SetTitle(currentDay);
		SetSprite(sprite);

		int currencyCount = data.drops.GetCurrency2Count();

		// Currency takes priority over boosts: an entry with 5 currency and a boost shows x5. With
		// no currency the first boost's count shows, and with neither the cell shows x0.
		if (currencyCount > 0)
		{
			SetCount(currencyCount);
		}
		else
		{
			int boostCount = data.drops.GetBoostItems().Count > 0 ? data.drops.GetBoostItems()[0].count : 0;

			SetCount(boostCount);
		}

		if (currentDay == UserData.instance.dailyBonusGrade)
		{
			SetToday();
		}
	}

	/// <summary>
	/// Uses the same priority as the count: the bank icon for currency, otherwise a sprite picked
	/// by the first boost's library id. Unmatched ids or no drops give an empty name.
	/// </summary>
	private string GetSpriteName(DailyBonusLibItem data)
	{
		Drops drops = data.drops;

		if (drops.GetCurrency2Count() > 0)
		{
			return "ico_bank_86x86";
		}

		if (drops.GetBoostItems().Count > 0)
		{
			var items = drops.GetBoostItems();

			BoostLibItem item = BoostLibrary.instance.GetItem(items[0].libItem);

			switch (item.id)
			{
				case (1):
					return "item_04_256x256";
				case (6):
					return "item_07_256x256";
				case (7):
					return "item_09_256x256";
				case (8):
					return "item_08_256x256";
				case (9):
					return "item_03_256x256";
				case (10):
					return "item_06_256x256";
				case (11):
					return "item_10_256x256";
				default:
					return string.Empty;
			}
		}

		return string.Empty;
	}

	private void SetTitle(int currentDay)
	{
		title.text = LocaleManager.instance.GetItem("window-daily-bonus-day") + currentDay;

		day = currentDay;
	}

	private void SetSprite(string sprite)
	{
		icon.spriteName = sprite;
	}

	private void SetCount(int count)
	{
		countTitle.text = "x" + count;
	}

	private void SetToday()
	{
		title.text = string.Empty;
		dayTitle.text = LocaleManager.instance.GetItem("window-daily-bonus-today");
		// Day 5 gets its own background sprite and a width of 130; every today cell gets height
		// 180.
		if(day == 5)
		{
			background.spriteName = "daily_03_01";
			background.width = 130;
		}
		else
		{
			background.spriteName = "daily_03";
		}
		background.height = 180;
	}

	private void SetTomorrow()
	{
		title.text = string.Empty;
		dayTitle.text = LocaleManager.instance.GetItem("window-daily-bonus-tomorrow");
	}
}
