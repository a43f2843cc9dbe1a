/*
 * Registers purchasable market items and selects among them for the market screen, boost offers
 * and life purchases. Init registers the items, publishes the static instance and fills a fixed
 * list of excluded item ids, which GetForMarket and GetLivePurchase skip. Each finder scans items
 * in list order and returns the first match, or null. MarketLibItem also maps its id to a sprite
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class MarketLibrary : BaseLibrary
{
    #region Serializable fields

    [SerializeField]
    public List<MarketLibItem> items = new List<MarketLibItem>();

    #endregion

    #region Properties

    public static MarketLibrary instance { get; private set; }

    #endregion

    #region Fields (private)

    List<int> _itemsThatIDontWantToSeeInTheMarket = new List<int>();

    #endregion

    #region Methods

    public override void Init()
    {
        Init<MarketLibItem>(this.items);

        instance = this;

        // The excluded ids are fixed here rather than read from item data.
        _itemsThatIDontWantToSeeInTheMarket.Add(11);
        _itemsThatIDontWantToSeeInTheMarket.Add(19);
        _itemsThatIDontWantToSeeInTheMarket.Add(20);
        _itemsThatIDontWantToSeeInTheMarket.Add(52);
    }

    public MarketLibItem GetItem(int id)
    {
        return (MarketLibItem)GetBaseItem(id);   
    }

    /// <summary>
    /// Builds a fresh list in items order. An item is included only if its id is not excluded,
    /// showInMarket is true and the player holds none of the buffs it drops. An item with no buff
    /// drops passes the buff check.
    /// </summary>
    public List<MarketLibItem> GetForMarket()
    {
        List<MarketLibItem> list = new List<MarketLibItem>();
        foreach(var item in items)
        {
            if(_itemsThatIDontWantToSeeInTheMarket.Contains(item.id)) continue;

            if(item.showInMarket) 
            {  
                bool include = true;
                foreach(BuffDropItem buff in item.drops.GetBuffItems())
                {
                    // Owning any of the item's buffs keeps it out of the market.
                    include = include && !UserData.instance.buffs.ContainsKey(buff.id);
                }
                if(include) list.Add(item);
            }

        }
        return list;
    }

    /// <summary>
    /// Considers only items with at most one boost drop; an item with no boost drops never matches
    /// because the inner loop is empty. Returns the first item whose single boost matches boostID
    /// and whose showOutsideMarket is true.
    /// </summary>
    public MarketLibItem GetItemByBoost(int boostID)
    {
        foreach(MarketLibItem item in items)
        {
            List<BoostDropItem> drops = item.drops.GetBoostItems();
            if(drops.Count > 1) continue;

            foreach(BoostDropItem drop in drops)
            {
                if(boostID == drop.libItem && item.showOutsideMarket) return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same single-boost filter as GetItemByBoost, but also skips ids below 57 and does
    /// not check showOutsideMarket.
    /// </summary>
    public MarketLibItem GetSmartBoostItemByBoost(int boostID)
    {
        foreach(MarketLibItem item in items)
        {
            List<BoostDropItem> drops = item.drops.GetBoostItems();
            if(drops.Count > 1 || item.id < 57) continue;

            foreach(BoostDropItem drop in drops)
            {
                if(boostID == drop.libItem) return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches the life count exactly: an item dropping 5 lives is returned only for lifeCount 5.
    /// Excluded ids are skipped, as in GetForMarket.
    /// </summary>
    public MarketLibItem GetLivePurchase(int lifeCount)
    {
        foreach(MarketLibItem item in items)
        {
            if(_itemsThatIDontWantToSeeInTheMarket.Contains(item.id)) continue;

            LifeDropItem drop = item.drops.GetLivesItem();

            if(drop != null && drop.count == lifeCount) return item;
        }
        return null;
    }

    #endregion
}

[Serializable]
public class MarketLibItem : BaseLibItem
{
    /// <summary>
    /// showInMarket gates GetForMarket, and showOutsideMarket gates GetItemByBoost.
    /// </summary>
    [SerializeField]
    public bool showInMarket;

    [SerializeField]
    public bool showOutsideMarket;

    [SerializeField]
    public string description;

    [SerializeField]
    public Price price;

    [SerializeField]
    public Drops drops;

    [SerializeField]
    public Needs needs;

    [SerializeField]
    public int marketOrder;

    [SerializeField]
    public int smartBoostPrice;

    [SerializeField]
    public int smartBoostPriceMobile;

    [SerializeField]
    public int smartBoostPakePriceMobile;

    #region Methods

    /// <summary>
    /// Maps item ids to sprite names, and several ids share a sprite. Any id not listed, such as 10
    /// or 14, returns an empty string.
    /// </summary>
    public string GetSpriteName()
    {
        string iconName = string.Empty;
        switch(this.id)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
                iconName = "item_11_256x256";
                break;
            case 9:
                iconName = "item_11_256x256";
                break;
            case 12:
                iconName = "item_14_256x256";
                break;
            case 13:
                iconName = "item_15_256x256";
                break;
            case 15:
                iconName = "item_17_256x256";
                break;
            case 16:
                iconName = "item_03_256x256";
                break;
            case 17:
                iconName = "item_02_256x256";
                break;
            case 18:
                iconName = "item_09_256x256";
                break;
            case 19:
                iconName = "item_04_256x256";
                break;
            case 20:
                iconName = "item_08_256x256";
                break;
            case 21:
                iconName = "item_10_256x256";
                break;
            case 22:
                iconName = "item_07_256x256";
                break;
            case 23:
                iconName = "item_06_256x256";
                break;
            case 24:
                iconName = "item_05_256x256";
                break;
            case 28:
                iconName = "item_02_256x256";
                break;
            case 29:
                iconName = "item_03_256x256";
                break;
            case 32:
                iconName = "item_19_256x256";
                break;
            case 44:
                iconName = "item_02_256x256";
                break;
            case 45:
                iconName = "item_23_256x256";
                break;
            case 46:
                iconName = "item_04_256x256";
                break;
            case 47:
                iconName = "item_08_256x256";
                break;
            case 52:
                iconName = "item_27_256x256";
                break;
            case 53:
                iconName = "item_28_256x256";
                break;
            case 56:
                iconName = "item_31_256x256";
                break;
        }
        return iconName;
    }

    #endregion
}
