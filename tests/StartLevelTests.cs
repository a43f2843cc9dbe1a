/*
 * Drives the start-level window end to end through the game console. OpenStartLevel boots the game
 * offline on a fresh data folder, seeds progress, money and boosts, and opens the window for one
 * level. Each test then taps paths under the window, waits, and checks its children, the user's
 * counters or what is handed to the level scene. The sign-in test instead runs on a GameRun, which
 * first receives sync requests from two other players.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class StartLevelTests
{
    /// <summary>
    /// Path of the cloned window under the UI root; tests append child names to it to reach its
    /// controls.
    /// </summary>
    const string Window = "UI Root/Panel/WindowStartLevel(Clone)";

    /// <summary>
    /// The game started offline on its own data folder, at the start screen, with the first three levels played,
    /// the given money, two of boost 3, and the start-level window of a level open.
    /// </summary>
    static LevelLibItem OpenStartLevel(int levelId, int money)
    {
        Engine.Reset();
        // Walks up from the working directory to the folder holding Game.sln, so the resources
        // path resolves wherever the runner starts inside the solution.
        string dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Settings.Set("resources_path", Path.Combine(dir, "src", "Resources"));
        // A new GUID-named temp folder on each call gives every test empty saved data.
        Settings.Set("data_path", Path.Combine(Path.GetTempPath(), "startlevel-tests-" + System.Guid.NewGuid().ToString("N")));
        Settings.Set("network", "false");
        PlayerPrefs.Reload();
        Engine.LoadSceneNow("Boot");
        // Gives the Boot scene twelve seconds, by the console's wait, before the UserData and
        // LevelLibrary instances are used.
        Wait(12);

        // Levels 1 to 3 count as completed with 5000 points each; the boost test relies on boost 7
        // being open after level 3.
        for (int id = 1; id <= 3; id++)
        {
            UserData.instance.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(id), 5000);
        }
        UserData.instance.money.SetCount("currency2", money);
        UserData.instance.boosts[3] = 2;

        LevelLibItem level = LevelLibrary.instance.GetItem(levelId);
        WindowsManager.instance.ShowStartLevel(level);
        Wait(1);
        return level;
    }

    static void Wait(float seconds)
    {
        // The invariant culture keeps a dot in fractional seconds, so 0.5 is sent as "wait 0.5" in
        // any locale.
        GameConsole.Execute("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), TextWriter.Null);
    }

    static void Tap(string path)
    {
        GameConsole.Execute("tap " + path, TextWriter.Null);
    }

    [Fact]
    public void TheGoalsShownAreTheScoreAndEachConditionOfTheLevel()
    {
        LevelLibItem level = OpenStartLevel(201, 0);

        // The first item is the score goal: it has no condition, and its label is the level's
        // first grading point. The rest must follow level.conditions.allConditions in order.
        var items = GameObject.Find(Window + "/conditions/goalsContent").GetComponentsInChildren<StartLevelConditionItemController>();
        Assert.Null(items[0].condition);
        Assert.Equal(level.gradingPoints[0].ToString(), items[0].transform.Find("starsLabel").GetComponent<UILabel>().text);
        Assert.Equal(level.conditions.allConditions, items.Skip(1).Select(item => item.condition));
        foreach (var item in items.Skip(1))
        {
            Assert.Equal(item.condition.SpriteName, item.transform.Find("sprite").GetComponent<UISprite>().spriteName);
            Assert.Equal(item.condition.GetTotalCount().ToString(), item.transform.Find("label").GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void APlusBuysTheBoostForMoneyWhenThePlayerHasEnoughAndOtherwiseSendsToTheBank()
    {
        // The first boost of level 3 is boost 7 (open after level 3, none owned), sold for 8.
        OpenStartLevel(3, 5);
        string item = Window + "/boostContent/boostsContent/StartLevelBoostItem(Clone)";
        string buy = "UI Root/Panel/WindowBoostBuy(Clone)/landscapeView/buyBtn";

        // First try with 5 against a price of 8: the buy fails, and money and boosts stay as they
        // were.
        Tap(item + "/addBtn");
        Wait(1);
        Tap(buy);
        Wait(1);
        Assert.Null(GameObject.Find("UI Root/Panel/WindowBoostBuy(Clone)"));
        // Offline, the bank's place is taken by the "no internet" notice.
        Assert.NotNull(GameObject.Find("UI Root/Panel/WindowInfo(Clone)"));
        Assert.Equal(5, UserData.instance.money.GetCount("currency2"));
        Assert.False(UserData.instance.boosts.ContainsKey(7));
        Tap("UI Root/Panel/WindowInfo(Clone)/okBtn");

        // With 10 the price fits: 10 - 8 leaves the 2 asserted below, and one boost 7 is added.
        UserData.instance.money.SetCount("currency2", 10);
        Tap(item + "/addBtn");
        Wait(1);
        Tap(buy);
        Wait(1);
        Assert.Equal(2, UserData.instance.money.GetCount("currency2"));
        Assert.Equal(1, UserData.instance.boosts[7]);
        Assert.NotNull(GameObject.Find("UI Root/Panel/WindowPopup(Clone)"));
        // The strip is refreshed: the bought boost can now be taken.
        Transform first = GameObject.Find(item).transform;
        // Once owned, the boost shows no add button, and its toggle label gives the count.
        Assert.False(first.Find("addBtn").gameObject.activeSelf);
        Assert.Equal("1", first.Find("toggle/Label").GetComponent<UILabel>().text);
    }

    [Fact]
    public void PlayClosesTheWindowAndStartsTheLevelWithTheChosenBoosts()
    {
        LevelLibItem level = OpenStartLevel(3, 0);
        // Boost 3, the third of the strip, is the only one owned, so the only one with a toggle: on, off, on.
        Tap("StartLevelBoostItem(Clone)/toggle");
        Tap("StartLevelBoostItem(Clone)/toggle");
        Tap("StartLevelBoostItem(Clone)/toggle");

        Tap(Window + "/buttonsController/playBtn");
        Wait(2);

        Assert.Null(GameObject.Find(Window));
        // Same, not Equal: the LevelLibItem shown in the window is the one handed to the level
        // scene, with boost 3 as the only start boost after the three toggles.
        Assert.Same(level, LevelScene.toLevelLib);
        Assert.Equal(new[] { 3 }, LevelScene.toStartBoosts);
        Assert.Equal("Level", Engine.CurrentScene);
        // One of the two boost 3 is gone once the level has started.
        Assert.Equal(1, UserData.instance.boosts[3]);
    }

    [Fact]
    public void TheSignInPanelShowsWhenNotSignedInAndSigningInFromItBringsTheFriendsTopOfTheLevel()
    {
        using var game = new GameRun();
        // Two other players each sync one result on level 4, 6000 and 2500 points. The top panel
        // later shows the higher one in Gold and 2500 in Silver.
        foreach (var (pid, point) in new[] { ("100002", 6000), ("100003", 2500) })
        {
            game.Send("method=mobile_sync&action=default&pid=" + pid + "&level_statistics=" +
                System.Uri.EscapeDataString("[{\"id\":\"4\",\"point\":\"" + point + "\",\"count\":\"1\",\"new_stars\":\"1\",\"stamp\":\"1\"}]"));
        }
        UserData.instance.tutorial.PassScenario(1);
        UserData.instance.tutorial.PassScenario(100500);
        string view = "UI Root/Panel/WindowStartLevel(Clone)/viewPortrait";

        WindowsManager.instance.ShowStartLevel(LevelLibrary.instance.GetItem(4));
        game.Run("wait 2");
        Assert.NotNull(GameObject.Find(view + "/authPanel"));
        Assert.Null(GameObject.Find(view + "/topPanel"));
        game.Run("tap " + view + "/authPanel/button", "wait 10");

        // The window is opened again so that it is built after signing in; the sign-in panel is
        // then replaced by the friends' top.
        WindowsManager.instance.ShowStartLevel(LevelLibrary.instance.GetItem(4));
        game.Run("wait 3");
        Assert.Null(GameObject.Find(view + "/authPanel"));
        Assert.Equal("Anna", GameObject.Find(view + "/topPanel/itemsList/Gold/userName").GetComponent<UILabel>().text);
        Assert.Equal("2500", GameObject.Find(view + "/topPanel/itemsList/Silver/points").GetComponent<UILabel>().text);
    }
}
