using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A snapshot of one cell's state: its place, so the cell can be found again in the matrix, and
/// what the game changes on it while playing (elements, covers, flags).
/// </summary>
public class CellDataSaver
{
    public int row;
    public int col;

    public bool enabled;
    public bool canHaveGem;
    public List<int> elements;
    public CellElementLibItem block;
    public CellElementLibItem shell;
    public CellElementLibItem dirt;
    public CellElementLibItem chest;
    public ColorLibItem shellColor;
    public bool hasFetter;
    public bool hasWhirl;
    public bool hasIvy;
    public bool hasQuicksand;
    public bool hasTornado;
    public bool isMechanicsBody;
    public bool isUntouchable;
    public MonoBehaviour mechanics;

    public CellDataSaver(CellData cell)
    {
        this.row = cell.row;
        this.col = cell.col;
        this.enabled = cell.enabled;
        this.canHaveGem = cell.canHaveGem;
        this.elements = new List<int>(cell.elements);
        this.block = cell.block;
        this.shell = cell.shell;
        this.dirt = cell.dirt;
        this.chest = cell.chest;
        this.shellColor = cell.shellColor;
        this.hasFetter = cell.hasFetter;
        this.hasWhirl = cell.hasWhirl;
        this.hasIvy = cell.hasIvy;
        this.hasQuicksand = cell.hasQuicksand;
        this.hasTornado = cell.hasTornado;
        this.isMechanicsBody = cell.isMechanicsBody;
        this.isUntouchable = cell.isUntouchable;
        this.mechanics = cell.mechanics;
    }
}
