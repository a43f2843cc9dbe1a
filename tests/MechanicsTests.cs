using System.Linq;
using Xunit;

/// <summary>
/// The board's mechanics on the library's levels that place them: each played with a swap through
/// the gems' views (see LevelTests).
/// </summary>
public class MechanicsTests
{
    static readonly string[] Plain =
    {
        "12341234",
        "34123412",
        "12341234",
        "34123412",
        "12341234",
        "34123412",
        "12341234",
        "34123412",
        "12341234",
    };

    /// <summary>
    /// Colours the simple gems after the rows (Plain where a row is not given); the other pieces
    /// and the empty cells stay as the level has them.
    /// </summary>
    internal static void Paint(LevelData level, params (int row, string cells)[] changes)
    {
        // The first board is shuffled unseeded (ArrayHelper); from the painted board on, the refills
        // repeat.
        UnityEngine.Random.InitState(1);
        string[] rows = (string[])Plain.Clone();
        foreach ((int row, string cells) in changes)
        {
            rows[row] = cells;
        }
        foreach (CellData cell in level.cells.list)
        {
            if (cell.gem != null && GemLibrary.instance.IsSimpleItem(cell.gem.libItem))
            {
                cell.gem.SetColor(ColorLibrary.instance.GetItem(rows[cell.row][cell.col] - '0'));
            }
        }
    }

    static CellData Cell(LevelData level, int row, int col) => level.cells.matrix[row][col];

    static GemData Gem(LevelData level, int row, int col) => level.cells.matrix[row][col].gem;

    [Fact]
    public void BlocksChestsAndDirtTakeAHitFromAMatchNextToThem()
    {
        LevelData level = LevelTests.Open(7);
        Paint(level, (4, "11213234"));
        LevelTests.Swap(4, 2, 4, 3);

        Assert.Null(Cell(level, 3, 0).block);
        Assert.Equal(3, Cell(level, 3, 1).block.id);
        Assert.Equal(7, Cell(level, 5, 2).chest.id);
        Assert.NotNull(Gem(level, 3, 0));
        int treasures = level.currentChestTreasureCount;

        Paint(level, (4, "11213234"));
        LevelTests.Swap(4, 2, 4, 3);

        Assert.Null(Cell(level, 3, 1).block);
        Assert.Null(Cell(level, 5, 2).chest);
        Assert.True(level.currentChestTreasureCount > treasures);

        level = LevelTests.Open(8);
        Paint(level, (5, "34112312"));
        LevelTests.Swap(5, 4, 4, 4);

        Assert.Null(Cell(level, 6, 2).dirt);
        Assert.Null(Cell(level, 6, 4).dirt);
        Assert.NotNull(Cell(level, 6, 5).dirt);
        Assert.NotNull(Cell(level, 7, 2).dirt);
    }

    [Fact]
    public void SandGrowsFromItsGeneratorUnlessHitAndAFetterHoldsItsGemUntilMatched()
    {
        LevelData level = LevelTests.Open(15);
        GemData fettered = Gem(level, 6, 0);
        GemData taken = Gem(level, 7, 6);

        // A fettered gem is not swapped.
        LevelTests.Swap(6, 0, 5, 0);
        Assert.Equal(level.turnsCount, level.turnsLeft);

        // A turn far from the sand: it spreads next to its generator, over the gem there.
        Paint(level, (0, "11211234"));
        LevelTests.Swap(0, 2, 0, 3);
        Assert.True(Cell(level, 7, 6).hasQuicksand);
        Assert.Null(taken.cell);
        Assert.Null(Gem(level, 7, 6));

        // A match on the fettered gem frees it and keeps it; the sand next to the match goes, and
        // does not spread this turn.
        Paint(level, (5, "34113412"), (6, "11241234"));
        LevelTests.Swap(5, 2, 6, 2);
        Assert.False(Cell(level, 6, 0).hasFetter);
        Assert.NotNull(fettered.cell);
        Assert.False(Cell(level, 7, 0).hasQuicksand);
        Assert.False(Cell(level, 7, 1).hasQuicksand);
        Assert.Single(level.cells.list, c => c.hasQuicksand);
    }

