using UnityEngine;

/// <summary>
/// A mouse on the board. It has no gem view of its own: this shows it over the cell its piece
/// stands in ("mouse_ROW_COL"), following it as it falls, until it is caught (a match next to it
/// or a blast), which counts for the mouse goal.
/// </summary>
public class MouseMechanics : MonoBehaviour
{
    private GemData gem;
    private GameObject view;

    public void Load(CellData cell)
    {
        this.gem = cell.gem;
        this.view = new GameObject("mouse");
        this.view.transform.parent = PlayPanel.instance.transform;
        this.view.AddComponent<tk2dSprite>().SetSprite("mouse");
        UpdateView();
    }

    private void Update()
    {
        if (gem == null)
        {
            return;
        }
        if (gem.cell == null)
        {
            // Caught: its piece left the board.
            gem = null;
            Destroy(view);
            Destroy(this);
            return;
        }
        UpdateView();
    }

    private void UpdateView()
    {
        CellData cell = gem.cell;
        view.name = "mouse_" + cell.row + "_" + cell.col;
        view.transform.localPosition = new Vector3(cell.col * PlayPanel.CELL_WIDTH, -cell.row * PlayPanel.CELL_HEIGHT, -2f);
    }
}
