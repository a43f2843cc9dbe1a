using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the board: its place, its eight neighbours, the gem it holds and the elements the
/// level puts on it (shells, blocks, dirt, chests, fetters, whirls, sand, portals, start positions
/// of special pieces, ...). A cell the level does not list is a hole: it stays disabled.
/// </summary>
public class CellData
{
    #region Element ids

    /// <summary>
    /// Ids of the cell elements with a fixed meaning. Shells, blocks, dirt and chests are found by
    /// the id lists in Controls instead, and the fetter and snitch ids come from CellElementLibrary.
    /// </summary>
    private const int ID_GENERATOR = 9;
    private const int ID_FLOOR = 15;
    private const int ID_RUNE_RECEIVER = 16;
    private const int ID_WHIRL = 17;
    private const int ID_QUICKSAND = 11;
    private const int ID_SAND_GENERATOR = 12;
    private const int ID_TORNADO = 13;
    private const int ID_CHAMELEON = 14;
    private const int ID_PORTAL_COLOR_CONVERTER = 18;
    private const int ID_HUNGRY_CAT_POSITION = 19;
    private const int ID_BUBBLE_START_POSITION = 22;
    private const int ID_BIRD_START_POSITION = 23;
    private const int ID_TIMER_BOMB_START_POSITION = 24;
    private const int ID_MOVABLE_GARBAGE_START_POSITION = 25;
    private const int ID_ANTILINE_GARBAGE_START_POSITION = 26;
    private const int ID_IVY = 20;
    private const int ID_MUST_BE_FILL_ON_START = 21;
    private const int ID_SNITCH_START_POSITION = 27;

    #endregion

    #region Fields

    public int row;
    public int col;

    public CellData leftCell;
    public CellData rightCell;
    public CellData topCell;
    public CellData bottomCell;
    public CellData topLeftCell;
    public CellData topRightCell;
    public CellData bottomLeftCell;
    public CellData bottomRightCell;

    /// <summary>
    /// Set for the two ends of a portal: the exit gets the entry it is fed from, the entry the exit
    /// it feeds.
    /// </summary>
    public CellData topPortalCell;
    public CellData bottomPortalCell;

    public GemData gem;

    /// <summary>
    /// Element ids as the level gives them; the flags and elements below are read from them.
    /// </summary>
    public List<int> elements = new List<int>();

    public CellElementLibItem block;
    public CellElementLibItem shell;
    public CellElementLibItem dirt;
    public CellElementLibItem chest;
    public ColorLibItem shellColor;

    public bool enabled;
    public bool canHaveGem = true;
    public bool hasGenerator;
    public bool hasFetter;
    public bool hasWhirl;
    public bool hasIvy;
    public bool hasQuicksand;
    public bool hasSandGenerator;
    public bool hasTornado;
    public bool hasChameleon;
    public bool hasFloor;
    public bool hasPortal;
    public bool hasPortalInput;
    public int portalID;
    public bool hasPortalColorConverter;
    public bool hasRuneReceiver;
    public bool hasHungryCatPosition;
    public bool hasBubbleStartPosition;
    public bool hasBirdStartPosition;
    public bool hasTimerBombStartPosition;
    public bool hasMovableGarbageStartPosition;
    public bool hasAntilineGarbageStartPosition;
    public bool hasSnitchStartPosition;
    public bool hasSnitch;
    public bool mustBeFillOnStart;
    public bool isHighestCell;

    /// <summary>
    /// Set by a board mechanic (the ivy) on the cells it covers: a body cell holds no gem, and an
    /// untouchable cell takes no hit from matches or blasts.
    /// </summary>
    public bool isMechanicsBody;
    public bool isUntouchable;
    public MonoBehaviour mechanics;

    private Action<CellData> onShellRemoved;

    #endregion

    public CellData(int row, int col, Action<CellData> onShellRemoved)
    {
        this.row = row;
        this.col = col;
        this.onShellRemoved = onShellRemoved;
    }

    #region Load

