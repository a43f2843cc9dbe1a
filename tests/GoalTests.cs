using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each goal type on its level of the library: the last turn's match that meets the goal wins, the same match with
/// the goal not met loses, and the play panel's goal counter shows what is left.
/// </summary>
public class GoalTests
{
    const string GEMS = "Level/playPanel/gemsLayer/GemLayer/";

    static LevelData Open(int levelId)
    {
        LevelData level = LevelTests.Open(levelId);
        Run("wait 1");
        return level;
    }

    static string Run(params string[] lines) => string.Concat(lines.Select(LevelTests.Run));

    static ColorLibItem Color(int id) => ColorLibrary.instance.GetItem(id);

    /// <summary>
    /// The coloured gems (a snitch aside) become simple gems in a pattern of colours 1-4 with no line of three; the
    /// level's other pieces stay.
    /// </summary>
    static void Paint(LevelData level)
    {
        foreach (CellData cell in level.cells.list.Where(c => c.gem != null && c.gem.libItem.isColored && !GemLibrary.instance.IsSnitchItem(c.gem.libItem)))
        {
            cell.gem.Transform(GemLibrary.instance.simpleItem);
            cell.gem.SetColor(Color((cell.col + (cell.row % 2) * 2) % 4 + 1));
        }
    }

    static GemData Make(LevelData level, int row, int col, GemLibItem item, int colorId = 5)
    {
        GemData gem = level.cells.matrix[row][col].gem;
        gem.Transform(item, false);
        gem.SetColor(Color(colorId));
        return gem;
    }

    /// <summary>
    /// A line of colour 5 from (row, col), of the length, made by the player's swap of its second gem with the one
    /// dRow rows away.
    /// </summary>
    static void Line(LevelData level, int row, int col, int length, int dRow)
    {
        for (int c = col; c < col + length; c++)
        {
            level.cells.matrix[c == col + 1 ? row + dRow : row][c].gem.SetColor(Color(5));
        }
        Run("tap " + GEMS + "gem_" + row + "_" + (col + 1), "tap " + GEMS + "gem_" + (row + dRow) + "_" + (col + 1), "wait 4");
    }

    /// <summary>
    /// On the level's last turn, with the first star's points, the play (met: the goal is met by it) wins, and
    /// otherwise loses once the offer of more turns is closed; the goal counter shows the label with 0 left only
    /// when met.
    /// </summary>
    static void AssertGoal(int levelId, string label, Action<LevelData, bool> play)
    {
        foreach (bool met in new[] { true, false })
        {
            LevelData level = Open(levelId);
            level.score = level.levelLib.gradingPoints[0];
            level.useTurns = level.turnsCount - 1;
            Paint(level);
            // The pieces falling in after the play come from a random of their own, started alike on each run.
            UnityEngine.Random.InitState(1);
            play(level, met);
            Run("wait 3");
            GameObject.Find("WindowAdditionalMoves(Clone)")?.SendMessage("OnCloseClick");
            Run("wait 2");

            Assert.Equal(met, GameObject.Find("WindowLevelWin(Clone)") != null);
            Assert.Equal(!met, GameObject.Find("WindowLevelFail(Clone)") != null);
            Assert.Equal(met, Run("show Level/playPanel/goalsLabel").Contains(label + " 0"));
        }
    }

    [Fact]
    public void GuideRunesAtTheReceiversWin()
    {
        // Level 5: two runes 6 and a rune 10 to bring down to the receivers of the bottom row; each counts for its own goal.
        AssertGoal(5, "dropDown_10", (level, met) =>
        {
            foreach (int col in met ? new[] { 5, 6, 7 } : new[] { 6, 7 })
            {
                level.cells.matrix[7][col].gem.Transform(GemLibrary.instance.GetItem(met && col == 7 ? 10 : 6));
            }
            Line(level, 3, 0, 3, 1);
        });
    }

    [Fact]
    public void ShellGoalsWinWhenTheLastShellBreaks()
    {
        // Level 4 breaks 16 shells, level 8 all of its shells, colour shells only by their colour.
        foreach (int levelId in new[] { 4, 8 })
        {
            AssertGoal(levelId, "shells", (level, met) =>
            {
                CellData kept = level.cells.list.First(c => c.shell != null && c.shellColor == null && c.row > 0);
                foreach (CellData cell in level.cells.list.Where(c => met && c.shell != null))
                {
                    while (cell.shell != null && (cell != kept || cell.shell.nextCellElement != 0)) cell.HitShell(cell.shellColor);
                }
                Line(level, kept.row, Math.Min(kept.col, level.cells.colCount - 3), 3, -1);
            });
        }
    }

    [Fact]
    public void BirdGoalsCountTheBirdsThatFlew()
    {
        // Level 9: three birds, two of them of colour 1.
        AssertGoal(9, "bird", (level, met) =>
        {
            level.AddBirdCollected(Color(1));
            if (met) level.AddBirdCollected(Color(1));
            Make(level, 3, 0, GemLibrary.instance.birdItem);
            Line(level, 3, 0, 3, 1);
        });
    }

    [Fact]
    public void TimerBombGoalWinsWhenTheLastBombIsDefused()
    {
        // Level 10: four timer bombs to take off the board before they blow.
        AssertGoal(10, "timerBomb", (level, met) =>
        {
            for (int i = 0; i < (met ? 3 : 2); i++) level.AddTimerBombDefused(new GemData());
            Make(level, 4, 0, GemLibrary.instance.timerBombItem).timerCount = 5;
            Line(level, 4, 0, 3, 1);
        });
    }

