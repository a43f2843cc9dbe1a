/*
 * Lays out pooled list items in a grid of columnCount columns, each cellWidth wide, with the base
 * class's cellHeight per row.
 */
using UnityEngine;


public class TabFriendsInfiniteListPopulator : InfiniteListPopulator
{
    [SerializeField] private float cellWidth;
    private int columnCount;

    public void SetColumnCount(int count)
    {
        columnCount = count;
    }

    protected override Vector3 CalculateItemPosition(Transform item, int itemPoolNumber)
    {
        return new Vector3(CalculateColumnNumber(itemPoolNumber) * cellWidth + cellWidth / 2,
            CalculateLineNumber(itemPoolNumber) * cellHeight - cellHeight / 2, item.localPosition.z);
    }

    protected override Vector3 CalculatePoolBoundPosition()
    {
        return columnCount == 0 ? Vector3.zero : new Vector3(0, poolSize / columnCount * cellHeight, 0);
    }

    private int CalculateColumnNumber(int itemPoolNumber)
    {
        // The index modulo the column count: index 5 with 2 columns gives 1.
        return columnCount == 0 ? 0 : itemPoolNumber % columnCount;
    }

    private int CalculateLineNumber(int itemPoolNumber)
    {
        return columnCount == 0 ? 0 : itemPoolNumber / columnCount;
    }
}
