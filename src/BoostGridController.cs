/*
 * Fills a reward panel with icons, two drops to each child grid starting at the second, and shows
 * an extra money amount either folded into the first money drop or as an icon of its own. The
 * child grids are looked up once and cached. Both Initialize overloads build icons only while the
 * icon list is empty, so a later call only repositions the grids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoostGridController : MonoBehaviour
{
    #region Fields
    [SerializeField]
    GameObject _gridItemPrefab;
    [SerializeField]
    GameObject _gridMoneyItemPrefab;
    [SerializeField]
    GameObject _gridLifeItemPrefab;

    private UIGrid[] _grid;
    private List<BoostIconController> _icons = new List<BoostIconController>();
    #endregion

    #region Methods
    public void Initialize(List<BoostDropItem> boosts)
    {
        SetGrid();
        if (_icons.Count <= 0)
        {
            for (int i = 0; i < boosts.Count; i ++)
            {
                // Index i/2+1 puts drops 0 and 1 in grid 1 and drops 2 and 3 in grid 2, so there
                // must be one more child grid than drop pairs.
                UIGrid grid = _grid[i / 2 + 1];

                var boost = BoostLibrary.instance.GetItem(boosts[i].libItem);

                _icons.Add(CreateIconWithSprite(grid.gameObject, boost.GetSpriteName(), boosts[i].count));
            }
        }

        _grid[0].Reposition();
        _grid[1].Reposition();
    }

    public void Initialize(List<BaseDropItem> drops, int moneyCount = 0)
    {
        SetGrid();
        if (_icons.Count <= 0)
        {
            int i = 0;
            // A null drop list counts as empty, so only the extra money, if any, is shown.
            for (int j = drops == null ? 0 : drops.Count; i < j; i++)
            {
                // Only the first four drops get icons, but i keeps counting past them for the
                // extra money icon below.
                if (i < 4)
                {
                    UIGrid grid = _grid[i / 2 + 1];

                    // A drop of a type other than the four below gets no icon, yet it still uses
                    // up its index and grid slot.
                    BaseDropItem item = drops[i];

                    if (item is MoneyDropItem)
                    {
                        MoneyDropItem moneyDropItem = item as MoneyDropItem;

                        // The extra money is added to the first money drop and then zeroed so it
                        // is not shown twice: a drop of 5 with moneyCount 3 shows 8.
                        _icons.Add(CreateIconWithCount(grid.gameObject, _gridMoneyItemPrefab, moneyDropItem.count + moneyCount));
                        moneyCount = 0;
                    }
                    else if (item is LifeDropItem)
                    {
                        LifeDropItem lifeDropItem = item as LifeDropItem;
                        _icons.Add(CreateIconWithCount(grid.gameObject, _gridLifeItemPrefab, lifeDropItem.count));
                    }
                    else if (item is BoostDropItem)
                    {
                        BoostDropItem boostItemDrop = item as BoostDropItem;

                        var boost = BoostLibrary.instance.GetItem(boostItemDrop.libItem);
                        _icons.Add(CreateIconWithSprite(grid.gameObject, boost.GetSpriteName(), boostItemDrop.count));
                    }
                    else if (item is BuffDropItem)
                    {
                        BuffDropItem buffItemDrop = item as BuffDropItem;
                        _icons.Add(CreateIconWithCount(grid.gameObject, _gridMoneyItemPrefab, buffItemDrop.count));
                    }
                }
            }


            // Uses the final i, capped at the four shown drops: with 3 drops the extra money icon
            // lands in grid 2 (3/2+1); with 4 or more it goes to grid 3.
            if (moneyCount != 0)
                _icons.Add(CreateIconWithCount(_grid[Math.Min(i, 4) / 2 + 1].gameObject, _gridMoneyItemPrefab, moneyCount));
        }

        _grid[0].Reposition();
        _grid[1].Reposition();
    }

    void SetGrid()
    {
        // GetComponentsInChildren also checks this object itself and skips inactive children by
        // default, so grid indices depend on which grids are active at the first call.
        if (_grid == null)
            _grid = GetComponentsInChildren<UIGrid>();
    }

    BoostIconController CreateIconWithCount(GameObject grid, GameObject gridItem, int count)
    {
        GameObject item = NGUITools.AddChild(grid, gridItem);
        item.name = _gridItemPrefab.name + " " + count;

        // The prefab must carry a BoostIconController; this overload passes only a count, with no
        // sprite name.
        BoostIconController itemController = item.GetComponent<BoostIconController>();
        itemController.Initialize(count);

        return itemController;
    }

    BoostIconController CreateIconWithSprite(GameObject grid, string spriteName, int count)
    {            
        GameObject item = NGUITools.AddChild(grid, _gridItemPrefab);
        item.name = _gridItemPrefab.name + " " + spriteName;

        BoostIconController itemController = item.GetComponent<BoostIconController>();
        itemController.Initialize(count, spriteName);

        return itemController;
    }
    #endregion
}
