using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The elements a board cell can hold (shells, blocks, dirt, chests, fetters, ...). Which ids are
/// shells, blocks and so on comes from Controls.
/// </summary>
[Serializable]
public class CellElementLibrary : BaseLibrary
{
    public static int ID_FETTER = 6;
    public static int ID_SNITCH = 40;

    [SerializeField]
    public List<CellElementLibItem> items = new List<CellElementLibItem>();

    public static CellElementLibrary instance { get; private set; }

    public override void Init()
    {
        Init<CellElementLibItem>(items);
        instance = this;
    }

    public CellElementLibItem GetItem(int id)
    {
        return (CellElementLibItem)GetBaseItem(id);
    }

    public int fetterItem
    {
        get { return ID_FETTER; }
    }

    public int snitchItem
    {
        get { return ID_SNITCH; }
    }

    /// <summary>
    /// The shells that take a colour.
    /// </summary>
    public List<CellElementLibItem> colorShellItems
    {
        get { return items.FindAll(item => item.isColored); }
    }
}