    /// <summary>
    /// A listed cell is part of the board. Each element id is looked up in CellElementLibrary and
    /// sets the matching element or flag; the portal and the colour of a coloured shell come with
    /// the cell.
    /// </summary>
    public void Load(FieldCellStruct source)
    {
        this.enabled = true;
        this.elements = new List<int>(source.elements);

        foreach (int id in this.elements)
        {
            CellElementLibItem item = CellElementLibrary.instance.GetItem(id);
            if (item == null)
            {
                continue;
            }
            LoadElement(item);
        }

        if (source.portal != null)
        {
            this.hasPortal = true;
            this.hasPortalInput = source.portal.isInput;
            this.portalID = source.portal.id;
        }

        if (source.colorShell != null)
        {
            this.shellColor = ColorLibrary.instance.GetItem(source.colorShell.color);
        }
    }

    private void LoadElement(CellElementLibItem item)
    {
        if (item.isShell)
        {
            this.shell = item;
        }
        else if (item.isBlock)
        {
            this.block = item;
        }
        else if (item.isDirt)
        {
            this.dirt = item;
        }
        else if (item.isChest)
        {
            this.chest = item;
        }
        else if (item.id == CellElementLibrary.instance.fetterItem)
        {
            this.hasFetter = true;
        }
        else if (item.id == CellElementLibrary.instance.snitchItem)
        {
            this.hasSnitch = true;
        }
        else
        {
            switch (item.id)
            {
                case ID_GENERATOR: this.hasGenerator = true; break;
                case ID_FLOOR: this.hasFloor = true; break;
                case ID_RUNE_RECEIVER: this.hasRuneReceiver = true; break;
                case ID_WHIRL: this.hasWhirl = true; break;
                case ID_QUICKSAND: this.hasQuicksand = true; break;
                case ID_SAND_GENERATOR: this.hasSandGenerator = true; break;
                case ID_TORNADO: this.hasTornado = true; break;
                case ID_CHAMELEON: this.hasChameleon = true; break;
                case ID_PORTAL_COLOR_CONVERTER: this.hasPortalColorConverter = true; break;
                case ID_HUNGRY_CAT_POSITION: this.hasHungryCatPosition = true; break;
                case ID_BUBBLE_START_POSITION: this.hasBubbleStartPosition = true; break;
                case ID_BIRD_START_POSITION: this.hasBirdStartPosition = true; break;
                case ID_TIMER_BOMB_START_POSITION: this.hasTimerBombStartPosition = true; break;
                case ID_MOVABLE_GARBAGE_START_POSITION: this.hasMovableGarbageStartPosition = true; break;
                case ID_ANTILINE_GARBAGE_START_POSITION: this.hasAntilineGarbageStartPosition = true; break;
                case ID_IVY: this.hasIvy = true; break;
                case ID_MUST_BE_FILL_ON_START: this.mustBeFillOnStart = true; break;
                case ID_SNITCH_START_POSITION: this.hasSnitchStartPosition = true; break;
            }
        }
    }

    #endregion

    #region Elements

    public bool HasDirt
    {
        get { return this.dirt != null; }
    }

    public bool hasMovableGarbageGem
    {
        get { return this.gem != null && GemLibrary.instance.IsMovableGarbageItem(this.gem.libItem); }
    }

    public bool hasAntilineGarbageGem
    {
        get { return this.gem != null && GemLibrary.instance.IsAntilineGarbageItem(this.gem.libItem); }
    }

    public bool hasBirdGem
    {
        get { return this.gem != null && GemLibrary.instance.IsBirdItem(this.gem.libItem); }
    }

    public bool hasTimerBomb
    {
        get { return this.gem != null && GemLibrary.instance.IsTimerBombItem(this.gem.libItem); }
    }

    public bool hasSnitchGem
    {
        get { return this.gem != null && GemLibrary.instance.IsSnitchItem(this.gem.libItem); }
    }

    public bool hasBubble
    {
        get { return this.gem != null && this.gem.bubble != null; }
    }

    /// <summary>
    /// One hit on the shell: it turns into its next element, and when there is none the shell is
    /// gone and the grid is told. A coloured shell takes hits only from a gem of its colour.
    /// </summary>
    public bool HitShell(ColorLibItem hitColor)
    {
        if (this.shell == null)
        {
            return false;
        }
        if (this.shellColor != null && this.shell.isColored && hitColor != this.shellColor)
        {
            return false;
        }
        this.shell = CellElementLibrary.instance.GetItem(this.shell.nextCellElement);
        if (this.shell == null)
        {
            this.shellColor = null;
            if (this.onShellRemoved != null)
            {
                this.onShellRemoved(this);
            }
        }
        return true;
    }

