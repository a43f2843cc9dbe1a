/*
 * Keeps a serialized list of goal items, each with its drops. Init hands the list to the base
 * library and publishes the static instance, so lookups by id should wait until Init has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rewards for the player's goals, such as the bulbulyator tasks.
/// </summary>
[Serializable]
public class GoalLibrary : BaseLibrary
{
    [SerializeField]
    public List<GoalLibItem> items = new List<GoalLibItem>();

    public static GoalLibrary instance { get; private set; }

    public override void Init()
    {
        Init<GoalLibItem>(items);
        // The instance is set only after the items are handed to the base library, so code that
        // reaches the library through it finds the items already registered.
        instance = this;
    }

    public GoalLibItem GetItem(int id)
    {
        return (GoalLibItem)GetBaseItem(id);
    }
}

[Serializable]
public class GoalLibItem : BaseLibItem
{
    [SerializeField]
    public Drops drops;
}
