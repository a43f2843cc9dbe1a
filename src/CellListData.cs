/*
 * Builds and holds the cell grid of one level. Load sizes a row-major jagged matrix from the level
 * and creates a CellData for each slot. It then links each cell to its up to eight neighbours,
 * copies in the level's cell data, links portal pairs, marks the top enabled cell of each column
 * and scans for special elements. While loading it gathers per-level flags, counts and lists
 * (shells, chests, tornados, chameleons, snitch generators), which Clear resets between levels.
 * Later queries walk the flat list to answer gravity-fill, quicksand-growth and start-position
 * questions, and RestoreFromSave reloads cell state from a snapshot into the existing matrix.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PFExtensions;

public class CellListData {
    public CellListData() {
        this.list = new List<CellData>();
    }

    public int rowCount { get; private set; }
    public int colCount { get; private set; }
    /// <summary>
    /// Equals rowCount * colCount; for example 9 rows by 8 columns gives 72.
    /// </summary>
    public int cellCount { get; private set; }
    /// <summary>
    /// Indexed as matrix[row][col], with row 0 at the top, since topCell links point to row - 1.
    /// </summary>
    public CellData[][] matrix { get; private set; }
    /// <summary>
    /// The same cells as matrix, appended row by row in CreateCells, so searches that return the
    /// first match favour the top-left.
    /// </summary>
    public List<CellData> list { get; private set; }
    /// <summary>
    /// Live number of cells still holding a shell; reset in PrepareCells, counted up in LoadCells
    /// and counted down by OnCellShellRemoved.
    /// </summary>
    public int shellCount { get; set; }
    public int startChestCount { get; private set; }
    public int currentChestCount;
    /// <summary>
    /// Copy of shellCount taken at the end of LoadCells, so totalShell - shellCount is the number
    /// of shells removed so far.
    /// </summary>
    public int totalShell;

    public List<CellData> sandGeneratorCellList = new List<CellData>();
    public List<CellData> tornadoCellList = new List<CellData>();
    public List<CellData> chameleonCellList = new List<CellData>();
    public CellListSpecialElementChecklist specialElementChecklist;

    public bool hasTimerBombsStartPositions;
    public bool quicksandModeLevel;
    public bool needCreateNewQuicksand;
    public bool hasIvy;
    public bool hasSnitch;
    public bool hasSnitchGenerator;
    public bool hasFish;
    public List<CellData> mustBeFillOnStartList = new List<CellData>();

    /// <summary>
    /// Set from the last loaded cell flagged as the hungry cat position; its neighbours are
    /// disabled after loading.
    /// </summary>
    private CellData hungryCatCell;

    #region PrepareAndClear
    /// <summary>
    /// Order matters: cells must exist and be loaded before portals are linked, and
    /// SetupHighestCells must run after LoadCells so cells disabled around the hungry cat are
    /// skipped. The static snitch generator list and the snitch flags are reset first because
    /// LoadCells only appends to the list and only sets the flags to true.
    /// </summary>
    public void Load(LevelLibItem level) {
        GemListDataGenerationInfo.snitchGeneratorCells.Clear();
        hasSnitch = false;
        hasSnitchGenerator = false;
        PrepareCells(level);
        SetupPortalCellsLinks();
        SetupHighestCells();
        specialElementChecklist = new CellListSpecialElementChecklist(this.list);
    }

    /// <summary>
    /// Only shellCount is reset here; list, the chest counts and the tornado, chameleon and
    /// must-fill lists are emptied only by Clear, so Clear must run before another level is loaded
    /// into the same instance.
    /// </summary>
    public void PrepareCells(LevelLibItem level) {
        this.shellCount = 0;
        this.rowCount = level.rowCount;
        this.colCount = level.colCount;
        this.cellCount = this.rowCount * this.colCount;
        this.matrix = new CellData[this.rowCount][];
        CreateCells();
        SetupCellsLinks();
        LoadCells(level);
        return;
    }

    private void CreateCells() {
        for (int i = 0; i < this.rowCount; i++) {
            var row = new List<CellData>();
            for (int j = 0; j < this.colCount; j++) {
                // Every cell gets OnCellShellRemoved as its callback, so shell counting stays
                // centralised here.
                var cell = new CellData(i, j, this.OnCellShellRemoved);
                row.Add(cell);
                this.list.Add(cell);
            }
            this.matrix[i] = row.ToArray();
        }
    }

    /// <summary>
    /// Reports the cumulative number of shells removed, not the number remaining. Example: with
    /// totalShell 5, a removal takes shellCount from 5 to 4 and the handler receives 1; the next
    /// removal gives 2.
    /// </summary>
    private void OnCellShellRemoved(CellData cell) {
        shellCount--;
        if (LevelScene.levelData.onShellCountChange != null) {
            int removed = totalShell - shellCount;
            LevelScene.levelData.onShellCountChange(removed);
        }
    }

    /// <summary>
    /// Links past the grid edge stay null. In a 3x3 grid, cell (0,0) gets only rightCell,
    /// bottomRightCell and bottomCell.
    /// </summary>
    private void SetupCellsLinks() {
        for (int row = 0; row < this.rowCount; row++) {
            var rowMatrix = this.matrix[row];
            for (int col = 0; col < this.colCount; col++) {
                var cell = rowMatrix[col];
                if (col > 0) {
                    cell.leftCell = rowMatrix[col - 1];
                    if (row > 0) cell.topLeftCell = this.matrix[row - 1][col - 1];
                    if ((row + 1) < this.rowCount) cell.bottomLeftCell = this.matrix[row + 1][col - 1];
                }
                if ((col + 1) < this.colCount) {
                    cell.rightCell = rowMatrix[col + 1];
                    if (row > 0) cell.topRightCell = this.matrix[row - 1][col + 1];
                    if ((row + 1) < this.rowCount) cell.bottomRightCell = this.matrix[row + 1][col + 1];
                }
                if (row > 0) cell.topCell = this.matrix[row - 1][col];
                if ((row + 1) < this.rowCount) cell.bottomCell = this.matrix[row + 1][col];
            }
        }
    }

    /// <summary>
    /// Only cells listed in level.cells are loaded; every other cell keeps its constructed state.
    /// Each listed row and col must lie inside the matrix.
    /// </summary>
    private void LoadCells(LevelLibItem level) {
        foreach (var levelCellData in level.cells) {
            CellData cellData = this.matrix[levelCellData.row][levelCellData.col];
            cellData.Load(levelCellData);

            // Counts shells present at the start; this count becomes totalShell after the loop.
            if (cellData.shell != null) this.shellCount++;
            // Once set, this flag is not reset here; Clear resets it for the next level.
            if (!quicksandModeLevel) {
                if (cellData.hasQuicksand || cellData.hasSandGenerator) {
                    quicksandModeLevel = true;
                }
            }

            if (cellData.hasTornado) {
                tornadoCellList.Add(cellData);
            }

            if (cellData.hasChameleon) {
                chameleonCellList.Add(cellData);
            }

            if (cellData.hasTimerBombStartPosition) {
                this.hasTimerBombsStartPositions = true;
            }

            if (cellData.hasIvy) {
                this.hasIvy = true;
            }

            if (cellData.hasSandGenerator) {
                // The SandGenerator component is attached only when a PlayPanel instance exists.
                if (PlayPanel.instance != null) {
                    PlayPanel.instance.gameObject.AddComponent<SandGenerator>().Load(cellData);
                }
            }

            if (cellData.hasSnitchStartPosition) {
                Debug.Log("snitchGeneratorCells.Count: " + GemListDataGenerationInfo.snitchGeneratorCells.Count);
                GemListDataGenerationInfo.snitchGeneratorCells.Add(cellData);
                this.hasSnitchGenerator = true;
            }

            if (cellData.elements != null) {
                if (cellData.elements.Contains(CellElementLibrary.instance.snitchItem)) {
                    this.hasSnitch = true;
                }
            }

            if (cellData.chest != null) {
                // Both counters start equal; only currentChestCount is later restored from a save.
                this.startChestCount++;
                this.currentChestCount++;
            }

            if (cellData.hasHungryCatPosition) {
                hungryCatCell = cellData;
            }

            if (cellData.mustBeFillOnStart) {
                mustBeFillOnStartList.Add(cellData);
            }
        }

        // Runs once after the loop, so only the last hungry cat position found has its neighbours
        // disabled.
        if (hungryCatCell != null) {
            this.CheckHungryCatCells();
        }
        this.totalShell = this.shellCount;
    }

    /// <summary>
    /// Disables every cell that GetNeighborsList returns for the cat cell, so SetupHighestCells and
    /// GetEnabledCellArray skip them.
    /// </summary>
    private void CheckHungryCatCells() {
        var cells = hungryCatCell.GetNeighborsList(true);
        foreach (var c in cells) {
            c.enabled = false;
        }
    }

    /// <summary>
    /// Because list is filled row by row, the first enabled cell seen in each column has the
    /// smallest row and becomes that column's highest cell. A column with no enabled cell gets no
    /// highest cell.
    /// </summary>
    public void SetupHighestCells() {
        var highestCellDict = new Dictionary<int, CellData>();
        foreach (var cellData in this.list) {
            if (!cellData.enabled) {
                continue;
            }
            if (!highestCellDict.ContainsKey(cellData.col) || cellData.row < highestCellDict[cellData.col].row) {
                highestCellDict.Add(cellData.col, cellData);
            }
        }
        foreach (var kvp in highestCellDict) {
            kvp.Value.isHighestCell = true;
        }
    }

    /// <summary>
    /// Portal outputs (hasPortal without hasPortalInput) get topPortalCell, the input with the same
    /// portalID; inputs get bottomPortalCell, the matching output. With several matches the first
    /// in list order is used, and with none the link stays null.
    /// </summary>
    private void SetupPortalCellsLinks() {
        foreach (var cellData in this.list) {
            if (cellData.hasPortal == false) {
                continue;
            }
            if (cellData.hasPortalInput == false) {
                cellData.topPortalCell = this.FindPortalSourceCellForFallOut(cellData);
            }
            if (cellData.hasPortal && cellData.hasPortalInput) {
                cellData.bottomPortalCell = this.FindPortalReceiverCellForFallIn(cellData);
            }
        }
    }

    private CellData FindPortalSourceCellForFallOut(CellData target) {
        foreach (var cellData in this.list) {
            if (cellData.hasPortal == false || cellData.hasPortalInput == false) continue;
            if (cellData.portalID != target.portalID) continue;
            return cellData;
        }
        return null;
    }

    private CellData FindPortalReceiverCellForFallIn(CellData target) {
        foreach (var cellData in this.list) {
            if (cellData.hasPortal == false || cellData.hasPortalInput == true) continue;
            if (cellData.portalID != target.portalID) continue;
            return cellData;
        }
        return null;
    }

    /// <summary>
    /// Scans every cell on each read, so the cost grows with cellCount.
    /// </summary>
    public bool hasMovableGarbageStartPosition {
        get {
            foreach (var cell in this.list) {
                if (cell.hasMovableGarbageStartPosition) return true;
            }
            return false;
        }
    }

    public List<CellData> GetMovableGarbageStartPositions() {
        List<CellData> result = new List<CellData>();
        foreach (var cell in this.list) {
            if (cell.hasMovableGarbageStartPosition) result.Add(cell);
        }
        return result;
    }

    /// <summary>
    /// A cell in row 0, or one with a block, quicksand, tornado, dirt or chest, never takes a
    /// diagonal fill, and a portal output always does. Otherwise a diagonal fill is refused only
    /// when the cell above can drop straight down and TestCellHasSource finds something above it to
    /// drop, so vertical falls come first.
    /// </summary>
    public bool IsAllowsFallInDiagonal(CellData cell) {
        if (cell.row == 0
            || cell.block != null
            || cell.hasQuicksand
            || cell.hasTornado
            || cell.HasDirt
            || cell.chest != null)
            return false;
        if (cell.hasPortal && !cell.hasPortalInput) {
            return true;
        }
        // topCell is never null here because row 0 has already returned, and SetupCellsLinks set
        // topCell for every lower row.
        var topCell = cell.topCell;
        if (topCell.hasPortalInput) return true;
        if (topCell.IsAllowsVerticalFallOut() && this.TestCellHasSource(topCell)) return false;
        return true;
    }
    #endregion

    /// <summary>
    /// Returns the first color bomb in list order, or null when there is none.
    /// </summary>
    public CellData FindColorBombCell() {
        foreach (var cellData in this.list) {
            if (cellData.gem == null) continue;
            if (GemLibrary.instance.IsColorBombItem(cellData.gem.libItem)) {
                return cellData;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps only enabled cells with no block, quicksand, tornado, chest or hungry cat position.
    /// </summary>
    public List<CellData> GetEnabledCellArray() {
        var result = new List<CellData>();
        foreach (var cell in this.list) {
            if (cell.enabled == false) continue;
            if (cell.block != null) continue;
            if (cell.hasQuicksand) continue;
            if (cell.hasTornado) continue;
            if (cell.chest != null) continue;
            if (cell.hasHungryCatPosition) continue;
            result.Add(cell);
        }
        return result;
    }

    /// <summary>
    /// Recursively searches upward for anything that can feed this cell. An enabled cell with a
    /// generator or a gem counts at once. Otherwise the search climbs to the cell above if it
    /// allows vertical fall-out, then, for enabled cells, to the upper-left and upper-right
    /// neighbours if they are enabled and allow diagonal fall-out. Each call moves up one row, so
    /// the depth is bounded by rowCount.
    /// </summary>
    private bool TestCellHasSource(CellData cell) {
        if (cell.enabled) {
            if (cell.hasGenerator) return true;
            if (cell.gem != null) return true;
            if (cell.gem != null && cell.hasPortal && !cell.hasPortalInput) return true;
        }
        if (cell.row == 0) return false;
        CellData topCell = cell.topCell;
        // A portal input directly above ends the search with no source.
        if (topCell.hasPortalInput) return false;
        if (topCell.IsAllowsVerticalFallOut()) {
            if (this.TestCellHasSource(topCell)) return true;
        }
        if (cell.enabled) {
            CellData topLeftCell = cell.topLeftCell;
            if (topLeftCell != null && topLeftCell.enabled && topLeftCell.IsAllowsDiagonalFallOut()) {
                if (this.TestCellHasSource(topLeftCell)) return true;
            }
        }
        if (cell.enabled) {
            CellData topRightCell = cell.topRightCell;
            if (topRightCell != null && topRightCell.enabled && topRightCell.IsAllowsDiagonalFallOut()) {
                if (this.TestCellHasSource(topRightCell)) return true;
            }
        }
        return false;
    }

    #region Quicksand

    /// <summary>
    /// Returns the cell quicksand should spread into next, or null. It does work only while
    /// needCreateNewQuicksand is set. Sources are sand generator and quicksand cells without dirt,
    /// and candidates are their orthogonal neighbours accepted by
    /// GetNeighborAllowedForQuicksandCells.
    /// </summary>
    public CellData GetQuicksandGrowth() {
        var presentQuicksandCells = new List<CellData>();
        var presentSandgenCells = new List<CellData>();
        // Picks by tier: simple-gem neighbours of sand generators first, then their other
        // neighbours, then simple-gem neighbours of quicksand, then the rest. Within a tier the
        // pick is random, and a cell next to several sources can appear in a tier more than once.
        Func<CellData> random = () => {
            CellData resultCell = null;
            List<CellData> emptyGemCells = new List<CellData>();
            List<CellData> complexGemCells = new List<CellData>();
            List<CellData> notGuidableGemCells = new List<CellData>();
            List<CellData> guidableGemCells = new List<CellData>();

            foreach (var sandGenCell in presentSandgenCells) {
                var emptyNeighborCells = GetNeighborAllowedForQuicksandCells(sandGenCell);
                foreach (var cell in emptyNeighborCells) {
                    // cell.gem is non-null here because the neighbour check rejects cells without
                    // a gem.
                    if (!GemLibrary.instance.IsSimpleItem(cell.gem.libItem)) {
                        complexGemCells.Add(cell);
                    } else {
                        emptyGemCells.Add(cell);
                    }
                }
            }
            foreach (var qsCell in presentQuicksandCells) {
                var emptyNeighborCells = GetNeighborAllowedForQuicksandCells(qsCell);
                foreach (var cell in emptyNeighborCells) {
                    if (!GemLibrary.instance.IsSimpleItem(cell.gem.libItem)) {
                        guidableGemCells.Add(cell);
                    } else {
                        notGuidableGemCells.Add(cell);
                    }
                }
            }
            if (emptyGemCells.Count > 0) {
                resultCell = emptyGemCells.GetRandomElement();
            } else if (complexGemCells.Count > 0) {
                resultCell = complexGemCells.GetRandomElement();
            } else if (notGuidableGemCells.Count > 0) {
                resultCell = notGuidableGemCells.GetRandomElement();
            } else if (guidableGemCells.Count > 0) {
                resultCell = guidableGemCells.GetRandomElement();
            }

            return resultCell;
        };

        foreach (var cell in this.list) {
            if (!cell.HasDirt) {
                if (cell.hasSandGenerator) {
                    presentSandgenCells.Add(cell);
                }
                if (cell.hasQuicksand) {
                    presentQuicksandCells.Add(cell);
                }
            }
        }
        if (this.needCreateNewQuicksand) {
            if (presentQuicksandCells.Count > 0 || presentSandgenCells.Count > 0) {
                // When no candidate exists the flag is cleared, so later calls return null until
                // something sets it again.
                CellData resultCell = random.Invoke();
                if (resultCell != null)
                    return resultCell;
                else
                    needCreateNewQuicksand = false;
            }
        }
        return null;
    }

    /// <summary>
    /// Checks only the left, right, top and bottom neighbours; missing edge neighbours are null and
    /// rejected by the first test. A candidate must be an enabled cell holding a non-guidable gem,
    /// with none of the listed overlays, blockers or special gem types.
    /// </summary>
    private List<CellData> GetNeighborAllowedForQuicksandCells(CellData cell) {
        Func<CellData, bool> check = (c) => {
            if (c == null) return false;
            if (c.enabled == false) return false;
            if (c.gem == null) return false;
            if (c.hasFetter || c.hasWhirl) return false;
            if (c.block != null) return false;
            if (c.hasQuicksand) return false;
            if (c.hasTornado) return false;
            if (c.HasDirt) return false;
            if (c.gem.libItem.isGuidable) return false;
            if (c.hasMovableGarbageGem) return false;
            if (c.hasAntilineGarbageGem) return false;
            if (c.hasBirdGem) return false;
            if (c.hasTimerBomb) return false;
            if (c.mechanics != null) return false;
            if (c.hasSnitchGem) return false;
            if (c.hasBubble) return false;
            if (GemLibrary.instance.IsFishItem(c.gem.libItem)) return false;
            return true;
        };

        var result = new List<CellData>();
        var leftCell = cell.leftCell;
        var rightCell = cell.rightCell;
        var topCell = cell.topCell;
        var bottomCell = cell.bottomCell;
        var list = new List<CellData>() { leftCell, rightCell, topCell, bottomCell };
        foreach (var c in list) {
            if (check.Invoke(c)) result.Add(c);
        }
        return result;
    }
    #endregion

    public bool hasShell { get { return this.shellCount > 0; } }
    public bool hasAntilineGarbageStartPosition { get {
            foreach (var cell in this.list) {
                if (cell.hasAntilineGarbageStartPosition) return true;
            }
            return false;
    } }

    public List<CellData> GetAntilineGarbageStartPositions() {
        List<CellData> result = new List<CellData>();
        foreach (var cell in this.list) {
            if (cell.hasAntilineGarbageStartPosition) result.Add(cell);
        }
        return result;
    }

    public List<CellData> GetBirdStartPosition() {
        List<CellData> result = new List<CellData>();
        foreach (var cell in this.list) {
            if (cell.hasBirdStartPosition) {
                result.Add(cell);
            }
        }
        return result;
    }
    /// <summary>
    /// Both mode flags come from the lists filled in LoadCells, so they read false after Clear.
    /// </summary>
    public bool tornadoModeLevel { get { return tornadoCellList.Count > 0; } }
    public bool chameleonModeLevel { get { return chameleonCellList.Count > 0; } }

    /// <summary>
    /// Expects the matrix built by PrepareCells to have the saved level's dimensions. It rebuilds
    /// list in the save's order from the existing cell objects, so a cell missing from the save
    /// stays in matrix but drops out of list.
    /// </summary>
    public void RestoreFromSave(LevelDataSaver save) {
        this.shellCount = save.cells.shellCount;
        this.currentChestCount = save.cells.currentChestCount;
        this.list.Clear();
        foreach (var cellData in save.cells.savedList) {
            CellData cell = this.matrix[cellData.row][cellData.col];
            cell.RestoreFromSave(cellData);
            this.list.Add(cell);
        }
    }

    /// <summary>
    /// Resets per-level state so Load can run again. specialElementChecklist is created only in
    /// Load, so Clear needs a prior Load; it also resets the checklist's static flags through that
    /// object.
    /// </summary>
    public void Clear() {
        this.matrix = new CellData[0][];
        this.list.Clear();

        this.cellCount = 0;
        this.rowCount = 0;
        this.colCount = 0;
        specialElementChecklist.Clear();
        startChestCount = 0;
        currentChestCount = 0;
        tornadoCellList.Clear();
        chameleonCellList.Clear();

        hasTimerBombsStartPositions = false;
        quicksandModeLevel = false;
        hasIvy = false;
        hasSnitch = false;
        hasSnitchGenerator = false;
        hasFish = false;
        hungryCatCell = null;
        mustBeFillOnStartList.Clear();
    }
}