    [Fact]
    public void WhirlsGoNextToAMatchAndComeFromTheirGeneratorChameleonsChangeColourAndTornadosMove()
    {
        LevelData level = LevelTests.Open(11);
        level.levelLib.tornadoDelay = 1;
        level.levelLib.whirlProbability = 1f;
        Paint(level, (0, "12341211"));
        GemData chameleon = Gem(level, 7, 0);

        LevelTests.Swap(0, 5, 0, 4);

        // The whirl next to the match goes, and the level's whirl generator puts one elsewhere.
        Assert.False(Cell(level, 1, 5).hasWhirl);
        Assert.Single(level.cells.list, c => c.hasWhirl);
        Assert.Same(chameleon, Gem(level, 7, 0));
        Assert.Equal(4, chameleon.color.id);
        CellData tornado = level.cells.tornadoCellList.Single();
        Assert.True(tornado.IsNeighbor(Cell(level, 4, 3)));
        Assert.Null(tornado.gem);
        Assert.False(Cell(level, 4, 3).hasTornado);
        Assert.NotNull(Gem(level, 4, 3));
    }

    [Fact]
    public void AGemThroughAPortalWithAConverterFallsOutOfTheEntryAndTakesTheNextColour()
    {
        LevelData level = LevelTests.Open(14);
        Paint(level, (6, "12343234"), (7, "34121312"));
        GemData entering = Gem(level, 3, 0);
        UnityEngine.Transform view = GemsLayer.gemViews[entering].transform;
        UnityEngine.Vector3 start = view.localPosition;

        // The swap as LevelTests.Swap makes it, a frame at a time: the gem is seen falling out below the entry, in
        // its column, before it comes out of the exit and lands in its cell.
        LevelTests.Run("tap Level/playPanel/gemsLayer/GemLayer/gem_7_4");
        LevelTests.Run("tap Level/playPanel/gemsLayer/GemLayer/gem_7_5");
        bool seenFallingOut = false;
        for (int frame = 0; frame < 120; frame++)
        {
            LevelTests.Run("frames 1");
            seenFallingOut |= view.localPosition.x == start.x && view.localPosition.y < start.y;
        }

        Assert.True(seenFallingOut);
        Assert.Equal(4, entering.cell.col);
        Assert.Equal(4, entering.color.id);
        Assert.Equal((entering.cell.col * PlayPanel.CELL_WIDTH, -entering.cell.row * PlayPanel.CELL_HEIGHT),
            ((int)view.localPosition.x, (int)view.localPosition.y));
    }

