using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The zones: groups of levels, in id order. A zone in design is not open to players yet.
/// </summary>
[Serializable]
public class ZoneLibrary : BaseLibrary
{
    [SerializeField]
    public List<ZoneLibItem> items = new List<ZoneLibItem>();

    public static ZoneLibrary instance { get; private set; }

    public override void Init()
    {
        Init<ZoneLibItem>(items);
        items.Sort((a, b) => a.id - b.id);
        instance = this;
    }

    public ZoneLibItem GetItem(int id)
    {
        return (ZoneLibItem)GetBaseItem(id);
    }

    /// <summary>
    /// The zone that holds the level, or null.
    /// </summary>
    public ZoneLibItem GetByLevel(int levelId)
    {
        return items.Find(zone => zone.HasLevel(levelId));
    }

    /// <summary>
    /// The zone before this one in id order; null for the first zone or a null zone.
    /// </summary>
    public ZoneLibItem GetPrevZone(ZoneLibItem zone)
    {
        if (zone == null)
        {
            return null;
        }
        return items.FindLast(item => item.id < zone.id);
    }

    /// <summary>
    /// The last zone, in id order, that is not in design.
    /// </summary>
    public ZoneLibItem GetLastAvailableZone()
    {
        return items.FindLast(item => !item.isDesign);
    }

    public bool IsZoneInDesign(int zoneId)
    {
        ZoneLibItem zone = GetItem(zoneId);
        return zone == null || zone.isDesign;
    }
}

[Serializable]
public class ZoneLibItem : BaseLibItem
{
    [SerializeField]
    public List<int> levels = new List<int>();

    [SerializeField]
    public bool isAdvertasing;

    [SerializeField]
    public bool isDesign;

    [SerializeField]
    public string googleAchievement;

    public bool HasLevel(int levelId)
    {
        return levels.Contains(levelId);
    }

    public int FirstLevel
    {
        get { return levels[0]; }
    }

    public int LastLevel
    {
        get { return levels[levels.Count - 1]; }
    }

    /// <summary>
    /// The highest id among the zone's usual levels, or -1 when it has none.
    /// </summary>
    public int GetMaxUsualLevelId()
    {
        int maxId = -1;
        foreach (int levelId in levels)
        {
            LevelLibItem level = LevelLibrary.instance.GetItem(levelId);
            if (level != null && level.isUsualType && levelId > maxId)
            {
                maxId = levelId;
            }
        }
        return maxId;
    }
}