    /// <summary>
    /// One hit on a block, dirt or chest: each turns into its next element or goes. Returns the
    /// element that was hit, or null when the cell has none of them.
    /// </summary>
    public CellElementLibItem HitCover()
    {
        CellElementLibItem hit = null;
        if (this.block != null)
        {
            hit = this.block;
            this.block = CellElementLibrary.instance.GetItem(this.block.nextCellElement);
        }
        else if (this.chest != null)
        {
            hit = this.chest;
            this.chest = CellElementLibrary.instance.GetItem(this.chest.nextCellElement);
        }
        else if (this.dirt != null)
        {
            hit = this.dirt;
            this.dirt = CellElementLibrary.instance.GetItem(this.dirt.nextCellElement);
        }
        return hit;
    }

    #endregion

    #region Neighbours and rules

    /// <summary>
    /// The neighbours that exist: the four straight ones, and with withDiagonals the four diagonal
    /// ones as well.
    /// </summary>
    public List<CellData> GetNeighborsList(bool withDiagonals)
    {
        List<CellData> result = new List<CellData>();
        CellData[] straight = { this.topCell, this.rightCell, this.bottomCell, this.leftCell };
        foreach (CellData c in straight)
        {
            if (c != null)
            {
                result.Add(c);
            }
        }
        if (withDiagonals)
        {
            CellData[] diagonal = { this.topLeftCell, this.topRightCell, this.bottomLeftCell, this.bottomRightCell };
            foreach (CellData c in diagonal)
            {
                if (c != null)
                {
                    result.Add(c);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Whether what this cell holds may fall down out of it: a disabled, blocked, sanded, chest,
    /// tornado, dirty, fettered or whirl cell keeps it, and a fixed piece never falls.
    /// </summary>
    public bool IsAllowsVerticalFallOut()
    {
        if (!this.enabled
            || this.block != null
            || this.chest != null
            || this.hasQuicksand
            || this.hasTornado
            || this.HasDirt
            || this.hasFetter
            || this.hasWhirl
            || this.isMechanicsBody)
        {
            return false;
        }
        if (this.gem != null && this.gem.libItem != null && this.gem.libItem.isFixed)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A diagonal slide needs what a straight fall needs, and the cell must not be a portal entry
    /// (a piece there leaves through the portal).
    /// </summary>
    public bool IsAllowsDiagonalFallOut()
    {
        return IsAllowsVerticalFallOut() && !this.hasPortalInput;
    }

    /// <summary>
    /// Whether the gem here may be swapped away by the player.
    /// </summary>
    public bool TestAllowsSwapOutGem()
    {
        if (!this.enabled || this.gem == null)
        {
            return false;
        }
        if (this.hasFetter || this.hasWhirl || this.HasDirt || this.isUntouchable || this.isMechanicsBody)
        {
            return false;
        }
        // A mouse has no view to swap (GemsLayer.CreateGemView).
        if (this.gem.libItem.isFixed || this.gem.bubble != null || GemLibrary.instance.IsMouseItem(this.gem.libItem))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A cell a falling piece may come to rest in.
    /// </summary>
    public bool IsAllowsFallIn()
    {
        return this.enabled
            && this.canHaveGem
            && this.block == null
            && this.chest == null
            && !this.hasQuicksand
            && !this.hasTornado
            && !this.HasDirt
            && !this.isMechanicsBody
            && !this.hasHungryCatPosition;
    }

    public bool IsNeighbor(CellData other)
    {
        return other == this.topCell || other == this.bottomCell || other == this.leftCell || other == this.rightCell;
    }

    #endregion

    #region Save

    public void RestoreFromSave(CellDataSaver save)
    {
        this.gem = null;
        this.enabled = save.enabled;
        this.canHaveGem = save.canHaveGem;
        this.elements = new List<int>(save.elements);
        this.block = save.block;
        this.shell = save.shell;
        this.dirt = save.dirt;
        this.chest = save.chest;
        this.shellColor = save.shellColor;
        this.hasFetter = save.hasFetter;
        this.hasWhirl = save.hasWhirl;
        this.hasIvy = save.hasIvy;
        this.hasQuicksand = save.hasQuicksand;
        this.hasTornado = save.hasTornado;
        this.isMechanicsBody = save.isMechanicsBody;
        this.isUntouchable = save.isUntouchable;
        this.mechanics = save.mechanics;
    }

    #endregion
}
