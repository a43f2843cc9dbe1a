using UnityEngine;

/// <summary>
/// A sand generator on a cell of the play panel: the sand spreads from it (and from the sand on
/// the board) each turn the sand is not hit.
/// </summary>
public class SandGenerator : MonoBehaviour
{
    public CellData cell { get; private set; }

    public void Load(CellData cell)
    {
        this.cell = cell;
        cell.hasSandGenerator = true;
    }
}
