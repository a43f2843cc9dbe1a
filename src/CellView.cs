/*
 * Places a cell's view on the board grid by its row and column, then keeps its sprite in step with
 * the cell's state by rebuilding the sprite name every frame in LateUpdate. Load must run first:
 * until a cell is set, UpdateSprite leaves the sprite alone.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Shows one cell of the board, named after its place ("cell_ROW_COL"): its sprite names the
/// elements on it ("cell_shell30_fetter", ...), so a hit on them shows at once. A tap on it goes to
/// the play panel.
/// </summary>
public class CellView : MonoBehaviour
{
    public CellData cell;

    private tk2dSprite icon;

    public void Load(CellData cell)
    {
        this.cell = cell;
        name = "cell_" + cell.row + "_" + cell.col;
        // Columns run to the right and rows run downward (negative y). For example, row 2, col 3
        // sits at (3 * CELL_WIDTH, -2 * CELL_HEIGHT), with z at 1.
        transform.localPosition = new Vector3(cell.col * PlayPanel.CELL_WIDTH, -cell.row * PlayPanel.CELL_HEIGHT, 1f);
        transform.localScale = Vector3.one * PlayPanel.PlayPanelScale;
        gameObject.SetActive(true);
        UpdateSprite();
    }

    private void LateUpdate()
    {
        UpdateSprite();
    }

    public void UpdateSprite()
    {
        if (cell == null)
        {
            return;
        }
        // The sprite component is looked up once and cached. An object without one never changes
        // its sprite.
        if (icon == null)
        {
            icon = GetComponent<tk2dSprite>();
        }
        if (icon != null)
        {
            icon.SetSprite(GetSpriteName());
        }
    }

    private string GetSpriteName()
    {
        // Parts are appended in a fixed order, so the same state always gives the same name. For
        // example, a shell 30 of colour 2 with a fetter gives "cell_shell30c2_fetter". A shell
        // with no colour gets no "c" part.
        StringBuilder sb = new StringBuilder("cell");
        if (cell.hasGenerator) sb.Append("_generator");
        if (cell.hasFloor) sb.Append("_floor");
        if (cell.shell != null) sb.Append("_shell" + cell.shell.id + (cell.shellColor != null ? "c" + cell.shellColor.id : string.Empty));
        if (cell.block != null) sb.Append("_block" + cell.block.id);
        if (cell.chest != null) sb.Append("_chest" + cell.chest.id);
        if (cell.dirt != null) sb.Append("_dirt" + cell.dirt.id);
        if (cell.hasFetter) sb.Append("_fetter");
        if (cell.hasWhirl) sb.Append("_whirl");
        if (cell.hasQuicksand) sb.Append("_sand");
        if (cell.hasSandGenerator) sb.Append("_sandgen");
        if (cell.hasTornado) sb.Append("_tornado");
        if (cell.hasChameleon) sb.Append("_chameleon");
        // A portal adds its direction and its id, e.g. "_portalin1" or "_portalout1".
        if (cell.hasPortal) sb.Append(cell.hasPortalInput ? "_portalin" + cell.portalID : "_portalout" + cell.portalID);
        if (cell.hasPortalColorConverter) sb.Append("_converter");
        if (cell.hasRuneReceiver) sb.Append("_receiver");
        if (cell.hasHungryCatPosition) sb.Append("_cat");
        // Ivy and a mechanics body both add the same "_ivy" part, so they look alike.
        if (cell.hasIvy || cell.isMechanicsBody) sb.Append("_ivy");
        return sb.ToString();
    }

    private void OnClick()
    {
        if (cell != null && PlayPanel.instance != null)
        {
            PlayPanel.instance.OnCellClick(cell);
        }
    }
}
