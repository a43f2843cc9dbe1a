/*
 * Drives whole runs of the game through console commands and frame stepping to check what happens
 * when a level ends or is left: wins, losses, exits, extra moves, boosts and the back key. Most
 * tests start from PlayLevel, which disposes the run held in the shared static field and opens a
 * level from scratch, so each test builds its own state rather than relying on the one before it.
 * Actions go through Console as taps or messages, and game time passes only through Wait, which
 * steps frames. Results are read back from UserData, LevelScene.levelData and the names of the
 * windows under the main UI panel.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LevelEndTests
{
    /// <summary>
    /// The one run shared by the tests of this class; a test that starts a run disposes the
    /// previous one first, so only one run's state is live at a time.
    /// </summary>
    static GameRun game;

    /// <summary>
    /// A new run of the game and the level of the given dot opened from the start screen, as the start-level window's
    /// Play does; the goals window has closed and the play runs.
    /// </summary>
    static void PlayLevel(int dot, params int[] startBoosts)
    {
        // Disposes the previous test's run before building a new one; on the first call the field
        // is null and the null-conditional skips it.
        game?.Dispose();
        game = new GameRun();

        // Each boost id given is put in stock at exactly one before the level opens, so the level
        // can take it at the start; PlayLevel(3, 7) sets boosts[7] to 1.
        foreach (int boost in startBoosts)
        {
            UserData.instance.boosts[boost] = 1;
        }
        // Looks the level up by its dot on the usual-level track and passes the boost ids on as
        // the start selection.
        GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, dot), startBoosts.ToList());
        // Five seconds of frames let the goals window close and play begin before the test acts.
        Wait(5f);
    }

    /// <summary>
    /// Steps the engine one frame at a time until the game clock has moved on by the given seconds;
    /// Time.time moves only as frames run, so a plain sleep would not advance the game. With zero
    /// or negative seconds no frame runs.
    /// </summary>
    static void Wait(float seconds)
    {
        float until = Time.time + seconds;
        while (Time.time < until)
        {
            Engine.Frame();
        }
    }

    /// <summary>A console command: a touch ("tap PATH") or a message ("call PATH METHOD").</summary>
    static void Console(string line)
    {
        // The console's output is discarded; these tests read results from game state instead.
        GameConsole.Execute(line, TextWriter.Null);
    }

    /// <summary>
    /// Names of the direct children of Panel under the object tagged MainUI, where the windows
    /// open; callers filter on the Window prefix to ignore other children.
    /// </summary>
    static string[] OpenWindows()
    {
        return GameObject.FindGameObjectWithTag("MainUI").transform.Find("Panel").Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void AWonLevelSavesItsStarsAndScoreAndNextOpensTheNextLevelsStartWindow()
    {
        PlayLevel(1);

        // Sends Win straight to the play panel instead of playing the board, so the result does
        // not depend on the random layout.
        Console("call Level/playPanel Win");
        Wait(4f);

        // The score as it stands after the win; the saved best score and star count for level 1
        // must match it exactly.
        int score = LevelScene.levelData.score;
        CompletedLevelStatisticsStruct result = UserData.instance.levelStatistics.GetStatistics(1);
        Assert.Equal(score, result.bestScore);
        Assert.Equal(LevelScene.levelData.levelLib.GetCompleteStarsCount(score), result.bestStarCount);
        // Winning dot 1 moves the player's current level on to 2.
        Assert.Equal(2, UserData.instance.levelStatistics.currentLevel);
        Assert.Contains("WindowLevelWin(Clone)", OpenWindows());

        Console("tap UI Root/Panel/WindowLevelWin(Clone)/mainPartButtonsController/nextLevelBtn");
        Wait(2f);

        // After Next, only the next level's start window is open: the win window has closed and no
        // other Window-prefixed child is left.
        Assert.Equal(new[] { "WindowStartLevel(Clone)" }, OpenWindows().Where(name => name.StartsWith("Window")));
    }

    [Fact]
    public void WithSharingOffTheCombinedButtonOfTheFirstPlaceBannerOpensTheNextLevelsStartWindow()
    {
        game?.Dispose();
        game = new GameRun();
        // Two other players are synced with results on level 1, 500 and 300 points, so the
        // signed-in player has others' scores on that level.
        foreach (var (pid, point) in new[] { ("100002", 500), ("100003", 300) })
        {
            game.Send("method=mobile_sync&action=default&pid=" + pid + "&level_statistics=" +
                Uri.EscapeDataString("[{\"id\":\"1\",\"point\":\"" + point + "\",\"count\":\"1\",\"new_stars\":\"1\",\"stamp\":\"1\"}]"));
        }
        // Signs in through the start screen's social button instead of plain play, then waits for
        // the map to settle.
        game.Run("tap UI Root/StartScene/ui/socialBtn", "wait 15");
        // Turns off best-result sharing so the combined share-and-next button goes straight on to
        // the next level.
        Controls.instance.viralityLevelWonBest = false;

        Console("call Level/playPanel Win");
        Wait(6f);
        // The tap path ends in the button's name exactly as it stands in the window.
        Console("tap UI Root/Panel/WindowLevelWin(Clone)/socialController/fadingController/fadingPartButtonsController/shareAndNextLeveBtn");
        Wait(2f);

        Assert.Equal(new[] { "WindowStartLevel(Clone)" }, OpenWindows().Where(name => name.StartsWith("Window")));
    }

    [Fact]
    public void ABoostTakenBeforeTheStartIsSpentAndItsPieceIsOnTheBoard()
    {
        // The boost id this test uses for the colour bomb.
        const int COLOR_BOMB = 7;
        PlayLevel(3, COLOR_BOMB);

        // The stock set to one by PlayLevel is down to zero, the level counts one used boost, and
        // exactly one colour-bomb gem is on the board.
        Assert.Equal(0, UserData.instance.boosts[COLOR_BOMB]);
        Assert.Equal(1, LevelScene.levelData.useBoost);
        Assert.Single(LevelScene.levelData.gems.list, gem => gem.libItem == GemLibrary.instance.colorBombItem);
    }

    [Fact]
    public void TheWhipUsedDuringTheLevelClearsTheTappedRowAndIsUsedUp()
    {
        const int WHIP = 10;
        PlayLevel(9);
        // Records a completion of level 8 with 20000 points and puts one whip in stock, then
        // replays so the reopened level picks both up.
        UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, 8), 20000);
        UserData.instance.boosts[WHIP] = 1;
        Console("call Level/playPanel Replay");
        Wait(5f);
        LevelData level = LevelScene.levelData;
        // The target is the last cell in the list holding a gem; every gem in its row is captured
        // before the whip acts, so their removal can be checked.
        CellData target = level.cells.list.Last(c => c.gem != null);
        GemData[] row = level.cells.list.Where(c => c.row == target.row && c.gem != null).Select(c => c.gem).ToArray();
        // Turns before the whip; using a boost must not cost a turn.
        int turns = level.turnsLeft;

        // Selects the whip in the boosts grid, then taps the target gem by its row-and-column view
        // name.
        Console("tap Level/playPanel/boostsGrid/boost_" + WHIP);
        Console("tap Level/playPanel/gemsLayer/GemLayer/gem_" + target.row + "_" + target.col);
        Wait(4f);

        Assert.All(row, gem => Assert.DoesNotContain(gem, level.gems.list));
        Assert.Equal(0, UserData.instance.boosts[WHIP]);
        Assert.Equal(1, level.useBoost);
        Assert.Equal(turns, level.turnsLeft);
    }

    [Fact]
    public void ALostLevelTakesALife()
    {
        PlayLevel(1);
        // Lives before the loss; a fail must take exactly one.
        int lives = UserData.instance.life.count;

        Console("call Level/playPanel Fail");
        Wait(2f);

        Assert.Contains("WindowLevelFail(Clone)", OpenWindows());
        Assert.Equal(lives - 1, UserData.instance.life.count);
    }

    [Fact]
    public void ExitFromTheSettingsAsksTakesALifeOnceAndGoesToTheMap()
    {
        PlayLevel(1);
        UserData.instance.tutorial.PassScenario(1);
        int lives = UserData.instance.life.count;

        // Pause opens settings, and its exit button asks for confirmation in an alert while play
        // stays paused.
        Console("tap Level/playPanel/pauseButton");
        Console("tap UI Root/Panel/WindowSettings(Clone)/exitBtn");
        Wait(1f);
        Assert.Contains("WindowAlert(Clone)", OpenWindows());
        Assert.True(PlayPanel.instance.isPaused);
        Console("tap UI Root/Panel/WindowAlert(Clone)/okBtn");
        Wait(2f);
        // Confirming leads to the fail window, whose close goes to the map; lives are checked only
        // after the whole path, so exit and fail together take just one.
        Console("tap UI Root/Panel/WindowLevelFail(Clone)/closeBtn");
        Wait(3f);

        Assert.Equal(lives - 1, UserData.instance.life.count);
        Assert.Equal("Map", Engine.CurrentScene);
    }

    [Fact]
    public void BackWithAWindowOpenClosesOnlyThatWindowAndThePlayGoesOn()
    {
        PlayLevel(1);
        UserData.instance.tutorial.PassScenario(1);

        Console("tap Level/playPanel/pauseButton");
        Wait(1f);
        Assert.Contains("WindowSettings(Clone)", OpenWindows());
        // The first escape closes only the settings window and unpauses the play.
        Console("key escape");
        Wait(1f);
        Assert.DoesNotContain(OpenWindows(), name => name.StartsWith("Window"));
        Assert.False(PlayPanel.instance.isPaused);

        // With no window open, escape asks to leave through an alert; a second escape closes it
        // and play goes on unpaused.
        Console("key escape");
        Wait(1f);
        Assert.Contains("WindowAlert(Clone)", OpenWindows());
        Console("key escape");
        Wait(1f);
        Assert.DoesNotContain(OpenWindows(), name => name.StartsWith("Window"));
        Assert.False(PlayPanel.instance.isPaused);
    }

    [Fact]
    public void ExtraMovesAreOfferedOnceAndBuyingThemAddsMoves()
    {
        PlayLevel(1);
        // Gives 100 of currency2 so the extra moves can be paid for.
        UserData.instance.money.AddCount("currency2", 100);
        int turns = LevelScene.levelData.turnsLeft;

        // OutOfMoves is sent straight to the play panel to bring up the offer without playing the
        // turns out.
        Console("call Level/playPanel OutOfMoves");
        Wait(2f);
        Console("tap UI Root/Panel/WindowAdditionalMoves(Clone)/view/buyBtn");
        Wait(2f);

        // Buying adds five to the turns left, the level goes on and no window stays open.
        Assert.Equal(turns + 5, LevelScene.levelData.turnsLeft);
        Assert.False(PlayPanel.instance.isFinished);
        Assert.DoesNotContain(OpenWindows(), name => name.StartsWith("Window"));

        // The second time the moves run out there is no offer: only the fail window opens.
        Console("call Level/playPanel OutOfMoves");
        Wait(2f);

        Assert.Equal(new[] { "WindowLevelFail(Clone)" }, OpenWindows().Where(name => name.StartsWith("Window")));
    }

    [Fact]
    public void ReplayWithoutLivesShowsTheNoLivesWindow()
    {
        PlayLevel(1);
        // Sets lives to exactly one whatever the start count, because ChangeCount adds the
        // difference; five lives give a change of -4.
        UserData.instance.life.ChangeCount(1 - UserData.instance.life.count);

        Console("call Level/playPanel Fail");
        Wait(2f);
        Console("tap UI Root/Panel/WindowLevelFail(Clone)/replayBtn");
        Wait(2f);

        // The fail took the last life, so replay opens the no-lives window instead of a new level,
        // and the level scene object is still the same one.
        Assert.Equal(0, UserData.instance.life.count);
        Assert.Contains("WindowNoLives(Clone)", OpenWindows());
        Assert.Same(LevelScene.instance, UnityEngine.Object.FindObjectOfType<LevelScene>());
    }
}
