/*
 * Reads level ids from the JSON source into a list, then checks each one against the player's
 * statistics; isEmpty reports a list with no ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Needs every level listed in "levels" completed. A missing list needs nothing.
/// </summary>
[Serializable]
public class LevelCompleteListNeedItem : BaseNeedItem
{
    [SerializeField]
    public List<int> items = new List<int>();

    public LevelCompleteListNeedItem(JToken source) : base(source)
    {
        if (source["levels"] != null)
        {
            foreach (JToken level in source["levels"])
            {
                // Duplicate ids are kept and only repeat the same check.
                items.Add((int)level);
            }
        }
    }

    public override bool TestPlayerMeets(UserData userData)
    {
        // A level counts as completed when its statistics are not null; TrueForAll returns true on
        // an empty list.
        return items.TrueForAll(level => userData.levelStatistics.GetStatistics(level) != null);
    }

    public override bool isEmpty
    {
        get { return items.Count == 0; }
    }
}
