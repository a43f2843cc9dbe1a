/*
 * Holds the gems placed on a level board and decides where they start. Load either auto-generates
 * every enabled cell, or places the level's custom gems first and auto-generates the cells left
 * over. Generation retries until the board has no ready-made triple and at least one move.
 * GetMoveCount scans every enabled cell against six offset patterns and special combo neighbours,
 * and records each hit in availableTurns so GetRandomTurnVariant can hand one out later. The gem
 * list and six category counters are kept in step by Load, AddGem, RemoveGem and RestoreFromSave,
 * while StuporShuffle and Swap rearrange gems by exchanging cell links; Load must run first, since
 * it sets the level, cells and library the board methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PFExtensions;
using UnityEngine;

public class GemListData
{
    /// <summary>
    /// Each shift is one pattern for GetMoveCount: four ints for the constructor and a needOne list
    /// of row/column offsets from the cell under test. In SHIFT_1 the needOne offsets (0,-2),
    /// (-1,-1) and (1,-1) are the three neighbours of (0,-1) other than the tested cell (0,0).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_1 = new TurnCombinationShiftStruct(
        0,
        1,
        0,
        -1,
        new[]
        {
            new[] {0, -2},
            new[] {-1, -1},
            new[] {1, -1}
        }
    );

    /// <summary>
    /// Signs flipped from SHIFT_1: the needOne offsets (0,2), (1,1) and (-1,1) are the neighbours
    /// of (0,1) other than (0,0).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_2 = new TurnCombinationShiftStruct(
        0,
        -1,
        0,
        1,
        new[]
        {
            new[] {0, 2},
            new[] {1, 1},
            new[] {-1, 1}
        }
    );

    /// <summary>
    /// Vertical form: the needOne offsets (-1,1), (-2,0) and (-1,-1) are the neighbours of (-1,0)
    /// other than (0,0).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_3 = new TurnCombinationShiftStruct(
        1,
        0,
        -1,
        0,
        new[]
        {
            new[] {-1, 1},
            new[] {-2, 0},
            new[] {-1, -1}
        }
    );

    /// <summary>
    /// The needOne offsets (1,1), (2,0) and (1,-1) are the neighbours of (1,0) other than (0,0).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_4 = new TurnCombinationShiftStruct(
        -1,
        0,
        1,
        0,
        new[]
        {
            new[] {1, 1},
            new[] {2, 0},
            new[] {1, -1}
        }
    );

    /// <summary>
    /// The needOne offsets (1,1) and (-1,1) are the cells above and below (0,1), which lies between
    /// (0,0) and (0,2).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_5 = new TurnCombinationShiftStruct(0, 2, 0, 1, new[]
        {
            new[] {1, 1},
            new[] {-1, 1}
        }
    );

    /// <summary>
    /// The needOne offsets (1,1) and (1,-1) are the cells left and right of (1,0), which lies
    /// between (0,0) and (2,0).
    /// </summary>
    private TurnCombinationShiftStruct SHIFT_6 = new TurnCombinationShiftStruct(2, 0, 1, 0, new[]
    {
        new[] {1, 1},
        new[] {1, -1}
    });

    /// <summary>
    /// Built in the constructor after the field initializers have created the six shifts.
    /// CheckAroundGems tries them in this order and stops at the first hit.
    /// </summary>
    private List<TurnCombinationShiftStruct> TURN_COMBINATION_SHIFTS;

    private LevelData level;

    private CellListData cells;

    private LevelLibItem levelLib;

    /// <summary>
    /// One entry per hit from the latest GetMoveCount, which clears it first. Pattern hits store
    /// three gems, and special combo hits store the neighbour and then the cell's gem.
    /// </summary>
    private List<List<GemData>> availableTurns;

    /// <summary>
    /// Cells that Generate fills: every enabled cell on the free-generation path, or the enabled
    /// cells FillManually left without a custom gem.
    /// </summary>
    private List<CellData> autoGenerationCellList;

    /// <summary>
    /// Set by FillManually when a custom entry places a timer bomb or a snitch. Clear resets them;
    /// Load does not.
    /// </summary>
    public bool hasTimerBombsStartPositions = false;
    public bool hasSnitchPositions = false;

    /// <summary>
    /// Counts restarts within one ProcessGenerationFill chain and goes back to 0 once a board is
    /// accepted.
    /// </summary>
    private int ResetTryCount;

    public List<GemData> list { get; private set; }

    public int coinCount { get; private set; }

    public int clewCount { get; private set; }

    public int runeCount { get; private set; }

    public int birdCount { get; private set; }

    public int fishCount { get; private set; }

    public int timerBombCount { get; private set; }

    public bool HasSnitches
    {
        get { return hasSnitchPositions; }
    }


    public GemListData()
    {
        list = new List<GemData>();
        availableTurns = new List<List<GemData>>();
        TURN_COMBINATION_SHIFTS = new List<TurnCombinationShiftStruct>()
        {
            SHIFT_1,
            SHIFT_2,
            SHIFT_3,
            SHIFT_4,
            SHIFT_5,
            SHIFT_6
        };
    }

    /// <summary>
    /// Binds the level, zeroes the six counters, then fills the board. The gem list and the two
    /// start-position flags are not reset here; Clear does that.
    /// </summary>
    public void Load(LevelData level)
    {
        this.level = level;
        this.cells = level.cells;
        this.levelLib = level.levelLib;

        this.coinCount = 0;
        this.clewCount = 0;
        this.runeCount = 0;
        this.birdCount = 0;
        this.timerBombCount = 0;
        this.fishCount = 0;

        // Free-generation levels and passed tutorial scenarios get a fully generated board.
        // Otherwise custom fill positions are placed first and only the remaining cells are
        // generated.
        if (levelLib.isFreeGreneration || isSpecialTutorialCase)
        {
            this.autoGenerationCellList = this.cells.GetEnabledCellArray();
            Generate();
        }
        else
        {
            FillManually();
        }
    }

    /// <summary>
    /// True only for usual-type levels whose dotID is 1 to 6 and whose tutorial scenario of the
    /// same number has passed. For example, dotID 3 checks TestScenarioPassed(3), and dotID 7
    /// always yields false.
    /// </summary>
    private bool isSpecialTutorialCase
    {
        get
        {
            if (!levelLib.isUsualType)
            {
                return false;
            }

            if (levelLib.dotID == 1 && UserData.instance.tutorial.TestScenarioPassed(1))
            {
                return true;
            }
            else if (levelLib.dotID == 2 && UserData.instance.tutorial.TestScenarioPassed(2))
            {
                return true;
            }
            else if (levelLib.dotID == 3 && UserData.instance.tutorial.TestScenarioPassed(3))
            {
                return true;
            }
            else if (levelLib.dotID == 4 && UserData.instance.tutorial.TestScenarioPassed(4))
            {
                return true;
            }
            else if (levelLib.dotID == 5 && UserData.instance.tutorial.TestScenarioPassed(5))
            {
                return true;
            }
            else if (levelLib.dotID == 6 && UserData.instance.tutorial.TestScenarioPassed(6))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Reads autoGenerationCellList through a fresh generation info, so that field must be set
    /// before this call.
    /// </summary>
    private void Generate()
    {
        GemListDataGenerationInfo generationInfo = new GemListDataGenerationInfo();
        generationInfo.PrepareCells(autoGenerationCellList);

        ProcessGenerationFill(generationInfo);

        // The override runs after the board has passed or exhausted its checks, so the two
        // transformed gems are not rechecked for triples or moves.
        if (
            levelLib.isUsualType
            && levelLib.dotID == 4
            && !UserData.instance.tutorial.TestScenarioPassed(4)
           )
        {
            ApplyTutorialLevelHack();
        }
    }

    /// <summary>
    /// Assumes the board has at least 5 rows and 4 columns and that cells [4][2] and [4][3] hold
    /// gems.
    /// </summary>
    private void ApplyTutorialLevelHack()
    {
        GemData gemBomb = cells.matrix[4][2].gem;
        gemBomb.Transform(GemLibrary.instance.bombItem);

        GemData gemLine = cells.matrix[4][3].gem;
        gemLine.Transform(GemLibrary.instance.lineItem, true);
    }

    private void ProcessGenerationFill(GemListDataGenerationInfo generationInfo)
    {
        // Spins for 15 ms, counts the try, resets the generation info and recurses. Up to 150
        // restarts nest as recursive calls, so a level that never passes blocks for over two
        // seconds before it is accepted.
        Action restartGenerator = delegate ()
        {
            DateTime startTime = DateTime.Now;

            do
            {

            } while ((DateTime.Now - startTime).TotalMilliseconds < 15);

            this.ResetTryCount += 1;

            generationInfo.Reset();

            ProcessGenerationFill(generationInfo);
        };

        generationInfo.Generate(level);

        // Under the cap, a board is rejected if it has a ready triple or no move. Each caller
        // returns right after its restart, so only the innermost call reaches the push below.
        if (this.ResetTryCount < 150)
        {
            if (FindTripleMatchCenterGem(cells.rowCount, cells.colCount, cells.matrix) != null)
            {
                restartGenerator.Invoke();
                return;
            }

            // CheckHasMoves also refills availableTurns, so an accepted board leaves its moves
            // recorded.
            if (!this.CheckHasMoves())
            {
                restartGenerator.Invoke();
                return;
            }
        }
		else
		{
            // At the cap, the current board is kept without further checks.
            Debug.LogWarning("Can't generate level gems without triple match or with free moves");
        }
        
        // Logged on every accepted board, not only at the cap.
        Debug.LogWarning("ResetTryCount " + this.ResetTryCount);

        this.ResetTryCount = 0;

        // Counters are recomputed from list after the push. On the FillManually path, list already
        // holds the custom gems, so they are counted against the counters Load zeroed.
        generationInfo.PushGemsToList(list);
        
        UpdateSpecialGemCounters();
    }

    /// <summary>
    /// Adds to the counters without zeroing them and relies on Load having done so. The tests are
    /// independent, unlike AddGem's else-if chain, so a gem that passes two tests is counted in
    /// both.
    /// </summary>
    private void UpdateSpecialGemCounters()
    {
        var gemLibrary = GemLibrary.instance;
        foreach (GemData gemData in list)
        {
            if (gemData.libItem.isGuidable)
            {
                runeCount++;
            }

            if (gemLibrary.IsCoinItem(gemData.libItem))
            {
                coinCount++;
            }

            if (gemLibrary.IsClewItem(gemData.libItem))
            {
                clewCount++;
            }

            if (gemLibrary.IsBirdItem(gemData.libItem))
            {
                birdCount++;
            }

            if (gemLibrary.IsTimerBombItem(gemData.libItem))
            {
                timerBombCount++;
            }

            if (gemLibrary.IsFishItem(gemData.libItem))
            {
                fishCount++;
            }
        }
    }

    /// <summary>
    /// Links gem and cell both ways and marks the gem fixed. The cell's previous gem, if any, is
    /// not unlinked.
    /// </summary>
    private void SetGemToCell(GemData gem, CellData cell)
    {
        gem.cell = cell;
        cell.gem = gem;
        gem.isFixed = true;
    }

    //check if 3 gems of the same color stand in one row or column.
    //if so, return the gem that stands in the middle
    private GemData FindTripleMatchCenterGem( int rowCount, int colCount, CellData[][] matrix )
    {
        // Run starts stop at colCount-3, and the next cells are reached through rightCell links
        // rather than by index. With colCount 8, starts are columns 0 to 5, and the last run
        // covers columns 5, 6 and 7.
        Func<GemData> FindHorizontal = delegate ()
        {
            for (int rowIndex = 0; rowIndex < rowCount; ++rowIndex)
            {
                CellData[] cellRow = matrix[rowIndex];

                for (int colIndex = 0; colIndex < colCount - 2; ++colIndex)
                {
                    CellData cell = cellRow[colIndex];
                    GemData gem = cell.gem;

                    // A non-colored gem, or whirl or dirt on any of the three cells, breaks the
                    // run.
                    if (gem == null || !gem.libItem.isColored || cell.hasWhirl || cell.HasDirt)
                    {
                        continue;
                    }

                    CellData nextCell = cell.rightCell;
                    GemData gemNext = nextCell.gem;

                    if (gemNext == null || !gemNext.libItem.isColored || gemNext.color != gem.color || nextCell.hasWhirl || nextCell.HasDirt)
                    {
                        continue;
                    }

                    CellData thirdCell = nextCell.rightCell;
                    GemData gemThird = thirdCell.gem;

                    if (gemThird == null || !gemThird.libItem.isColored || gemThird.color != gem.color || thirdCell.hasWhirl || thirdCell.HasDirt)
                    {
                        continue;
                    }

                    // The middle gem of the first run found, scanning rows top-down and columns
                    // left to right.
                    return gemNext;
                }
            }
            return null;
        };

        // Same scan down columns: starts stop at rowCount-3, and bottomCell links supply the two
        // cells below.
        Func<GemData> FindVertical = delegate ()
        {
            for (int rowIndex = 0; rowIndex < rowCount - 2; ++rowIndex)
            {
                CellData[] cellRow = matrix[rowIndex];

                for (int colIndex = 0; colIndex < colCount; ++colIndex)
                {
                    CellData cell = cellRow[colIndex];
                    GemData gem = cell.gem;

                    if (gem == null || !gem.libItem.isColored || cell.hasWhirl || cell.HasDirt)
                    {
                        continue;
                    }

                    CellData nextCell = cell.bottomCell;
                    GemData gemNext = nextCell.gem;

                    if (gemNext == null || !gemNext.libItem.isColored || gemNext.color != gem.color || nextCell.hasWhirl || nextCell.HasDirt)
                    {
                        continue;
                    }

                    CellData thirdCell = nextCell.bottomCell;
                    GemData gemThird = thirdCell.gem;

                    if (gemThird == null || !gemThird.libItem.isColored || gemThird.color != gem.color || thirdCell.hasWhirl || thirdCell.HasDirt)
                    {
                        continue;
                    }

                    return gemNext;
                }
            }
            return null;
        };

        // Horizontal runs take priority; the vertical scan runs only when no horizontal run
        // exists.
        return FindHorizontal() ?? FindVertical();
    }

    //check if 3 gems of the same color stand in one row or column.
    //if so, return the gem that stands in the middle
    //Check if gem color hides under fetter or whirl
    private GemData FindTripleMatchCenterGemInGame(int rowCount, int colCount, CellData[][] matrix)
    {
        // Same scan as FindTripleMatchCenterGem, except that dirt does not break a run.
        Func<GemData> FindHorizontal = delegate ()
        {
            for (int rowIndex = 0; rowIndex < rowCount; ++rowIndex)
            {
                CellData[] cellRow = matrix[rowIndex];

                for (int colIndex = 0; colIndex < colCount - 2; ++colIndex)
                {
                    CellData cell = cellRow[colIndex];
                    GemData gem = cell.gem;

                    if (gem == null || !gem.libItem.isColored || cell.hasWhirl)
                    {
                        continue;
                    }

                    CellData nextCell = cell.rightCell;
                    GemData gemNext = nextCell.gem;

                    if (gemNext == null || !gemNext.libItem.isColored || gemNext.color != gem.color || nextCell.hasWhirl)
                    {
                        continue;
                    }

                    CellData thirdCell = nextCell.rightCell;
                    GemData gemThird = thirdCell.gem;

                    if (gemThird == null || !gemThird.libItem.isColored || gemThird.color != gem.color || thirdCell.hasWhirl)
                    {
                        continue;
                    }

                    // Prefers the middle gem, then the first, then the third, taking the first
                    // whose cell has no fetter; whirl was already excluded above. If all three are
                    // fettered, null ends the whole horizontal scan at once and the vertical scan
                    // runs next.
                    if (!gemNext.cell.hasFetter && !gemNext.cell.hasWhirl)
                    {
                        return gemNext;
                    }
                    else if (!gem.cell.hasFetter && !gem.cell.hasWhirl)
                    {
                        return gem;
                    }
                    else if (!gemThird.cell.hasFetter && !gemThird.cell.hasWhirl)
                    {
                        return gemThird;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        };

        Func<GemData> FindVertical = delegate ()
        {
            for (int rowIndex = 0; rowIndex < rowCount - 2; ++rowIndex)
            {
                CellData[] cellRow = matrix[rowIndex];

                for (int colIndex = 0; colIndex < colCount; ++colIndex)
                {
                    CellData cell = cellRow[colIndex];
                    GemData gem = cell.gem;

                    if (gem == null || !gem.libItem.isColored || cell.hasWhirl)
                    {
                        continue;
                    }

                    CellData nextCell = cell.bottomCell;
                    GemData gemNext = nextCell.gem;

                    if (gemNext == null || !gemNext.libItem.isColored || gemNext.color != gem.color || nextCell.hasWhirl)
                    {
                        continue;
                    }

                    CellData thirdCell = nextCell.bottomCell;
                    GemData gemThird = thirdCell.gem;

                    if (gemThird == null || !gemThird.libItem.isColored || gemThird.color != gem.color || thirdCell.hasWhirl)
                    {
                        continue;
                    }

                    // Same preference order as the horizontal case. A fully fettered run ends the
                    // vertical scan with null.
                    if (!gemNext.cell.hasFetter && !gemNext.cell.hasWhirl)
                    {
                        return gemNext;
                    }
                    else if (!gem.cell.hasFetter && !gem.cell.hasWhirl)
                    {
                        return gem;
                    }
                    else if (!gemThird.cell.hasFetter && !gemThird.cell.hasWhirl)
                    {
                        return gemThird;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return null;
        };

        return FindHorizontal() ?? FindVertical();
    }

    /// <summary>
    /// Samples random gems until it draws a colored one of another color. Starting from gem itself
    /// makes the loop run at least once when gem is colored, and gemList must hold such a gem or
    /// the loop never ends.
    /// </summary>
    private GemData FindDifferentColorGem(GemData gem, List<GemData> gemList)
    {
        GemData thisGem = gem;
        // make sure to change the color to come after the listed color so it doesn't create
        //another match
        while (!thisGem.libItem.isColored || thisGem.color == gem.color)
        {
            thisGem = gemList.GetRandomElement();
        }

        return thisGem;
    }

    /// <summary>
    /// Besides answering, refreshes availableTurns as a side effect of GetMoveCount.
    /// </summary>
    public bool CheckHasMoves()
    {
        return GetMoveCount(cells.rowCount, cells.colCount, cells.matrix) > 0;
    }
    
    /// <summary>
    /// Sums pattern hits and special combo hits over enabled cells. One cell can add 2, and one
    /// swap can be counted from several cells, so the result is a hit count, not a count of
    /// distinct moves.
    /// </summary>
    private int GetMoveCount(int rowCount, int colCount, CellData[][] matrix)
    {
        // Rejects a move if any of its gems sits on a cell with whirl or dirt.
        Func<List<GemData>, bool> PassGemsThroughAdditionalFilters = delegate (List<GemData> gemArray)
        {
            foreach (GemData gemData in gemArray)
            {
                if (gemData.cell.hasWhirl || gemData.cell.HasDirt)
                {
                    return false;
                }
            }

            return true;
        };

        // Checks bounds against the jagged matrix itself rather than rowCount/colCount and
        // tolerates null rows and cells. True only for an enabled cell.
        Func<int, int, bool> CellTest = delegate (int row, int col)
        {
            if (row < 0 || col < 0)
            {
                return false;
            }

            if (row >= matrix.Length || matrix[row] == null)
            {
                return false;
            }

            if (col >= matrix[row].Length || matrix[row][col] == null)
            {
                return false;
            }

            return matrix[row][col].enabled;
        };

        Func<int, int, bool> SwappableCellTest = delegate (int row, int col)
        {
            return CellTest(row, col) && matrix[row][col].TestAllowsSwapOutGem();
        };

        // The float constants index the Vector2: shift[0] is added to the row and shift[1] to the
        // column. So Vector2.up (0,1) tests the next column and Vector2.right (1,0) the next row;
        // the four directions still cover all orthogonal neighbours.
        Func<int, int, Vector2, GemLibItem, bool> CheckNeighborOnSpecial = delegate (int row, int col, Vector2 shift, GemLibItem mainGemLibItem)
        {
            const float neighborRow = 0;
            const float neighborCol = 1;

            if (!SwappableCellTest(row + (int) shift[(int) neighborRow], col + (int) shift[(int) neighborCol]))
            {
                return false;
            }

            GemData neighborGem = matrix[row + (int) shift[(int) neighborRow]][col + (int) shift[(int) neighborCol]].gem;

            if (neighborGem != null && GemLibrary.instance.TestItemsCanMakeComboSwap(mainGemLibItem, neighborGem.libItem))
            {
                if (PassGemsThroughAdditionalFilters(new List<GemData>() {neighborGem, matrix[row][col].gem}))
                {
                    this.availableTurns.Add(new List<GemData>()
                    {
                        neighborGem,
                        matrix[row][col].gem
                    });
                    return true;
                }
            }

            return false;
        };

        var vecUp = Vector2.up;
        var vecDown = -Vector2.up;
        var vecRight = Vector2.right;
        var vecLeft = -Vector2.right;

        // The cell itself must allow its gem to be swapped out. The first neighbour that passes
        // stops the check, so at most one pair is recorded per cell.
        Func<int, int, GemLibItem, bool> CheckAroundNeighborsOnSpecial = delegate (int row, int col, GemLibItem mainGemLibItem)
        {
            return SwappableCellTest(row, col) &&
                   (
                       CheckNeighborOnSpecial(row, col, vecUp, mainGemLibItem) ||
                       CheckNeighborOnSpecial(row, col, vecDown, mainGemLibItem) ||
                       CheckNeighborOnSpecial(row, col, vecRight, mainGemLibItem) ||
                       CheckNeighborOnSpecial(row, col, vecLeft, mainGemLibItem)
                   );
        };

        // Does no bounds check; callers test the offset cell first and rely on &&
        // short-circuiting. Only the offset gem's isColored is tested, and the centre gem must
        // share its color.
        Func<int, int, int, int, bool> CheckSimilarColor = (row, col, offsetRow, offsetCol) =>
        {
            var cellRow = matrix[row];
            var cell = cellRow[col];
            GemData gem = cell.gem;

            var cellRowOffset = matrix[row + offsetRow];
            var cellOffset = cellRowOffset[col + offsetCol];
            GemData offsetGem = cellOffset.gem;

            bool hasGems = gem != null && offsetGem != null;
            return hasGems && offsetGem.libItem.isColored && gem.color == offsetGem.color;
        };

        // Reassigned at the start of each CheckMatchPatterns call, so every list added to
        // availableTurns is a separate instance.
        List<GemData> availableTurnGems = new List<GemData>();

        // Tests one shift at one centre cell. The swappingCell offset must allow swapping out, the
        // mustHave cell must match, at least one needOne cell must match, and the centre must be
        // free of dirt.
        Func<Vector2, Cell, Cell, int[][], bool> CheckMatchPatterns = (Vector2 coord, Cell mustHave, Cell swappingGem, int[][] needOne) =>
        {
            availableTurnGems = new List<GemData>();

            bool isMustHaveValid = false;
            bool isNeedOneValid = false;

            var row = (int)coord[0];
            var col = (int)coord[1];

            bool isSwappingFirstTestCase = SwappableCellTest(row + swappingGem.row, col + swappingGem.col);

            var mustHaveRow = mustHave.row;
            var mustHaveCol = mustHave.col;
            // mustHave uses CellTest plus a whirl check, not SwappableCellTest, so its gem does
            // not need to be movable.
            var mustHaveTest = CellTest(row + mustHaveRow, col + mustHaveCol) && !cells.matrix[row + mustHaveRow][col + mustHaveCol].hasWhirl;
            if (mustHaveTest && CheckSimilarColor(row, col, mustHaveRow, mustHaveCol) && !cells.matrix[row + mustHaveRow][col + mustHaveCol].HasDirt)
            {
                isMustHaveValid = true;
                availableTurnGems.Add(cells.matrix[row + mustHaveRow][col + mustHaveCol].gem);
            }

            // Only the first swappable, dirt-free, same-colored needOne cell is taken.
            foreach (var shift in needOne)
            {
                var shiftRow = shift[0];
                var shiftCol = shift[1];

                mustHaveTest = SwappableCellTest(row + shiftRow, col + shiftCol);
                if (mustHaveTest && CheckSimilarColor(row, col, shiftRow, shiftCol) && !cells.matrix[row + shiftRow][col + shiftCol].HasDirt)
                {
                    isNeedOneValid = true;
                    availableTurnGems.Add(cells.matrix[row + shiftRow][col + shiftCol].gem);
                    break;
                }
            }

            // On success the list holds the mustHave gem, the chosen needOne gem and the centre
            // gem, in that order; the swappingCell's gem is not included. Example: for centre
            // (3,3), SHIFT_5 tests needOne cells (4,4) and (2,4).
            var resultTest = isNeedOneValid && isSwappingFirstTestCase && isMustHaveValid && !cells.matrix[row][col].HasDirt;
            if (resultTest)
            {
                availableTurnGems.Add(cells.matrix[row][col].gem);
                resultTest = PassGemsThroughAdditionalFilters(availableTurnGems);

                if (resultTest)
                {
                    availableTurns.Add(availableTurnGems);
                }
            }

            return resultTest;
        };

        // Tries the shifts in list order and stops at the first hit, so at most one pattern counts
        // per cell.
        Func<int, int, bool> CheckAroundGems = (row, col) =>
        {
            Vector2 coord = new Vector2(row, col);

            foreach (var shift in TURN_COMBINATION_SHIFTS)
            {
                if (CheckMatchPatterns(coord, shift.mustHave, shift.swappingCell, shift.needOne))
                {
                    return true;
                }
            }

            return false;
        };

        int count = 0;
        availableTurns.Clear();

        GemLibrary gemLibrary = GemLibrary.instance;

        for (int rowIndex = 0; rowIndex < rowCount; ++rowIndex)
        {
            CellData[] cellRow = matrix[rowIndex];

            for (int colIndex = 0; colIndex < colCount; ++colIndex)
            {
                CellData cell = cellRow[colIndex];

                if (cell.enabled)
                {
                    if (CheckAroundGems(rowIndex, colIndex))
                    {
                        ++count;
                    }

                    GemData gem = cell.gem;
                    // Only gems that can combo with their own kind look for a combo neighbour.
                    if (gem != null && gemLibrary.TestItemCanMakeComboSwapWithSame(gem.libItem))
                    {
                        if (CheckAroundNeighborsOnSpecial(rowIndex, colIndex, gem.libItem))
                        {
                            count += 1;
                        }
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Places each in-range, enabled custom entry, then auto-generates the enabled cells it did not
    /// use.
    /// </summary>
    void FillManually()
    {
        int rowCount = cells.rowCount;
        int colCount = cells.colCount;
        CellData[][] matrix = cells.matrix;

        List<CellData> usedCells = new List<CellData>();

        foreach (CustomFillColorStruct gemSettings in levelLib.customFillColors)
        {
            int row = gemSettings.row;
            int col = gemSettings.col;

            if (row < 0 || col < 0 || row >= rowCount || col >= colCount)
            {
                continue;
            }

            CellData cell = matrix[row][col];

            if (!cell.enabled)
            {
                continue;
            }

            usedCells.Add(cell);

            GemData gem;

            // Special gems come from the level's generation pools through Pop calls, the colored
            // ones looked up by color library item. Timer bomb and snitch entries also raise their
            // start-position flags.
            if (gemSettings.isBird)
            {
                gem = level.PopBirdForGenerationByColor(ColorLibrary.instance.GetItem(gemSettings.color));
            }
            else if (gemSettings.isFish)
            {
                gem = level.PopFishForGeneration();
            }
            else if (gemSettings.isRune)
            {
                gem = level.PopRuneForGenerationByID(gemSettings.gem);
            }
            else if (gemSettings.isTimerBomb)
            {
                gem = level.PopTimerBombForGenerationByColor(ColorLibrary.instance.GetItem(gemSettings.color));
                hasTimerBombsStartPositions = true;
            }
            else if (gemSettings.isSnitch)
            {
                gem = level.PopSnitchForGeneration(ColorLibrary.instance.GetItem(gemSettings.color));
                hasSnitchPositions = true;
            }
            else
            {
                gem = new GemData();

                gem.LoadFromCustomFillStruct(gemSettings);
            }
            
            SetGemToCell(gem, cell);
            
            list.Add(gem);
        }

        // Creates snitch mechanics on the static snitchGeneratorCells, then clears the flag so a
        // later fill on the same level data does not create them again.
        if (level.HasSnitchGenerator)
        {
            foreach (var cell in GemListDataGenerationInfo.snitchGeneratorCells)
            {
                SnitchMechanics.Create(cell);
            }

            level.HasSnitchGenerator = false;
        }

        // Enabled cells with no custom gem. If none remain, no generation runs, and the move list
        // and counters are computed directly.
        autoGenerationCellList = cells.GetEnabledCellArray().Except(usedCells).ToList();

        if (autoGenerationCellList.Count > 0)
        {
            Generate( );
        }
        else
        {
            CheckHasMoves();
            UpdateSpecialGemCounters( );
        }
    }

    /// <summary>
    /// Notifies the level before transforming, while gem.libItem still identifies the gem as a
    /// timer bomb.
    /// </summary>
    public void TransformGem( GemData gem, GemLibItem targetLibItem, bool isVertical = false )
    {
        if (GemLibrary.instance.IsTimerBombItem(gem.libItem))
        {
            level.onTimerBombTransformedOut( gem );
        }
        gem.Transform(targetLibItem, isVertical);
    }

    /// <summary>
    /// Only the first matching category in this chain is counted. The rune test is the only one
    /// that guards against a null libItem.
    /// </summary>
    public void AddGem( GemData gem )
    {
        list.Add( gem );

        GemLibrary gl = GemLibrary.instance;
        GemLibItem item = gem.libItem;

        if (gl.IsCoinItem(item))
        {
            coinCount++;
        }
        else if (gl.IsClewItem(item))
        {
            clewCount++;
        }
        else if (gl.IsBirdItem(item))
        {
            birdCount++;
        }
        else if (item != null && item.isGuidable)
        {
            runeCount++;
        }
        else if (gl.IsTimerBombItem(item))
        {
            timerBombCount++;
        }
        else if (gl.IsFishItem(gem.libItem))
        {
            fishCount++;
        }
    }

    /// <summary>
    /// Mirrors AddGem's chain; removing a fish also dispatches the updated feed-cat amount.
    /// </summary>
    public void RemoveGem(GemData gem)
    {
        list.Remove(gem);

        GemLibrary gl = GemLibrary.instance;
        GemLibItem item = gem.libItem;

        if (gl.IsCoinItem(item))
        {
            coinCount--;
        }
        else if (gl.IsClewItem(item))
        {
            clewCount--;
        }
        else if (gl.IsBirdItem(item))
        {
            birdCount--;
        }
        else if (item.isGuidable)
        {
            runeCount--;
        }
        else if (gl.IsTimerBombItem(item))
        {
            timerBombCount--;
        }
        else if (gl.IsFishItem(gem.libItem))
        {
            fishCount--;
            DispatchFishCollect();
        }
    }

    /// <summary>
    /// Passes feedCatCondition.value minus fishCountToCollect from the scene's static level data,
    /// and only when a listener is attached.
    /// </summary>
    private void DispatchFishCollect()
    {
        if (LevelScene.levelData.onFeedCatCollectedCountChange != null)
        {
            LevelScene.levelData.onFeedCatCollectedCountChange(LevelScene.levelData.feedCatCondition.value -
                                                               LevelScene.levelData.fishCountToCollect);
        }
    }

    //Stupor Shuffling!

    public void StuporShuffle(Action<bool> callback)
    {
        // Candidates are gems with a view, skipping those with no cell, a fetter, a guidable item,
        // a mechanics body or a whirl.
        var gemList = new List<GemData>();

        foreach (var gemData in GemsLayer.gemViews.Keys)
        {
            if (gemData.cell == null)
                Debug.LogWarning("Trying to ask for null cell");

            if (gemData.cell == null || gemData.cell.hasFetter || gemData.libItem.isGuidable || gemData.cell.isMechanicsBody || gemData.cell.hasWhirl)
                continue;

            gemList.Add(gemData);
        }

        ArrayHelper.Shuffle(gemList);

        // Swaps cellCount*2 random pairs, so 80 swaps on a 40-cell board, and runs a full
        // GetMoveCount after each. The loop does not stop early once moves appear.
        var shuffleTimes = cells.cellCount * 2;
        var minMoveCheck = GetMoveCount(cells.rowCount, cells.colCount, cells.matrix);

        while (shuffleTimes > 0)
        {
            shuffleTimes--;
            SwapRandomCellGems(gemList);

            var currentMoveCheck = GetMoveCount(cells.rowCount, cells.colCount, cells.matrix);

            if (currentMoveCheck != 0)
            {
                if (minMoveCheck == 0)
                    minMoveCheck = currentMoveCheck;
                else if (minMoveCheck > currentMoveCheck)
                    minMoveCheck = currentMoveCheck;
            }
        }

        // The callback receives whether the final arrangement has a move; that call also refreshes
        // availableTurns.
        callback(CheckHasMoves());
    }

    /// <summary>
    /// Redraws recursively until it gets two gems of different colors that are both movable;
    /// drawing the same gem twice fails the color test. If gemList holds no such pair, the
    /// recursion does not end.
    /// </summary>
    private void SwapRandomCellGems(List<GemData> gemList)
    {
        var gem1 = gemList.GetRandomElement();
        var gem2 = gemList.GetRandomElement();

        if (gem1.color == gem2.color || gem1.libItem.isGuidable || gem2.libItem.isGuidable || gem1.cell.hasFetter ||
            gem2.cell.hasFetter || gem1.cell.hasWhirl || gem2.cell.hasWhirl || gem1.cell.HasDirt || gem2.cell.HasDirt)
        {
            SwapRandomCellGems(gemList);
            return;
        }

        SwapCellGems(gem1, gem2);
    }

    /// <summary>
    /// Exchanges only the cell-to-gem and gem-to-cell links; isFixed is left untouched.
    /// </summary>
    private void SwapCellGems(GemData gem1, GemData gem2)
    {
        CellData cell1 = gem1.cell;
        CellData cell2 = gem2.cell;

        cell1.gem = gem2;
        cell2.gem = gem1;

        gem1.cell = cell2;
        gem2.cell = cell1;
    }

    /// <summary>
    /// Performs at most loopCount swaps. It breaks an in-game triple by swapping its chosen gem
    /// with a random gem of another color, otherwise makes a random swap while no move exists, and
    /// stops once the board has neither problem; loopCount 3 allows at most three swaps.
    /// </summary>
    void CheckGeneratedGems( int loopCount, int rowCount, int colCount, CellData[][] matrix, List<GemData> gemsList)
    {
        if (loopCount == 0)
        {
            return;
        }

        GemData gemNext = FindTripleMatchCenterGemInGame( rowCount, colCount, matrix );

        if (gemNext != null)
        {
            SwapCellGems( gemNext, FindDifferentColorGem( gemNext, gemsList ) );
            CheckGeneratedGems( loopCount - 1, rowCount, colCount, matrix, gemsList );
            return;
        }

        if (this.GetMoveCount(rowCount, colCount, matrix) == 0)
        {
            SwapRandomCellGems( gemsList );

            CheckGeneratedGems( loopCount - 1, rowCount, colCount, matrix, gemsList );
            return;
        }
    }

    /// <summary>
    /// Needs level from an earlier Load, because Clear nulls levelLib and it is read back from
    /// level. Counters come straight from the save rather than being recounted.
    /// </summary>
    public void RestoreFromSave(LevelDataSaver save)
    {
        Clear();

        levelLib = level.levelLib;
        runeCount = save.gems.runeCount;
        coinCount = save.gems.coinCount;
        clewCount = save.gems.clewCount;
        birdCount = save.gems.birdCount;
        timerBombCount = save.gems.timerBombCount;
        fishCount = save.gems.fishCount;

        list.Clear( );

        foreach (GemDataSaver saver in save.gems.saveList)
        {
            GemData gem = new GemData();
            gem.RestoreFromSave(saver);
            // Each gem is relinked to the cell stored in its saver.
            SetGemToCell(gem, saver.cell);
            list.Add(gem);
        }

        // Rebuilds availableTurns for the restored board.
        CheckHasMoves();
    }

    /// <summary>
    /// Leaves the counters and the cell-gem links unchanged.
    /// </summary>
    public void Clear()
    {
        list.Clear();
        levelLib = null;
        this.availableTurns.Clear();
        hasTimerBombsStartPositions = false;
        hasSnitchPositions = false;
    }

    /// <summary>
    /// Picks one of the hits from the latest GetMoveCount; each entry is a gem list as recorded
    /// there.
    /// </summary>
    public List<GemData> GetRandomTurnVariant()
    {
        return this.availableTurns.GetRandomElement();
    }

    /// <summary>
    /// Exchanges cell links without testing whether the swap is legal.
    /// </summary>
    public void Swap(GemData firstGem, GemData secondGem)
    {
        this.SwapCellGems( firstGem, secondGem );
    }
}
