/*
 * Checks the map's popups and rewards: the daily bonus, the tasks reward, the cat tutorial, the
 * back key, the kitten chase and the feedback ask. ToMap starts a new run, records wins of the
 * first levels at their first grading points, passes the given tutorial scenarios, saves, and
 * enters the map through the start screen's play or social button. Each test disposes its run with
 * using. Money reads the count of currency item 2 afresh each time, and tests move time by
 * shifting saved stamps, then check windows by path and money after taps.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MapPopupsTests
{
    /// <summary>
    /// A new run of the game (the server stand-in in-process) taken to the map by a player who passed the levels up to
    /// passedDot, with the given tutorial scenarios passed; signIn signs in through the start screen first.
    /// </summary>
    static GameRun ToMap(int passedDot, bool signIn = false, params int[] passedScenarios)
    {
        var game = new GameRun();
        // Resets the static shown flag, which would otherwise carry over from an earlier run in
        // the same process.
        Main.dailyBonusShown = false;
        for (int dot = 1; dot <= passedDot; dot++)
        {
            LevelLibItem level = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, dot);
            UserData.instance.levelStatistics.AddCompletionResult(level, level.gradingPoints[0]);
        }
        foreach (int scenario in passedScenarios)
        {
            UserData.instance.tutorial.PassScenario(scenario);
        }
        // Saves before the start screen is tapped, so the map is entered with this progress.
        UserData.instance.Save(true);
        game.Run(signIn ? "tap UI Root/StartScene/ui/socialBtn" : "tap UI Root/StartScene/ui/playBtn", "wait 8");
        return game;
    }

    static int Money => UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2));

    [Fact]
    public void TheDailyBonusIsGivenOncePerServerDay()
    {
        using GameRun game = ToMap(9, false, 1, 100500);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowDailyBonus(Clone)"));
        int money = Money;

        // Taking the bonus adds 2 to the money and opens the reward informer.
        game.Run("tap UI Root/Panel/WindowDailyBonus(Clone)/continueBtn", "wait 3");
        Assert.Equal(money + 2, Money);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowRewardInformer(Clone)"));

        // Asking again on the same day adds nothing and shows the info window with the
        // take-daily-bonus text.
        game.Run("tap UI Root/Panel/WindowRewardInformer(Clone)/_continueBtn", "wait 2",
                 "call UI Root/MapUI OnDailyBonusClick", "wait 2", "tap UI Root/Panel/WindowDailyBonus(Clone)/continueBtn", "wait 3");
        Assert.Equal(money + 2, Money);
        Assert.Equal(LocaleManager.instance.GetItem("take-daily-bonus"),
                     Engine.Find("UI Root/Panel/WindowInfo(Clone)/descriptionLabel").GetComponent<UILabel>().text);

        // The next server day (the last claim a day back) gives the second day's boost.
        UserData.instance.dailyBonusLastTaken -= 24 * 60 * 60;
        // The claim stamp moved back 86400 seconds makes the last claim a day old, so this claim
        // gives one of the first boost in day 2's drops.
        game.Run("tap UI Root/Panel/WindowInfo(Clone)/okBtn", "wait 2",
                 "call UI Root/MapUI OnDailyBonusClick", "wait 2", "tap UI Root/Panel/WindowDailyBonus(Clone)/continueBtn", "wait 3");
        Assert.Equal(1, UserData.instance.boosts[DailyBonusLibrary.instance.GetItemByDay(2).drops.GetBoostItems()[0].libItem]);
    }

    [Fact]
    public void TheBulbulyatorRewardComesOnlyWhenAllThreeTasksAreDone()
    {
        using GameRun game = ToMap(5, true, 1, 100500);
        UserData.instance.appRateDone = true;
        int money = Money;

        // The first reward tap, before sharing is done, gives nothing and leaves the window open
        // and the task active.
        game.Run("tap UI Root/MapUI/bulbulyatorBtn", "wait 3", "tap UI Root/Panel/WindowBulbulyator(Clone)/uiPortrait/rewardBtn", "wait 2");
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowBulbulyator(Clone)"));
        Assert.Equal(money, Money);
        Assert.True(UserData.instance.bulbulyatorActive);

        game.Run("tap UI Root/Panel/WindowBulbulyator(Clone)/uiPortrait/shareBtn", "wait 3");
        Assert.True(UserData.instance.shareFriendsDone);

        // Once shared, the reward pays the goal's currency2 drop, ends the task and removes the
        // map button.
        game.Run("tap UI Root/MapUI/bulbulyatorBtn", "wait 3", "tap UI Root/Panel/WindowBulbulyator(Clone)/uiPortrait/rewardBtn", "wait 2");
        Assert.Equal(money + GoalLibrary.instance.GetItem(1).drops.GetCurrency2Count(), Money);
        Assert.False(UserData.instance.bulbulyatorActive);
        Assert.Null(Engine.Find("UI Root/MapUI/bulbulyatorBtn"));
    }

    [Fact]
    public void TheMapCatTutorialOncePassedIsNotShownAgain()
    {
        using (GameRun game = ToMap(4, false, 1))
        {
            // With only scenario 1 passed, 100500 is the scenario not ended and a window other
            // than the curtain is open; once it is passed too, it reads 0 and the panel is empty.
            Assert.Equal(100500, TutorialController.instance.NotEndedScenario);
            Assert.NotEmpty(GameRun.Children("UI Root/Panel").Where(w => w.name != "curtainPrefab(Clone)"));
        }

        using (GameRun game = ToMap(4, false, 1, 100500))
        {
            Assert.Equal(0, TutorialController.instance.NotEndedScenario);
            Assert.Empty(GameRun.Children("UI Root/Panel"));
        }
    }
    [Fact]
    public void TheCatTutorialEndsWithTheMapSoItsLevelTakesTapsAndBack()
    {
        using GameRun game = ToMap(2, false, 1);
        // Closes the bank window and plays level 3 from its pillow; in the level, pause opens
        // settings, and two escapes close it and then ask to leave.
        game.Run("tap UI Root/Panel/WindowBank(Clone)/viewPortraitNormal/closeBtn", "wait 5", "tap pillow [3]", "wait 3",
                 "tap UI Root/Panel/WindowStartLevel(Clone)/buttonsController/playBtn", "wait 8");
        Assert.Equal(3, LevelScene.levelData.levelLib.dotID);

        game.Run("tap Level/playPanel/pauseButton", "wait 1");
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowSettings(Clone)"));
        game.Run("key escape", "wait 1", "key escape", "wait 1");
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowAlert(Clone)"));
    }

    [Fact]
    public void BackOnTheFirstMapOfAPlayerPastTheCatsLevelsAsksToQuit()
    {
        using GameRun game = ToMap(9, false, 1);
        // Back on the map with no window open asks to quit.
        game.Run("key escape", "wait 1");
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowAlert(Clone)"));
    }

    [Fact]
    public void TheKittenCaughtInTimeGivesItsRewardOnce()
    {
        using GameRun game = ToMap(9, false, 1, 100500);
        // Once the daily bonus is taken and its informer closed, the kitten stands on point 14 of
        // its path.
        game.Run("tap UI Root/Panel/WindowDailyBonus(Clone)/continueBtn", "wait 3", "tap UI Root/Panel/WindowRewardInformer(Clone)/_continueBtn", "wait 10");
        // The kitten has run from the current level's pillow to the target, level_count levels on.
        Assert.Equal(UserData.instance.catchMe.KittenPath[14], Engine.Find("MapScene(Clone)/kitten(Clone)").transform.position);
        int money = Money;
        UserData.instance.isBulbulyatorForceShowed = true;
        // These flags, with the interstitial below, are set so the money check counts the catch-me
        // reward alone.
        UserData.instance.showRateApp = false;
        // No win interstitial: its bow would count in the money too.
        Controls.instance.hyperadxWin = false;
        // Records wins for dots 10 to 13 at their first grading points before dot 14 is played.
        for (int dot = 10; dot <= 13; dot++)
        {
            LevelLibItem level = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, dot);
            UserData.instance.levelStatistics.AddCompletionResult(level, level.gradingPoints[0]);
        }

        // The target won (and then won again): the reward and its popup come once.
        foreach (bool rewarded in new[] { true, false })
        {
            GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, 14));
            game.Run("wait 6", "call Level/playPanel Win", "wait 5", "tap UI Root/Panel/WindowLevelWin(Clone)/mainPartButtonsController/closeBtn", "wait 10");
            Assert.Equal(rewarded, Engine.Find("UI Root/Panel/WindowCatchMeReward(Clone)") != null);
            // Both rounds expect the start money plus one reward, so the second win pays nothing.
            Assert.Equal(money + CatchMeManager.Instance.GetSettings().drops.GetCurrency2Count(), Money);
            game.Run("tap UI Root/Panel/WindowCatchMeReward(Clone)/_closeBtn", "wait 2");
        }
    }

    [Fact]
    public void TheKittenLeavesTheMapWhenTheChaseTimeIsOut()
    {
        using GameRun game = ToMap(9, false, 1, 100500);
        game.Run("tap UI Root/Panel/WindowDailyBonus(Clone)/continueBtn", "wait 3", "tap UI Root/Panel/WindowRewardInformer(Clone)/_continueBtn", "wait 10");
        Assert.NotNull(Engine.Find("MapScene(Clone)/kitten(Clone)"));

        // Moving the chase start back by the whole chase time ends the chase: two seconds later it
        // is in cooldown and the kitten is gone.
        UserData.instance.catchMe.ChaseStartTime -= CatchMeManager.Instance.GetSettings().chase_time;
        game.Run("wait 2");

        Assert.True(UserData.instance.catchMe.IsCooldown);
        Assert.Null(Engine.Find("MapScene(Clone)/kitten(Clone)"));
    }

    [Fact]
    public void APayingPlayerIsAskedForFeedbackOnceARun()
    {
        using GameRun game = ToMap(5, false, 1, 100500);
        // Marks the player as paying; the map is opened twice in the same run, and the feedback
        // ask appears only the first time.
        UserData.instance.paid = true;
        foreach (bool asked in new[] { true, false })
        {
            GlobalSceneManager.instance.ShowMap();
            game.Run("wait 8");
            Assert.Equal(asked, Engine.Find("UI Root/Panel/WindowFeedbackAsk(Clone)") != null);
            game.Run("tap UI Root/Panel/WindowFeedbackAsk(Clone)/noBtn", "wait 2");
        }
    }

    [Fact]
    public void TheFeedbackRewardReachesTheMoney()
    {
        using GameRun game = ToMap(5, false, 1, 100500);
        UserData.instance.paid = true;
        GlobalSceneManager.instance.ShowMap();
        // Yes leads to the send window, whose write button pays the feedback prize into the money
        // and opens the reward informer.
        game.Run("wait 8", "tap UI Root/Panel/WindowFeedbackAsk(Clone)/yesBtn", "wait 2");
        int money = Money;

        game.Run("tap UI Root/Panel/WindowFeedbackSend(Clone)/writeBtn", "wait 2");

        Assert.Equal(money + Controls.instance.feedbackPrizeCount, Money);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowRewardInformer(Clone)"));
    }
}
