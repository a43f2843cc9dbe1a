using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily bonus by day of the run of days (1 to 5).
/// </summary>
[Serializable]
public class DailyBonusLibrary : BaseLibrary
{
    [SerializeField]
    public List<DailyBonusLibItem> items = new List<DailyBonusLibItem>();

    public static DailyBonusLibrary instance { get; private set; }

    public override void Init()
    {
        Init<DailyBonusLibItem>(items);
        instance = this;
    }

    /// <summary>
    /// Null for a day the library has no bonus for.
    /// </summary>
    public DailyBonusLibItem GetItemByDay(int day)
    {
        return items.Find(item => item.day == day);
    }
}

[Serializable]
public class DailyBonusLibItem : BaseLibItem
{
    [SerializeField]
    public int day;

    [SerializeField]
    public Drops drops;
}
