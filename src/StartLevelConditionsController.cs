/*
 * Lays out the level's goals as a horizontal row centered on the goals container. CreateItems adds
 * an item loaded with a null condition first, then one item per condition. It expands each color
 * combo condition into one item per combo, with that combo's count. LoadConditions then places the
 * items left to right with 10 units between them and shifts the container left by half the total
 * width.
 */
using System.Collections.Generic;
using UnityEngine;

public class StartLevelConditionsController : MonoBehaviour
{
	[SerializeField]
	StartLevelWindowController windowController;
	[SerializeField]
	GameObject goalsContent;
	[SerializeField]
	GameObject conditionItemPrefab;

	void Start ()
	{
		LoadConditions();
	}

	private void LoadConditions ()
	{
		var items = CreateItems();

		float widthAccumulator = 0;
		foreach(var item in items)
		{
			// Example: widths 80 and 60 give positions 0 and 90 and a total of 160 including the
			// trailing gap, so the container shifts by -80.
			item.transform.localPosition = new Vector3(widthAccumulator, 0, 0);
			widthAccumulator += item.GetWidth() + 10;
		}
		goalsContent.transform.localPosition += new Vector3(-widthAccumulator * 0.5f, 0 ,0);
	}

	private List<StartLevelConditionItemController> CreateItems()
	{
		var resultItems = new List<StartLevelConditionItemController>();
		resultItems.Add( CreateCondition() );
		foreach(BaseLevelCondition condition in windowController.levelLib.conditions.allConditions)
		{
			if(condition is ColorComboLevelCondition)
			{
				foreach(ColorComboStruct str in (condition as ColorComboLevelCondition).comboCount.Keys)
				{
					resultItems.Add( CreateColorComboCondition(str, (condition as ColorComboLevelCondition).comboCount[str]) );
				}
			}
			else
			{
				resultItems.Add( CreateCondition(condition) );
			}
		}
		return resultItems;
	}

	private StartLevelConditionItemController CreateColorComboCondition(ColorComboStruct str, int count)
	{
		var condition = NGUITools.AddChild(goalsContent, conditionItemPrefab)
			.GetComponent<StartLevelConditionItemController>();
		condition.LoadColorCombo(ColorComboConditionItem.iconName(str), count);
		goalsContent.GetComponent<UIGrid>().Reposition();

		return condition;
	}

	private StartLevelConditionItemController CreateCondition(BaseLevelCondition condition = null)
	{
		var item = NGUITools.AddChild(goalsContent, conditionItemPrefab).GetComponent<StartLevelConditionItemController>();
		item.Load(condition, windowController.levelLib);
		goalsContent.GetComponent<UIGrid>().Reposition();

		return item;
	}
}
