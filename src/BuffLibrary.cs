/*
 * Indexes the buff items by id on Init and then sets itself as the static instance that GetItem
 * lookups go through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed buffs such as infinite lives; duration is in seconds.
/// </summary>
[Serializable]
public class BuffLibrary : BaseLibrary
{
    public static int ID_INFINITY_LIFE_ONE_HOUR = 1;

    [SerializeField]
    public List<BuffLibItem> items = new List<BuffLibItem>();

    public static BuffLibrary instance { get; private set; }

    public override void Init()
    {
        Init<BuffLibItem>(items);
        instance = this;
    }

    public BuffLibItem GetItem(int id)
    {
        // Casting null succeeds, so an unknown id gives null instead of throwing.
        return (BuffLibItem)GetBaseItem(id);
    }
}

[Serializable]
public class BuffLibItem : BaseLibItem
{
    [SerializeField]
    public int duration;
}
