/*
 * Checks that UserData saves, reloads and applies drops without any scene. NewStart resets the
 * engine, points prefs at a fresh temp folder, builds a three-level library and a one-hour
 * infinite-life buff, and inits UserData with a life refill period of PERIOD. Restart reloads
 * prefs and loads UserData again, as a restarted app would. Most tests change counters, save,
 * restart and compare; the last feeds one server record through DataForLoad and then Load.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using PFExtensions;
using StandIn;
using UnityEngine;
using Xunit;

public class UserDataTests
{
    /// <summary>
    /// Seconds per automatic life refill; tests shift timestamps by whole periods plus a 10-second
    /// margin.
    /// </summary>
    const int PERIOD = 1800;

    /// <summary>
    /// A new start on an empty data folder, with three usual levels, the infinite-life buff of an
    /// hour and Main (lives schedule their refill through it).
    /// </summary>
    static UserData NewStart()
    {
        Engine.Reset();
        string dataPath = Path.Combine(Path.GetTempPath(), "userdata-tests-" + System.Guid.NewGuid().ToString("N"));
        Settings.Set("data_path", dataPath);
        PlayerPrefs.Reload();
        new GameObject("Main").AddComponent<Main>();

        LevelLibrary levels = new LevelLibrary();
        for (int id = 1; id <= 3; id++)
        {
            levels.items.Add(new LevelLibItem { id = id, dotID = id, type = LevelLibItem.TYPE_USUAL, gradingPoints = new List<int> { 100, 200, 300 } });
        }
        levels.Init();
        levels.PostLoad();
        BuffLibrary buffs = new BuffLibrary();
        buffs.items.Add(new BuffLibItem { id = BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR, duration = 3600 });
        buffs.Init();

        UserData.instance.Init();
        // Set after Init, so Init cannot replace it.
        UserData.instance.life.autoIncrementPeriod = PERIOD;
        return UserData.instance;
    }

    /// <summary>
    /// The app is closed and started again: PlayerPrefs is read from disk and UserData loads anew.
    /// </summary>
    static UserData Restart()
    {
        PlayerPrefs.Reload();
        UserData.instance.Init();
        UserData.instance.Load();
        return UserData.instance;
    }

    [Fact]
    public void ASaveReadBackKeepsProgressMoneyLivesAndBoosts()
    {
        UserData user = NewStart();
        // 250 points clear the 200 grade but not 300, which gives two stars and makes level 2
        // current.
        user.levelStatistics.AddCompletionResult(LevelLibrary.instance.GetItem(1), 250);
        user.money.AddCount("currency2", 40);
        // Lives start at 5 here: after -2, the reload finds 3.
        user.life.ChangeCount(-2);
        user.boosts[5] = 2;
        user.Save(true);

        user = Restart();

        Assert.Equal(2, user.levelStatistics.currentLevel);
        Assert.Equal(2, user.levelStatistics.GetStatistics(1).bestStarCount);
        Assert.Equal(40, user.money.GetCount("currency2"));
        Assert.Equal(3, user.life.count);
        Assert.Equal(2, user.boosts[5]);
    }

    [Fact]
    public void LivesRefillWithTheTimeTheAppWasClosed()
    {
        UserData user = NewStart();
        user.life.ChangeCount(-3);
        // From 2 lives, a last refill two periods and 10 seconds ago adds two lives on load,
        // giving 4.
        user.life.lastAutoIncrementTime = PFExtension.GetTimestamp() - 2 * PERIOD - 10;
        user.Save(true);

        Assert.Equal(4, Restart().life.count);
    }

    [Fact]
    public void ALevelLeftMidPlayCostsALifeUnlessLivesAreInfinite()
    {
        UserData user = NewStart();
        // Leaving a level just now costs a life on load, so 5 becomes 4.
        user.life.quitTimestamp = PFExtension.GetTimestamp();
        user.Save(true);
        Assert.Equal(4, Restart().life.count);

        // A period has passed since the level was left: its life has come back.
        user = NewStart();
        user.life.quitTimestamp = PFExtension.GetTimestamp() - PERIOD - 10;
        user.Save(true);
        Assert.Equal(5, Restart().life.count);

        user = NewStart();
        // Buff id 1 is the one-hour infinite-life buff, as the drops test confirms; while it runs,
        // the quit costs no life.
        user.ApplyDrops(new Drops(JToken.Parse("[{type: 'buff', id: 1}]")));
        user.life.quitTimestamp = PFExtension.GetTimestamp();
        user.Save(true);
        Assert.Equal(5, Restart().life.count);
    }

    [Fact]
    public void DropsChangeTheRightCounters()
    {
        UserData user = NewStart();
        user.life.ChangeCount(-2);
        int boostChanges = 0;
        // Counts change events to show one event per ApplyDrops call: boost 4 sums its two items
        // to 2 + 1 = 3, yet boostChanges is 1.
        user.onBoostCountChange += () => boostChanges++;

        user.ApplyDrops(new Drops(JToken.Parse(
            "[{type: 'money', count: 30}, {type: 'boost', id: 4, count: 2}, {type: 'boost', id: 4, count: 1}," +
            " {type: 'buff', id: 1, count: 2}, {type: 'life', count: 9}]")));

        Assert.Equal(30, user.money.GetCount("currency2"));
        Assert.Equal(3, user.boosts[4]);
        Assert.Equal(1, boostChanges);
        // A count of 2 on a 3600-second buff gives 7200 seconds. The lower bound of 7190 leaves
        // room for the time the test takes to run.
        Assert.InRange(user.buffs[BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR].GetTimeLeft(), 7190, 7200);
        Assert.True(user.IsInfinityLifeBuffActive(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR));
        // Lives end at 5 from 3, not at 3 + 9 = 12.
        Assert.Equal(5, user.life.count);
    }

    [Fact]
    public void AServerUserRecordLoadsIntoUserData()
    {
        UserData user = NewStart();
        JToken data = JToken.Parse(@"{
            user: {uid: '77', social_id: '1001', first_name: 'Ann', last_name: 'Lee', sex: '1', country: 'RU', paid: 1},
            currency: {currency2: 120},
            level_statistics: [{id: 1, point: 150, count: 2, stamp: 1700000000}, {id: 2, point: 320, count: 1, stamp: 1700000100}],
            integrations: ['book']
        }");

        user.DataForLoad(data);
        user.Load(data);

        // The full name joins the first and last name with a space, and paid 1 reads as true.
        Assert.Equal(("77", "1001", "Ann Lee", "RU", true), (user.uid, user.socialID, user.fullName, user.country, user.paid));
        Assert.Equal(120, user.money.GetCount("currency2"));
        // Level 1 at 150 points and level 2 at 320 are passed, so level 3 is current and level 2
        // is the last passed. 320 reaches the 300 grade, which gives three stars.
        Assert.Equal((3, 2), (user.levelStatistics.currentLevel, user.levelStatistics.lastPassedLevel));
        Assert.Equal(3, user.levelStatistics.GetStatistics(2).bestStarCount);
        Assert.Contains("book", user.integrations);
    }
}
