using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cells' layer of the play panel: one CellView a board cell (holes get none), under its
/// "CellLayer" child, found by cell.
/// </summary>
public class CellsLayer : MonoBehaviour
{
    [SerializeField]
    private GameObject cellView = null;

    public Dictionary<CellData, CellView> cellViews = new Dictionary<CellData, CellView>();

    public void Create(LevelData level)
    {
        Clear();
        Transform layer = transform.Find("CellLayer");
        foreach (CellData cell in level.cells.list)
        {
            if (!cell.enabled && !cell.hasHungryCatPosition)
            {
                continue;
            }
            GameObject view = GameObject.Instantiate(cellView);
            view.transform.parent = layer;
            CellView cellViewComponent = view.GetComponent<CellView>();
            cellViewComponent.Load(cell);
            cellViews.Add(cell, cellViewComponent);
        }
    }

    public void Clear()
    {
        foreach (CellView view in cellViews.Values)
        {
            Destroy(view.gameObject);
        }
        cellViews.Clear();
    }
}
