using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset bundles that hold the maps' art, by map.
/// </summary>
[Serializable]
public class BundleLibrary : BaseLibrary
{
    [SerializeField]
    public List<BundleLibItem> items = new List<BundleLibItem>();

    public static BundleLibrary instance { get; private set; }

    public override void Init()
    {
        Init<BundleLibItem>(items);
        instance = this;
    }

    /// <summary>
    /// Null when no bundle is for that map.
    /// </summary>
    public BundleLibItem GetItemByMap(int mapId)
    {
        return items.Find(item => item.globalMapID == mapId);
    }

    /// <summary>
    /// The map's bundle, or the last bundle when the map has none.
    /// </summary>
    public BundleLibItem GetItemByMapOrLast(int mapId)
    {
        BundleLibItem item = GetItemByMap(mapId);
        return item != null || items.Count == 0 ? item : items[items.Count - 1];
    }
}

[Serializable]
public class BundleLibItem : BaseLibItem
{
    [SerializeField]
    public int globalMapID;

    [SerializeField]
    public string url;
}
