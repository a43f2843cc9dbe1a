using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Targetings of the special offer: the first one whose needs the player meets picks the offer
/// (the bank item with that targetId).
/// </summary>
[Serializable]
public class TargetLibrary : BaseLibrary
{
    [SerializeField]
    public List<TargetLibItem> items = new List<TargetLibItem>();

    public static TargetLibrary instance { get; private set; }

    public override void Init()
    {
        Init<TargetLibItem>(items);
        instance = this;
    }

    public bool IsAnySaleAvailable()
    {
        return items.Count > 0;
    }

    /// <summary>
    /// 0 when no targeting fits the player.
    /// </summary>
    public int FindTargetId()
    {
        TargetLibItem target = items.Find(item => item.needs.TestIsPlayerMeets(UserData.instance));
        return target != null ? target.id : 0;
    }
}

[Serializable]
public class TargetLibItem : BaseLibItem
{
    [SerializeField]
    public Needs needs;
}
