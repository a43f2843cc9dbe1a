/*
 * Counts progress toward one goal. GoalCount is built up through IncreaseGoalCounts, while
 * CollectedCount is set or incremented, and each change to it reports the new value to
 * onCollectedCountChange. The goal is done once collected reaches goal, so a goal of zero is done
 * immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MechanicsConditionData
{
	public Action<int> onCollectedCountChange;

	public MechanicsConditionData()
	{
		
	}

	public virtual int GoalCount { get; private set; }
		
	public int CollectedCount { get; private set; }

	public void SetCollectedCounts(int value)
	{
		CollectedCount = value;

		if (onCollectedCountChange != null)
		{
			onCollectedCountChange(CollectedCount);
		}
	}
	
	public void IncreaseCollectedCounts()
	{
		CollectedCount++;

		if (onCollectedCountChange != null)
		{
			onCollectedCountChange(CollectedCount);
		}
	}

	public void IncreaseGoalCounts(int value = 1)
	{
		GoalCount += value;
	}
	
	public bool TestGoalDone()
	{
		return CollectedCount >= GoalCount;
	}
}
