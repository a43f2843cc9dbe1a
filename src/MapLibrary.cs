/*
 * Registers map items and offers lookups by id, display order and zone. Init indexes by order only
 * the non-advertising maps of world 1, and a later map with the same order replaces an earlier
 * one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class MapLibrary : BaseLibrary
{
    #region Serializable fields

    [SerializeField]
    public List<MapLibItem> items = new List<MapLibItem>(); 

    #endregion

    #region Properties

    public static MapLibrary instance { get; private set; }

    #endregion

    private Dictionary<int, MapLibItem> mapByOrder = new Dictionary<int, MapLibItem>();

    #region Methods

    public override void Init()
    {
        Init<MapLibItem>(this.items);

        instance = this;
        foreach (var item in items)
        {
            if (item.type != MapLibItem.TYPE_ADV && item.worldID == 1)
            {
                mapByOrder[item.order] = item;
            }
        }
    }

    /// <summary>
    /// Falls back to the nearest lower id that exists: with only maps 1 to 5, id 8 returns map 5.
    /// When nothing from id down to 1 exists, it returns whatever the base lookup gives for id 1.
    /// </summary>
    public MapLibItem GetItem(int id)
    {
        if(GetBaseItem(id) != null) return (MapLibItem)GetBaseItem(id);
        for(int i=id; i>0; i--)
        {
            if(GetBaseItem(i) != null) return (MapLibItem)GetBaseItem(i);
        }
        return (MapLibItem)GetBaseItem(1);
    }

    /// <summary>
    /// Unlike GetItem, there is no fallback: a missing id gives null.
    /// </summary>
    public MapLibItem GetItemRaw(int id)
    {
        if(GetBaseItem(id) != null) return (MapLibItem)GetBaseItem(id);
        return null;
    }

    public MapLibItem GetItemWithMaxOrderId() 
    {
        return mapByOrder[GetMaxOrderId()];
    }

    /// <summary>
    /// Enumerable.Max throws on an empty key set, so at least one non-advertising world-1 map must
    /// be registered.
    /// </summary>
    public int GetMaxOrderId()
    {
        return mapByOrder.Keys.Max();
    }

    public MapLibItem GetByOrder(int order) 
    {
        if(mapByOrder.ContainsKey(order)) return mapByOrder[order];
        return null;
    }

    /// <summary>
    /// Returns the first map in items order whose zone list contains zoneID.
    /// </summary>
    public MapLibItem GetByZone(int zoneID) {
        foreach(var map in items)
        {
            foreach(int item in map.zones) {
                if(item == zoneID) return map;
            }
        }
        return null;
    }

    #endregion
}


[Serializable]
public class MapLibItem : BaseLibItem
{
    #region Constants

    public static string TYPE_USUAL = "usual";
    public static string TYPE_ADV = "advertising";

    #endregion

    #region Serializable fields

    [SerializeField]
    public int order;

    [SerializeField]
    public string type;

    [SerializeField]
    public int worldID;

    [SerializeField]
    public List<int> zones;

    #endregion

    #region Properties

    /// <summary>
    /// Uses the largest zone id in zones; an empty list passes 0 to ZoneLibrary.GetItem.
    /// </summary>
    public ZoneLibItem LastZone
    {
        get 
        {
            int maxId = 0;
            foreach(int item in this.zones) {
                if(item > maxId) maxId = item;
            }
            return ZoneLibrary.instance.GetItem(maxId);
        }
    }

    #endregion
}