    [Fact]
    public void ABoardWhoseOnlyMoveGoesThroughAMouseIsShuffled()
    {
        // Level 14, with the paw (level 7 passed): the 3 at (6, 6) would line up with (7, 4) and (7, 5) only by a
        // swap with the mouse at (7, 6), which has no view to swap. The paw's swap makes no line and leaves no move,
        // so the board is shuffled.
        const int PAW = 6;
        LevelTests.Open(14);
        UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, 7), 20000);
        UserData.instance.boosts[PAW] = 1;
        LevelTests.Run("call Level/playPanel Replay");
        LevelTests.Run("wait 5");
        LevelData level = LevelScene.levelData;
        Paint(level, (7, "34123312"));
        Assert.True(GemLibrary.instance.IsMouseItem(Gem(level, 7, 6).libItem));
        GemData[] Threes() => new[] { Gem(level, 7, 4), Gem(level, 7, 5), Gem(level, 6, 6) };
        GemData[] painted = Threes();

        LevelTests.Run("tap Level/playPanel/boostsGrid/boost_" + PAW);
        LevelTests.Swap(0, 0, 0, 1);

        Assert.Equal(0, UserData.instance.boosts[PAW]);
        Assert.NotEqual(painted, Threes());
        Assert.True(level.gems.CheckHasMoves());
    }

    [Fact]
    public void ALineBlastTakesMovableGarbageButNotAntilineGarbage()
    {
        LevelData level = LevelTests.Open(16);
        Paint(level, (3, "34223412"), (6, "21341234"));
        LevelTests.Make(level, 5, 0, GemLibrary.instance.lineItem, 1);
        GemData movable = Gem(level, 5, 1);
        GemData antiline = Gem(level, 5, 6);

        LevelTests.Swap(6, 0, 6, 1);

        Assert.Null(movable.cell);
        Assert.NotNull(antiline.cell);
    }

    [Fact]
    public void AMatchedClewHitsGemsOfItsColourAndASwappedCoinFliesToTheEdge()
    {
        LevelData level = LevelTests.Open(101);
        Paint(level, (4, "12314234"));
        int remaining = level.CalculateColorRemainingCount();

        LevelTests.Swap(4, 3, 4, 4);

        Assert.True(level.CalculateColorRemainingCount() <= remaining - 3 - Controls.instance.blowClewCount);

        level = LevelTests.Open(101);
        Paint(level);
        GemData[] path = { Gem(level, 4, 4), Gem(level, 4, 5), Gem(level, 4, 6), Gem(level, 4, 7) };
        GemData aside = Gem(level, 4, 0);

        LevelTests.Swap(4, 2, 4, 3);

        Assert.All(path, gem => Assert.Null(gem.cell));
        Assert.NotNull(aside.cell);
        Assert.Equal(level.turnsCount - 1, level.turnsLeft);
    }

    [Fact]
    public void ARuneReachingAReceiverIsCarriedOutForTheGuideGoal()
    {
        LevelData level = LevelTests.Open(5);
        int remaining = level.CalculateGuideRemainingCount();
        level.gems.Swap(Gem(level, 0, 2), Gem(level, 6, 2));
        Paint(level, (7, "11211234"));

        LevelTests.Swap(7, 3, 7, 2);

        Assert.Equal(remaining - 1, level.CalculateGuideRemainingCount());
        Assert.DoesNotContain(level.cells.list, c => c.row == 7 && c.gem != null && c.gem.libItem.isGuidable);
    }

    /// <summary>
    /// Two special gems swapped together blast as their pair: two lines the row and the column, two
    /// bombs two cells around, a bomb and a line three rows and three columns, two colour bombs
    /// the whole board.
    /// </summary>
    [Fact]
    public void TwoSwappedSpecialGemsBlastTogether()
    {
        GemLibrary gems = GemLibrary.instance;

        void Combo(GemLibItem first, GemLibItem second, (int row, int col)[] hit, (int row, int col)[] kept)
        {
            // Level 1 is won after a few combos: each starts afresh.
            LevelData level = LevelTests.Open(1);
            Paint(level);
            LevelTests.Make(level, 3, 3, first, 1);
            LevelTests.Make(level, 3, 4, second, 2, true);
            GemData[] hitGems = hit.Select(c => Gem(level, c.row, c.col)).ToArray();
            GemData[] keptGems = kept.Select(c => Gem(level, c.row, c.col)).ToArray();
            LevelTests.Swap(3, 3, 3, 4);
            Assert.All(hitGems, gem => Assert.Null(gem.cell));
            Assert.All(keptGems, gem => Assert.NotNull(gem.cell));
            Assert.Equal(level.turnsCount - 1, level.turnsLeft);
        }

        Combo(gems.lineItem, gems.lineItem, new[] { (3, 0), (3, 7), (0, 4), (7, 4) }, new[] { (7, 0), (7, 7) });
        Combo(gems.bombItem, gems.bombItem, new[] { (1, 2), (5, 6), (5, 2) }, new[] { (7, 0), (7, 7) });
        Combo(gems.bombItem, gems.lineItem, new[] { (2, 0), (4, 7), (7, 3), (7, 5) }, new[] { (7, 0), (7, 7) });
        Combo(gems.colorBombItem, gems.colorBombItem, new[] { (0, 0), (7, 7), (7, 0), (3, 5) }, new (int, int)[0]);
    }
}
