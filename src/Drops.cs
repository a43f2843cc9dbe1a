/*
 * Turns a JSON list of rewards into typed drop items and answers queries on them: the items of one
 * kind, the total soft money, and an icon name for showing the reward. Each item gives its own
 * icon through an override, and items keep the order the source gave.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// What a player gets: money, boosts, buffs and lives. Built from a list of
/// {"type": "money"|"boost"|"buff"|"life", "id", "count"} entries; an unknown type is skipped.
/// </summary>
[Serializable]
public class Drops
{
    [SerializeField]
    public List<BaseDropItem> items = new List<BaseDropItem>();

    public Drops(JToken source = null)
    {
        // A null source leaves the item list empty rather than failing.
        if (source == null)
        {
            return;
        }
        foreach (JToken item in source)
        {
            BaseDropItem drop = BaseDropItem.Create(item);
            if (drop != null)
            {
                items.Add(drop);
            }
        }
    }

    public List<BoostDropItem> GetBoostItems()
    {
        // Filters by runtime type, then casts. The result is a new list in source order.
        return items.FindAll(item => item is BoostDropItem).ConvertAll(item => (BoostDropItem)item);
    }

    public List<BuffDropItem> GetBuffItems()
    {
        return items.FindAll(item => item is BuffDropItem).ConvertAll(item => (BuffDropItem)item);
    }

    /// <summary>
    /// Null when the drops hold no lives.
    /// </summary>
    public LifeDropItem GetLivesItem()
    {
        return (LifeDropItem)items.Find(item => item is LifeDropItem);
    }

    /// <summary>
    /// Counts only money items of the first currency in CurrencyLibrary.CURRENCY. For example,
    /// money drops of 50 and 25 give 75. Create gives every money item that currency.
    /// </summary>
    public int GetCurrency2Count()
    {
        int count = 0;
        foreach (BaseDropItem item in items)
        {
            MoneyDropItem money = item as MoneyDropItem;
            if (money != null && money.currency == CurrencyLibrary.CURRENCY[0])
            {
                count += money.count;
            }
        }
        return count;
    }

    /// <summary>
    /// The icon of the first drop, or defaultIcon when there is none.
    /// </summary>
    public string GetIcon(string defaultIcon = "")
    {
        return items.Count > 0 ? items[0].icon : defaultIcon;
    }
}

[Serializable]
public class BaseDropItem
{
    [SerializeField]
    public int count;

    public virtual string icon
    {
        get { return string.Empty; }
    }

    public static BaseDropItem Create(JToken source)
    {
        // A missing count becomes 1 and a missing id becomes 0, so {"type": "life"} gives one
        // life.
        int count = source["count"] != null ? (int)source["count"] : 1;
        int id = source["id"] != null ? (int)source["id"] : 0;
        // An unknown or missing type returns null, and the constructor skips it.
        switch ((string)source["type"])
        {
            case "money":
                // Money ignores the id and always takes the first currency.
                return new MoneyDropItem { currency = CurrencyLibrary.CURRENCY[0], count = count };
            case "boost":
                return new BoostDropItem { libItem = id, count = count };
            case "buff":
                return new BuffDropItem { id = id, count = count };
            case "life":
                return new LifeDropItem { count = count };
        }
        return null;
    }
}

[Serializable]
public class MoneyDropItem : BaseDropItem
{
    [SerializeField]
    public string currency;

    public override string icon
    {
        get { return "ico_" + currency + "_75x75"; }
    }
}

/// <summary>
/// libItem is the boost's id in BoostLibrary.
/// </summary>
[Serializable]
public class BoostDropItem : BaseDropItem
{
    [SerializeField]
    public int libItem;

    public override string icon
    {
        // Takes the boost's sprite name and swaps its 256x256 size for 75x75.
        get { return BoostLibrary.instance.GetItem(libItem).GetSpriteName().Replace("256x256", "75x75"); }
    }
}

[Serializable]
public class BuffDropItem : BaseDropItem
{
    [SerializeField]
    public int id;

    public override string icon
    {
        get { return "ico_buff_" + id + "_75x75"; }
    }
}

[Serializable]
public class LifeDropItem : BaseDropItem
{
    public override string icon
    {
        get { return "ico_life_75x75"; }
    }
}