    [Fact]
    public void LevelTenIsWonOnceItsTimerBombsAreDefused()
    {
        // Two timer bombs are placed and the refill brings the others, timerBombMaxInterval turns apart: each is
        // matched while its count runs, and a plain line on row 6 is played while none is on the board.
        LevelData level = Open(10);
        level.score = level.levelLib.gradingPoints[0];
        for (int turn = 0; turn < 20 && !PlayPanel.instance.isFinished; turn++)
        {
            MechanicsTests.Paint(level);
            CellData bomb = level.TimerBombs.Select(b => b.cell).FirstOrDefault(c => c != null) ?? level.cells.matrix[6][0];
            Line(level, bomb.row, bomb.col > 5 ? bomb.col - 2 : bomb.col, 3, bomb.row < 7 ? 1 : -1);
        }
        Run("wait 3");

        Assert.Equal(0, level.CalculateTimerBombRemainingCount());
        Assert.NotNull(GameObject.Find("WindowLevelWin(Clone)"));
    }

    [Fact]
    public void ComboGoalsCountTheFiguresMade()
    {
        // Level 6: figures of each kind; the last one missing is a line of four across.
        AssertGoal(6, "lineOfFourHor", (level, met) =>
        {
            foreach (ComboLevelCondition combo in level.levelLib.conditions.combo)
            {
                int made = combo.comboCount - (combo.comboType == (int)ComboTypes.COMBO_TYPE_FOUR_HOR ? (met ? 1 : 2) : 0);
                for (int i = 0; i < made; i++) level.AddCombo(combo.comboType, Color(1));
            }
            Line(level, 4, 0, 4, 1);
        });

        // Level 11: two lines of four across in colour 1 and a figure of five in colour 2.
        AssertGoal(11, "lineOfFourHor_1", (level, met) =>
        {
            level.AddCombo((int)ComboTypes.COMBO_TYPE_FIVE, Color(2));
            if (met) level.AddCombo((int)ComboTypes.COMBO_TYPE_FOUR_HOR, Color(1));
            for (int col = 0; col < 5; col++) level.cells.matrix[col == 2 ? 1 : 0][col].gem.SetColor(Color(col == 4 ? 3 : 1));
            Run("tap " + GEMS + "gem_0_2", "tap " + GEMS + "gem_1_2", "wait 4");
        });
    }

    [Fact]
    public void ChestAndBubbleGoalsCountWhatIsOpened()
    {
        // Level 7: four chests, the last at (1, 1) next to the match.
        AssertGoal(7, "chest", (level, met) =>
        {
            level.currentChestTreasureCount = met ? 3 : 0;
            Line(level, 1, 2, 3, -1);
        });

        // Level 12: fifteen bubbles, the last one of a layer at (3, 3) under the match (else five are left).
        AssertGoal(12, "bubble", (level, met) =>
        {
            level.currentBurstBubbleCount = met ? 14 : 10;
            level.cells.matrix[3][3].gem.bubble = new BubbleController(met ? 1 : 2);
            Line(level, 2, 2, 3, -1);
        });
    }

    [Fact]
    public void TheBubblesOfALayoutBurstAndCount()
    {
        // Level 12's bubble pieces at (3, 1) and (3, 6) are gems of a level colour in bubbles of two layers, as the
        // generated ones: two matches next to the first burst it, and the goal counts it.
        LevelData level = Open(12);
        GemData bubbled = level.cells.matrix[3][1].gem;
        Assert.True(GemLibrary.instance.IsSimpleItem(bubbled.libItem) && bubbled.color != null);
        Assert.Equal(2, bubbled.bubble.layerCount);

        for (int i = 0; i < 2; i++)
        {
            Paint(level);
            Line(level, 2, 0, 3, -1);
        }

        Assert.Null(bubbled.bubble);
        Assert.Same(bubbled, level.cells.matrix[3][1].gem);
        Assert.Contains("bubble " + (15 - level.currentBurstBubbleCount) + "\"", Run("show Level/playPanel/goalsLabel"));
    }

    [Fact]
    public void FeedCatGoalCountsTheFishBlasted()
    {
        // Level 13: the fish at (2, 1) and (2, 6) go to the cat when the line gem of the match blasts their row.
        AssertGoal(13, "feedCat", (level, met) =>
        {
            level.fishCountToCollect = met ? 2 : 3;
            Make(level, 2, 2, GemLibrary.instance.lineItem);
            Line(level, 2, 2, 3, -1);
        });
    }

    [Fact]
    public void MouseSnitchAndIvyGoalsCountWhatIsCaught()
    {
        // Level 14: three mice; the one at (7, 6) is caught next to the match.
        AssertGoal(14, "mouse", (level, met) =>
        {
            Assert.True(GemLibrary.instance.IsMouseItem(level.cells.matrix[7][6].gem.libItem));
            for (int i = 0; i < (met ? 2 : 0); i++) level.IncreaseMousesCollectedCount();
            Line(level, 6, 5, 3, -1);
        });

        // Level 16: three snitches; the one at (3, 3) is caught next to the match.
        AssertGoal(16, "snitches", (level, met) =>
        {
            for (int i = 0; i < (met ? 2 : 0); i++) level.snitchManager.OnSnitchDestroyed();
            Line(level, 2, 2, 3, -1);
        });

        // Level 15: one ivy; its legs left in column 2 are cleaned by the blast of the line gem matched below them.
        AssertGoal(15, "ivy", (level, met) =>
        {
            IvyMechanics ivy = PlayPanel.instance.ivyMechanicsList.Single();
            CellData[] legs = level.cells.list.Where(c => c.mechanics == ivy && !c.isMechanicsBody).ToArray();
            foreach (CellData leg in legs.Where(c => c.col != 2).Skip(met ? 0 : 1)) ivy.CleanCell(leg);
            Make(level, 6, 2, GemLibrary.instance.lineItem).isVertical = true;
            Line(level, 5, 1, 3, 1);
        });
    }
}
