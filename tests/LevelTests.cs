/*
 * Checks a level's match-three rules for a fresh player: finding matches and the special gems they
 * make, swaps, turns, score, stars, goals, time, extra moves and special-gem blasts. Open resets
 * the engine and app, points resources at the repository's src folder and data at a new temp
 * folder, boots the game and opens a level by id. Paint and Make then overwrite the board's gems
 * in place, so each test knows the exact layout. Swap makes moves through console taps on gem
 * views, and the checks read the level data, the play panel's state, or label text from the
 * console's show output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Path prefix of the gem views; each gem's view is named gem_ROW_COL under it.
    /// </summary>
    const string GEMS = "Level/playPanel/gemsLayer/GemLayer/";

    /// <summary>
    /// A fresh player: the game boots, then the level is opened as the map opens it and its board
    /// is put in play once the prestart window has closed by itself.
    /// </summary>
    internal static LevelData Open(int levelId)
    {
        // Resets the engine and builds a new app so no state of an earlier test is carried over.
        Engine.Reset();
        GameRun.NewApp();
        // Walks up from the working directory to the folder holding Game.sln, so the tests must
        // run from somewhere under that folder.
        string dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Settings.Set("resources_path", Path.Combine(dir, "src", "Resources"));
        // Each Open writes to a data folder of its own under the temp path, named by a new GUID.
        Settings.Set("data_path", Path.Combine(Path.GetTempPath(), "level-tests-" + System.Guid.NewGuid().ToString("N")));
        Settings.Set("network", "false");
        // Reloads player prefs once the new settings are in place.
        PlayerPrefs.Reload();
        LibraryManager.instance.CreateLibrary(null);
        Engine.LoadSceneNow("Boot");
        // Two frames let the boot scene start before the level is requested; three more frames and
        // three seconds then let the prestart window close by itself.
        Run("frames 2");
        GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(levelId));
        Run("frames 3");
        Run("wait 3");
        // Returns the open scene's level data, the same object that later steps change.
        return LevelScene.levelData;
    }

    internal static string Run(string line)
    {
        // Each console line's output is captured in a string so tests can search label text in it.
        StringWriter output = new StringWriter();
        GameConsole.Execute(line, output);
        return output.ToString();
    }

    /// <summary>
    /// Gives the board the colours of the rows (one digit a cell, a colour id), all simple gems; a cell
    /// with no gem stays empty.
    /// </summary>
    static void Paint(LevelData level, params string[] rows)
    {
        // Row is the index in the array and column the index in the string, so every string must
        // fit within the board.
        for (int row = 0; row < rows.Length; row++)
        {
            for (int col = 0; col < rows[row].Length; col++)
            {
                GemData gem = level.cells.matrix[row][col].gem;
                // A cell without a gem stays empty and its digit is ignored.
                if (gem == null) continue;
                // Turns the gem into a simple one before colouring, which clears any special kind;
                // each digit minus '0' gives the colour id, so '3' gives 3.
                gem.Transform(GemLibrary.instance.simpleItem);
                gem.SetColor(ColorLibrary.instance.GetItem(rows[row][col] - '0'));
            }
        }
    }

    // No line of three, no move making one except those the tests paint in.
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
    };

    /// <summary>
    /// Copies Plain and replaces whole rows by index, leaving Plain itself unchanged for later
    /// tests; With((0, "11141234")) is Plain with a first row that starts with three 1s.
    /// </summary>
    static string[] With(params (int row, string cells)[] changes)
    {
        string[] rows = (string[])Plain.Clone();
        foreach ((int row, string cells) in changes)
        {
            rows[row] = cells;
        }
        return rows;
    }

    internal static void Swap(int row1, int col1, int row2, int col2)
    {
        // A swap is two taps, first gem then its neighbour, followed by four seconds for matches,
        // falls and refills to settle.
        Run("tap " + GEMS + "gem_" + row1 + "_" + col1);
        Run("tap " + GEMS + "gem_" + row2 + "_" + col2);
        Run("wait 4");
    }

    static GemLibItem GroupSpecial(LevelData level)
    {
        bool isVertical;
        int comboType;
        // Expects exactly one match on the board, since Single throws otherwise, and returns the
        // special gem that group makes, or null for none; the direction and combo outputs are
        // dropped.
        return PlayPanel.GetGroupSpecial(PlayPanel.FindMatches(level.cells).Single(), out isVertical, out comboType);
    }

    [Fact]
    public void MatchesAreFoundAndMakeTheirSpecialGem()
    {
        LevelData level = Open(1);
        GemLibrary gems = GemLibrary.instance;

        Paint(level, Plain);
        Assert.Empty(PlayPanel.FindMatches(level.cells));

        // Three 1s in a row form one group of three cells and make no special gem.
        Paint(level, With((0, "11141234")));
        Assert.Equal(3, PlayPanel.FindMatches(level.cells).Single().cells.Count);
        Assert.Null(GroupSpecial(level));

        Paint(level, With((0, "11114234")));
        // Four in a row makes a line gem, and five a colour bomb.
        Assert.Equal(gems.lineItem, GroupSpecial(level));

        Paint(level, With((0, "11111234")));
        Assert.Equal(gems.colorBombItem, GroupSpecial(level));

        // An L: three across and three down sharing the corner.
        Paint(level, With((0, "11141234"), (1, "14123412"), (2, "12341234")));
        PlayPanel.MatchGroup corner = PlayPanel.FindMatches(level.cells).Single();
        // The across and down lines share the corner at (0,0), so 3 + 3 - 1 = 5 cells form one
        // group, which makes a bomb.
        Assert.Equal(5, corner.cells.Count);
        Assert.Equal(gems.bombItem, GroupSpecial(level));
    }

    [Fact]
    public void ASwapThatMatchesScoresUsesATurnAndTheBoardRefills()
    {
        LevelData level = Open(1);
        // Row 0 has 1,1 then a 2 at column 2, and row 1 has 1s at columns 2 and 3; swapping (0,2)
        // with (1,2) gives 1-1-1 on row 0 and leaves row 1 as 3,4,2,1 with no match.
        Paint(level, With((0, "11241234"), (1, "34113412")));
        int turns = level.turnsLeft;

        Swap(0, 2, 1, 2);

        Assert.Equal(turns - 1, level.turnsLeft);
        // The score is only required to reach at least 60, since the refill can add cascades.
        Assert.True(level.score >= 60);
        Assert.All(level.cells.list, cell => Assert.NotNull(cell.gem));
        // After the refill all 64 cells hold a gem, there are 64 gem views, and each gem points
        // back to its own cell.
        Assert.Equal(64, GemsLayer.gemViews.Count);
        Assert.All(level.cells.list, cell => Assert.Equal(cell, cell.gem.cell));
        // The score label's text, printed in quotes by show, matches the level score.
        Assert.Contains("\"" + level.score + "\"", Run("show Level/playPanel/scoreLabel"));
    }

    [Fact]
    public void ASwapThatMatchesNothingGoesBackAndCostsNoTurn()
    {
        // The board may start with a line (here on row 7): a swap that makes none of its own still goes back.
        LevelData level = Open(1);
        Paint(level, With((7, "22241234")));
        // The gem at (0,0) is kept to check that the same object is back there after the swap.
        GemData first = level.cells.matrix[0][0].gem;
        int turns = level.turnsLeft;

        Swap(0, 0, 0, 1);

        // No turn is used, no points are scored, and the first gem is back in place.
        Assert.Equal(turns, level.turnsLeft);
        Assert.Equal(0, level.score);
        Assert.Same(first, level.cells.matrix[0][0].gem);
    }

    [Fact]
    public void StarsComeFromThePoints()
    {
        LevelData level = Open(1);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        // Starts the score just under 3000 so the match carries it over: 2999 still gives two
        // stars and 3000 gives three.
        level.score = 2990;

        Swap(0, 2, 1, 2);

        Assert.Contains("\"3\"", Run("show Level/playPanel/starsLabel"));
        Assert.Equal(2, level.levelLib.GetCompleteStarsCount(2999));
        Assert.Equal(3, level.levelLib.GetCompleteStarsCount(3000));
    }

    [Fact]
    public void MeetingTheGoalsWinsAndSavesTheResult()
    {
        LevelData level = Open(1);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        // Goals are left just short: 1000 points and 14 gems of colour 1 counted, so the swap's
        // three 1s reach the 15 that level 1 asks for.
        level.score = 1000;
        for (int i = 0; i < 14; i++)
        {
            level.AddCollectedColor(ColorLibrary.instance.GetItem(1));
        }

        Swap(0, 2, 1, 2);

        Assert.True(PlayPanel.instance.isFinished);
        Assert.NotNull(UserData.instance.levelStatistics.GetStatistics(1));
        Assert.NotNull(GameObject.Find("WindowLevelWin(Clone)"));
    }

    [Fact]
    public void RunningOutOfTurnsOffersMoreOnceThenLoses()
    {
        LevelData level = Open(1);
        // Row 0 already holds 2-2-2 and a 4 at column 3; swapping that 4 with the 2 below makes
        // four 2s across.
        Paint(level, With((0, "22241234"), (1, "34123412")));
        // Leaves exactly one turn, so this swap uses the last one.
        level.useTurns = level.turnsCount - 1;

        Swap(0, 3, 1, 3);

        // Running out of turns does not end the level yet: the extra-moves offer opens first, and
        // closing it ends the level unwon, saving no result and leaving only the fail window.
        Assert.True(level.turnsLeft <= 0);
        Assert.False(PlayPanel.instance.isFinished);
        GameObject offer = GameObject.Find("WindowAdditionalMoves(Clone)");
        Assert.NotNull(offer);
        offer.SendMessage("OnCloseClick");
        Run("wait 2");

        Assert.True(PlayPanel.instance.isFinished);
        Assert.Null(UserData.instance.levelStatistics.GetStatistics(1));
        Assert.Single(GameRun.Children("UI Root/Panel"), window => window.name == "WindowLevelFail(Clone)");
    }

    [Fact]
    public void ExtraMovesBoughtOnTheLastTurnGoOnWithTheLevelUntilItIsWon()
    {
        LevelData level = Open(1);
        UserData.instance.money.AddCount("currency2", 100);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        // Money for the moves, and one turn left so the matching swap uses it.
        level.useTurns = level.turnsCount - 1;

        Swap(0, 2, 1, 2);
        Run("tap UI Root/Panel/WindowAdditionalMoves(Clone)/view/buyBtn");
        Run("wait 2");

        // Buying gives exactly five turns once the last one is spent; the next swap, with 15 of
        // colour 1 already counted, uses one of them, leaving four, and wins.
        Assert.Equal(5, level.turnsLeft);
        Assert.False(PlayPanel.instance.isFinished);
        Assert.Null(GameObject.Find("WindowLevelFail(Clone)"));

        Paint(level, With((0, "11241234"), (1, "34113412")));
        level.score = 1000;
        for (int i = 0; i < 15; i++)
        {
            level.AddCollectedColor(ColorLibrary.instance.GetItem(1));
        }
        Swap(0, 2, 1, 2);

        Assert.Equal(4, level.turnsLeft);
        Assert.NotNull(GameObject.Find("WindowLevelWin(Clone)"));
        Assert.Null(GameObject.Find("WindowLevelFail(Clone)"));
    }

    [Fact]
    public void EachColourGoalCounterCountsDownItsOwnColour()
    {
        // Level 3: 20 gems of colour 2 and 20 of colour 3 (its top row has no corners); a line of colour 2.
        LevelData level = Open(3);
        Assert.Contains("gems_2 20 | gems_3 20", Run("show Level/playPanel/goalsLabel"));
        // Swapping the 4 at (0,3) with the 2 at (0,4) gives 1,2,2,2 on row 0: three gems of colour
        // 2, so that counter goes from 20 to 17.
        Paint(level, With((0, "12242341")));
        // A fixed random seed makes the refill, and the counts that follow, repeat from run to
        // run.
        UnityEngine.Random.InitState(1);

        Swap(0, 3, 0, 4);

        Assert.Contains("gems_2 17 | gems_3 20", Run("show Level/playPanel/goalsLabel"));
    }

    [Fact]
    public void ATimeLevelCountsDownGainsSecondsFromAnExtraTimeGemAndFailsWhenTheTimeIsOut()
    {
        // Level 18 gives 90 seconds, which run once the prestart window has closed.
        LevelData level = Open(18);
        float start = level.timeLeft;
        // Some of the 90 seconds pass during Open, hence the range of 80 to 90.
        Assert.InRange(start, 80f, 90f);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        // The gem made at (0,0) from library item 5 in colour 1 is in the row-0 match, so the swap
        // takes it; the clock must then show the start less about four seconds of swap, plus the
        // extra time bonus, within 0.2 s.
        Make(level, 0, 0, GemLibrary.instance.GetItem(5), 1);
        UnityEngine.Random.InitState(1);

        Swap(0, 2, 1, 2);

        Assert.InRange(level.timeLeft, start - 4.2f + Controls.instance.extraTimeBonus, start - 4f + Controls.instance.extraTimeBonus);
        // The turns label shows the time left, rounded up.
        Assert.Contains("\"" + Mathf.CeilToInt(level.timeLeft) + "\"", Run("show Level/playPanel/turnsLabel"));

        // Waits one second past the time left so the clock runs out: the offer appears with time
        // at exactly zero, and closing it leaves the fail window.
        Run("wait " + Mathf.CeilToInt(level.timeLeft + 1));
        GameObject offer = GameObject.Find("WindowAdditionalMoves(Clone)");
        Assert.NotNull(offer);
        Assert.Equal(0f, level.timeLeft);
        offer.SendMessage("OnCloseClick");
        Run("wait 2");

        Assert.Single(GameRun.Children("UI Root/Panel"), window => window.name == "WindowLevelFail(Clone)");
    }

    /// <summary>
    /// Changes the gem already in the cell, in place, to the given kind, direction and colour and
    /// returns it; the cell must hold a gem.
    /// </summary>
    internal static GemData Make(LevelData level, int row, int col, GemLibItem item, int colorId, bool isVertical = false)
    {
        GemData gem = level.cells.matrix[row][col].gem;
        gem.Transform(item, isVertical);
        gem.SetColor(ColorLibrary.instance.GetItem(colorId));
        return gem;
    }

    [Fact]
    public void SpecialGemsBlastAsTheirKind()
    {
        // A line gem across in a match takes its whole row: four gems of colour 1 there, not three.
        LevelData level = Open(1);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        Make(level, 0, 0, GemLibrary.instance.lineItem, 1);
        Swap(0, 2, 1, 2);
        // Level 1 asks for 15 of colour 1, so taking four from row 0 leaves 11 at most.
        Assert.True(level.CalculateColorRemainingCount() <= 11);

        // A colour bomb swapped with a gem takes every gem of that colour (16 of colour 1).
        level = Open(1);
        Paint(level, Plain);
        // The colour bomb at (0,1) is swapped with the 1 at (0,0), and all sixteen 1s of the plain
        // board go, which covers the goal of 15; the swap costs one turn.
        Make(level, 0, 1, GemLibrary.instance.colorBombItem, 2);
        Swap(0, 1, 0, 0);
        Assert.Equal(0, level.CalculateColorRemainingCount());
        Assert.Equal(level.turnsCount - 1, level.turnsLeft);
    }

    [Fact]
    public void AMatchOnShellsBreaksThemAndTheGoalCountsDown()
    {
        LevelData level = Open(4);
        Paint(level, With((3, "11241234"), (4, "34113412")));
        // Level 4's goal counts 16 shells; the same three-in-a-row, moved to rows 3 and 4, breaks
        // some of them, leaving at most 13, and the label shows the remaining count.
        Assert.Contains("shells 16", Run("show Level/playPanel/goalsLabel"));

        Swap(3, 2, 4, 2);

        Assert.True(level.GetShellRemainingCount() <= 13);
        Assert.Contains("shells " + level.GetShellRemainingCount(), Run("show Level/playPanel/goalsLabel"));
    }

    [Fact]
    public void AMatchedBirdFliesForTheBirdGoals()
    {
        LevelData level = Open(9);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        // A bird gem in colour 1 at (0,0) is part of the row-0 match; afterwards two birds remain
        // for the bird goal and one for the colour-bird goal.
        Make(level, 0, 0, GemLibrary.instance.birdItem, 1);

        Swap(0, 2, 1, 2);

        Assert.Equal(2, level.GetBirdRemainingCount());
        Assert.Equal(1, level.CalculateColorBirdRemainingCount());
    }

    [Fact]
    public void ATimerBombAtTheEndOfItsCountBlowsAndTheLevelIsLost()
    {
        LevelData level = Open(10);
        Paint(level, With((0, "11241234"), (1, "34113412")));
        GemData bomb = Make(level, 5, 5, GemLibrary.instance.timerBombItem, 4);
        bomb.timerCount = 1;
        // Make only changes the gem, so the bomb is added to the level's timer list by hand; with
        // a count of one, the next swap runs it out and the level is lost.
        level.TimerBombs.Add(bomb);

        Swap(0, 2, 1, 2);
        Run("wait 3");

        Assert.True(PlayPanel.instance.isFinished);
        Assert.NotNull(GameObject.Find("WindowLevelFail(Clone)"));
    }
}
