/*
 * Fills a view's first five bonus items with days 1 to 5, so the list needs at least five entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusWindowView: MonoBehaviour
{
	[SerializeField] private List<DailyBonusItemController> bonusItemsList;

	public void SetBonusItems()
	{	for (int day = 1; day <= 5; ++day)
		{	bonusItemsList[day-1].SetAllDataByDay(day);
		}
	}
}
