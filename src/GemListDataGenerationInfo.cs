/*
 * Fills a level's cells with their starting gems. PrepareCells sorts the usable cells into
 * candidate lists. Generate then places special gems into random empty candidates and fills the
 * remaining work cells with simple gems, cycling through the level's colors. Every placed gem is
 * recorded together with the callback that disposes of it, so Reset can detach and release them
 * and PushGemsToList can hand them out. PrepareCells must run before Generate, because Generate
 * reads only the lists that PrepareCells fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PFExtensions;

public class GemListDataGenerationInfo
{
    /// <summary>
    /// Every cell that passes the exclusion filter in PrepareCells; each other per-instance list
    /// below is a subset of it.
    /// </summary>
    public List<CellData> workCells = new List<CellData>();
    public List<CellData> freeCells = new List<CellData>();
    public List<CellData> freeCellsWithoutIvy = new List<CellData>();
    public List<CellData> generatorCells = new List<CellData>();

	public List<CellData> movableGarbageStartPositionCells = new List<CellData>();
	public List<CellData> antilineGarbageStartPositionCells = new List<CellData>();
	public List<CellData> birdStartPositionCells = new List<CellData>();
	public List<CellData> timerBombStartPositionCells = new List<CellData>();
	public List<CellData> ivyCells = new List<CellData>();
	/// <summary>
	/// Static, so one list is shared by every instance; Generate only reads it.
	/// </summary>
	public static List<CellData> snitchGeneratorCells = new List<CellData>();
	public List<CellData> snitchCells = new List<CellData>();

	/// <summary>
	/// One entry per gem this instance placed, in placement order; Reset and PushGemsToList both
	/// walk it.
	/// </summary>
	List<GemListDataGenerationGemInfo> generatedGemInfos = new List<GemListDataGenerationGemInfo>();

    public GemListDataGenerationInfo()
    {
		
    }

    public void PrepareCells(List<CellData> sourceCellList)
    {
        foreach(CellData c in sourceCellList)
        {
			// A cell that has both a snitch and a timer-bomb start position is dropped from every
			// list, not just one of them.
			if(!c.enabled || c.block != null || c.hasQuicksand || c.chest != null || (c.hasSnitch && c.hasTimerBombStartPosition)) 
            {
                continue;
            }
			workCells.Add(c);
            if(c.hasGenerator)
            {
                generatorCells.Add(c);
            }
			// Fettered, whirl and dirt cells stay in workCells, so they still receive simple gems,
			// but no color bombs, coins or clews.
			if (!c.hasFetter && !c.hasWhirl && !c.HasDirt)
			{
				freeCells.Add(c);
			}
			if (c.hasMovableGarbageStartPosition) 
			{
				movableGarbageStartPositionCells.Add (c);
			}
			if (c.hasAntilineGarbageStartPosition) 
			{
				antilineGarbageStartPositionCells.Add (c);
			}
			if (c.hasBirdStartPosition) 
			{
				birdStartPositionCells.Add (c);
			}
			if (c.hasTimerBombStartPosition) 
			{
				timerBombStartPositionCells.Add (c);
			}
			if (c.hasIvy)
			{
				ivyCells.Add (c);
			}
			if (c.hasSnitch)
			{
				snitchCells.Add (c);
			}
		}
		// Runs after the loop because it needs the complete ivyCells list.
		FormFreeCellsWithoutIvy ();
    }

	/// <summary>
	/// Keeps only the free cells outside every ivy's 4x3 footprint. If freeCells is empty,
	/// freeCellsWithoutIvy is left as it was.
	/// </summary>
	public void FormFreeCellsWithoutIvy()
	{
		if (freeCells != null && freeCells.Count > 0) 
		{
			if (ivyCells.Count > 0)
			{
				foreach (CellData freeCell in freeCells) 
				{
					if (!IvyMechanics.IsCellInMechanicArea (ivyCells, freeCell.row, freeCell.col))
					{
						freeCellsWithoutIvy.Add(freeCell);
					}
				}
			}
			else 
			{
				// With no ivy, the same list instance is used rather than a copy.
				freeCellsWithoutIvy = freeCells;
			}
		}
	}

    /// <summary>
    /// The order of the calls matters: a step can only use cells whose gem is still null, so
    /// earlier steps claim cells first, and simple gems fill whatever is left.
    /// </summary>
    public void Generate(LevelData level)
    {	
        // Must run before any placement so that cells next to a hungry cat already have canHaveGem
        // false.
        checkHungryCat(level);

        if(level.hasRunesForGeneration && level.levelLib.isFreeGreneration)
        {
            // With the default count this places at most one rune per Generate call.
            TryGenerateGems(generatorCells, level.PopRuneForGeneration, level.PushRuneForGeneration);
        }
		if (level.cells.hasMovableGarbageStartPosition)
		{
			TryGenerateGems(movableGarbageStartPositionCells, PopMovableGarbageGem, PushMovableGarbageGem, level.cells.GetMovableGarbageStartPositions().Count);
		}
		if (level.cells.hasAntilineGarbageStartPosition)
		{
			TryGenerateGems(antilineGarbageStartPositionCells, PopAntilineGarbageGem, PushAntilineGarbageGem, level.cells.GetAntilineGarbageStartPositions().Count);
		}
		if (level.hasBirdForGeneration)
		{
			TryGenerateGems(birdStartPositionCells, level.PopBirdForGeneration, level.PushBirdForGeneration, level.cells.GetBirdStartPosition().Count);
		}
		if (level.hasTimerBombs)
		{
			// The count equals the number of start cells, so every timer-bomb start cell is tried.
			TryGenerateGems(timerBombStartPositionCells, level.PopTimerBombForGeneration, level.PushTimerBombForGeneration, timerBombStartPositionCells.Count);
		}
        if(level.hasColorBombsForGeneration)
        {
            TryGenerateGems(freeCellsWithoutIvy, level.PopColorBombForGeneration, level.PushColorBombForGeneration);
        }
		if(level.hasCoinsForGeneration)
        {
            TryGenerateGems(freeCellsWithoutIvy, level.PopCoinForGeneration, level.PushCoinForGeneration);
        }
		if(level.hasClewForGeneration)
        {
            TryGenerateGems(freeCellsWithoutIvy, level.PopClewForGeneration, level.PushClewForGeneration);
        }
		// Creates one ivy mechanic per ivy cell and then clears the level flag, so a second
		// Generate on the same level does not create them again.
		if (level.hasIvy)
		{
			foreach(CellData c in ivyCells) 
			{
				IvyMechanics.Create (c);
			}
			level.hasIvy = false;
		}
		if (level.HasSnitchGenerator) {
			foreach(CellData c in GemListDataGenerationInfo.snitchGeneratorCells) 
			{
				SnitchMechanics.Create (c);
			}
			level.HasSnitchGenerator = false;
		}
		if (level.HasSnitch)
		{
			TryGenerateGems(snitchCells, level.PopSnitchStart, level.PushSnitchForGeneration, snitchCells.Count);
		}
		if (level.HasFishForGeneration)
		{
			// At most one fish, placed in a random generator cell.
			TryGenerateGems(generatorCells, level.PopFishForGeneration, level.PushFishForGeneration, 1);
		}
		
        // Runs last, so that special gems keep the cells they were given.
        TryGenerateSimpleGems(level);
    }

	private GemData PopMovableGarbageGem()
	{
		GemData gemData = new GemData ();
		gemData.LoadMovableGarbage ();
		return gemData;
	}

	private void PushMovableGarbageGem(GemData gem)
	{
		gem.Cleanup ();
	}

	private GemData PopAntilineGarbageGem()
	{
		GemData gemData = new GemData ();
		gemData.LoadAntilineGarbage ();
		return gemData;
	}

	private void PushAntilineGarbageGem(GemData gem)
	{
		gem.Cleanup ();
	}

    private void PushSimpleGem(GemData gem)
    {
        gem.Cleanup();
    }

    /// <summary>
    /// Picks a fresh random cell on each iteration and calls popFunc only once a cell is found. It
    /// stops early when no eligible cell is left, so fewer than count gems may be placed.
    /// </summary>
    private void TryGenerateGems(List<CellData> cellList, Func<GemData> popFunc, Action<GemData> pushFunc, int count = 1)
    {
        for(int i = 0; i < count; i++)
        {
            CellData generatorCell = GetRandomCellWithoutGem(cellList);
            // A null result means the list was empty; the remaining iterations are skipped.
            if(generatorCell == null)
            {
                return;
            }
            GemData gem = popFunc();

            SetGemToCell(gem, generatorCell);

            generatedGemInfos.Add(new GemListDataGenerationGemInfo(gem, pushFunc));
        }
    }

    /// <summary>
    /// Returns null for an empty list; otherwise picks randomly among the cells that are still
    /// eligible.
    /// </summary>
    private CellData GetRandomCellWithoutGem(List<CellData> list)
	{
		if(list.Count == 0)
        {
            return null;
        }

		List<CellData> filteredFreeCells = new List<CellData>();
		foreach(CellData c in list)
		{
			// A cell is eligible only if it has no gem, is not a bubble start position, and has
			// not been blocked (for example, by checkHungryCat).
			if (c.gem == null && !c.hasBubbleStartPosition && c.canHaveGem)
			{
				filteredFreeCells.Add(c);
			}
		}
        return filteredFreeCells.GetRandomElement();
    }

    private void checkHungryCat(LevelData level)
    {
        List<CellData> hungryCatPositionCell = new List<CellData>();
        foreach(CellData c in level.cells.list)
        {
            if(c.hasHungryCatPosition)
            {
                hungryCatPositionCell.Add(c);
            }
        }
        foreach(CellData catPositionCell in hungryCatPositionCell)
        {
			List<CellData> catCells = catPositionCell.GetNeighborsList(true);
            foreach(CellData c in catCells)
            {
                c.canHaveGem = false;
            }
        }
    }

    /// <summary>
    /// Links the gem and the cell both ways and pins the gem; GemListDataGenerationGemInfo.Reset
    /// undoes the pin and the gem's link.
    /// </summary>
    private void SetGemToCell(GemData gem, CellData cell)
    {
        gem.cell = cell;
        cell.gem = gem;
        gem.isFixed = true;
    }

    /// <summary>
    /// Fills each remaining empty work cell. The cells are shuffled, and colors are assigned
    /// round-robin from a random starting index, which spreads the colors evenly across the board.
    /// </summary>
    private void TryGenerateSimpleGems(LevelData level)
    {
        List<CellData> genericCells = new List<CellData>();
        foreach(CellData c in workCells)
        {
            if(c.gem == null)
            {
                genericCells.Add(c);
            }
        }
        // Shuffling keeps the color cycle from following the board's cell order.
        ArrayHelper.Shuffle<CellData>(genericCells);

        List<int> colors = level.levelLib.colors;
        int colorCount = colors.Count;
        // For example, with colors [4, 7, 9] and a starting index of 2, the cells get 9, 4, 7, 9,
        // and so on.
        int colorIndex = UnityEngine.Random.Range(0, colorCount);

        foreach(CellData c in genericCells)
        {
			// Cells that must be filled on start stay empty here, and skipping one does not
			// advance the color index.
			if (c.mustBeFillOnStart)
			{
				continue;
			}
            int colorId = colors[colorIndex];
            // The modulo wraps the index back to the first color after the last one.
            colorIndex = (colorIndex + 1) % colorCount;

            GemData gem = new GemData();
            if(ColorLibrary.instance.GetItem(colorId) == null)
                Debug.Log(colorId);
            gem.LoadSimple(ColorLibrary.instance.GetItem(colorId));
            SetGemToCell(gem, c);
            generatedGemInfos.Add(new GemListDataGenerationGemInfo(gem, PushSimpleGem));
        }
    }

    /// <summary>
    /// Each gem is unpinned, detached and passed to its push callback before the list is cleared.
    /// Every work cell's gem is then nulled, so the cells are empty for the next Generate.
    /// </summary>
    public void Reset()
    {
        foreach(GemListDataGenerationGemInfo info in generatedGemInfos)
        {
            info.Reset();
        }
        generatedGemInfos.Clear();

        // Clears every work cell, not only the cells that received a generated gem.
        foreach(CellData c in workCells)
        {
            c.gem = null;
        }
    }

    /// <summary>
    /// Appends the gems in placement order without clearing the target list first.
    /// </summary>
    public void PushGemsToList(List<GemData> list)
    {
        foreach(GemListDataGenerationGemInfo info in generatedGemInfos)
        {
            list.Add(info.gem);
        }
    }
}

/// <summary>
/// Pairs a generated gem with the callback that disposes of it when generation is undone.
/// </summary>
public class GemListDataGenerationGemInfo
{
    public GemData gem {get; private set;}
    private Action<GemData> pushFunc;

    public GemListDataGenerationGemInfo(GemData gem, Action<GemData> pushFunc)
    {
        this.gem = gem;
        this.pushFunc = pushFunc;
    }

    /// <summary>
    /// The gem is unpinned and detached before pushFunc runs, so the callback receives a gem that
    /// no longer points at a cell.
    /// </summary>
    public void Reset()
    {
        gem.isFixed = false;
        gem.cell = null;
        pushFunc(gem);
    }
}
