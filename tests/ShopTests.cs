/*
 * Tests lives, the bank, purchases, offers, ads and the supersale on a game run held in one static
 * field. Start disposes the previous run before creating a new one, optionally taking it to the
 * map. Wait advances frames by game time, Console runs console lines, and Label reads a UILabel's
 * text. Several tests push saved timestamps back to simulate elapsed time. Settings and store
 * flags changed mid-test are set back before the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using PFExtensions;
using StandIn;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static GameRun game;

    /// <summary>
    /// A new run of the game, at the start screen (mapToo: taken to the map by Play, with the tutorials passed).
    /// </summary>
    static void Start(bool mapToo = false, Action beforePlay = null)
    {
        // Disposes the previous test's run, so each test starts on a fresh game.
        game?.Dispose();
        game = new GameRun();
        // Runs after the game is created but before Play, so changes it makes are in place when
        // the map is built. It also runs when mapToo is false.
        beforePlay?.Invoke();
        if (mapToo)
        {
            UserData.instance.tutorial.PassScenario(1);
            UserData.instance.tutorial.PassScenario(100500);
            Console("tap UI Root/StartScene/ui/playBtn");
            Wait(3f);
        }
    }

    static void Wait(float seconds)
    {
        float until = Time.time + seconds;
        // Time.time advances only through Engine.Frame, so this loop runs frames until the
        // requested game time has passed.
        while (Time.time < until)
        {
            Engine.Frame();
        }
    }

    static void Console(string line)
    {
        // The console's output is discarded, and only the effect of the line matters.
        GameConsole.Execute(line, TextWriter.Null);
    }

    static string Label(string path)
    {
        // Throws if no object exists at the path.
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>A timer label's "mm:ss" in seconds.</summary>
    static int Seconds(string text)
    {
        string[] parts = text.Split(':');
        // Reads the last two fields as minutes and seconds, so "04:35" gives 4 * 60 + 35 = 275.
        // Any leading field is ignored.
        return int.Parse(parts[parts.Length - 2]) * 60 + int.Parse(parts[parts.Length - 1]);
    }

    const string BANK = "UI Root/Panel/WindowBank(Clone)/viewLandscapeNormal";

    [Fact]
    public void ALostLifeComesBackAfterItsPeriodWhileTheHudCountsDown()
    {
        Start(true);
        PlayerLifeData life = UserData.instance.life;
        life.ChangeCount(-1);
        // After one life is lost, the timer starts at the full period. Up to 5 seconds may already
        // have elapsed when it is read.
        Wait(1.5f);
        int shown = Seconds(Label("UI Root/MapUI/lifeTimeLabel"));
        Assert.InRange(shown, life.autoIncrementPeriod - 5, life.autoIncrementPeriod);
        Assert.True(GameObject.Find("UI Root/MapUI").transform.Find("lifeTimerPanel").gameObject.activeSelf);

        // Moving the last increment 60 seconds back makes the timer jump by 60. The range allows
        // up to 5 more seconds of frame time.
        life.lastAutoIncrementTime -= 60;
        Wait(1.5f);
        Assert.InRange(Seconds(Label("UI Root/MapUI/lifeTimeLabel")), shown - 65, shown - 60);
        Assert.Equal(life.maxCount - 1, life.count);

        // The period has passed while the app was in the background.
        life.lastAutoIncrementTime -= life.autoIncrementPeriod;
        // Pause and resume make the life data catch up with the period pushed into the past.
        Console("pause");
        Console("resume");
        Wait(1.5f);

        Assert.Equal(life.maxCount, life.count);
        // The regex strips bracketed tags from the label's text before comparing it to "max/max".
        Assert.Equal(life.maxCount + "/" + life.maxCount, Regex.Replace(Label("UI Root/MapUI/lifeCountLabel"), @"\[[^\]]*\]", ""));

        // The video ad screen's HUD shows the timer too.
        Console("tap UI Root/MapUI/videoAdvBtn");
        Wait(5f);
        // Losing a life on the video ad screen should show its own timer panel.
        life.ChangeCount(-1);
        Wait(1.5f);
        Assert.True(GameObject.Find("UI Root/AdMapUI").transform.Find("lifeTimerPanel").gameObject.activeSelf);
    }

    [Fact]
    public void ABowPackAnsweredUnpaidChangesNothingAndOneAnsweredPaidAddsItsBows()
    {
        Start();
        WindowsManager.instance.ShowBank();
        Wait(2f);
        int bows = BankLibrary.instance.GetByIdentifier("bowpack_1").amount;

        // The store answers unpaid by default, so this tap adds nothing.
        Console("tap " + BANK + "/itemsGrid/WindowBankItem(Clone)/buyButton");
        Wait(1f);
        Assert.Equal(0, UserData.instance.money.GetCount("currency2"));

        // The flag is reset in finally, so later tests meet an unpaid store again.
        Store.AnswerPaid = true;
        try
        {
            Console("tap " + BANK + "/itemsGrid/WindowBankItem(Clone)/buyButton");
            Wait(1f);
        }
        finally
        {
            Store.AnswerPaid = false;
        }
        Assert.Equal(bows, UserData.instance.money.GetCount("currency2"));
    }

    [Fact]
    public void TheRemoveAdsPurchaseAnsweredUnpaidClosesItsWindowAndTheAdsStay()
    {
        Start(true);
        WindowsManager.instance.ShowCancelAds();
        Wait(1f);

        Console("tap UI Root/Panel/WindowCancelAds(Clone)/_buyBtn");
        Wait(1f);

        // The window closes even though the purchase was not paid.
        Assert.Null(GameObject.Find("UI Root/Panel/WindowCancelAds(Clone)"));
        Assert.False(UserData.instance.adsCanceled);
    }

    [Fact]
    public void TheFreeBowsVideoGivesItsBowsOnceAndStartsTheCooldown()
    {
        Start();
        WindowsManager.instance.ShowBank();
        Wait(2f);
        // Offline, the tap is refused and the button comes back.
        Settings.Set("network", "false");
        Console("tap " + BANK + "/freeBtn");
        Settings.Set("network", "true");

        Console("tap " + BANK + "/freeBtn");
        Wait(3f);
        // The balance started at 0, so it now equals exactly one freeBows grant.
        Assert.Equal(Controls.instance.freeBows, UserData.instance.money.GetCount("currency2"));

        // Opened again within the cooldown, the bank shows the time left and the video cannot be asked for.
        Console("tap " + BANK + "/closeBtn");
        Wait(2f);
        WindowsManager.instance.ShowBank();
        Wait(2f);
        Console("tap " + BANK + "/freeBtn");
        Wait(3f);
        Assert.Equal(Controls.instance.freeBows, UserData.instance.money.GetCount("currency2"));
        // The label reads 59 or 60 minutes, which tolerates the seconds already elapsed since the
        // grant.
        Assert.Matches(@"^(59|60):\d\d$", Label(BANK + "/label"));
    }

    [Fact]
    public void TheOfferIsHiddenAfterAPurchaseThenAfterItsCancelTimeAndShownAgain()
    {
        Start();
        SaleManager offers = SaleManager.Instance;
        Assert.Equal(SpecialOfferState.show, offers.OfferController.Info.State);

        // After a purchase, the offer stops being needed.
        offers.ChangeOfferState(SpecialOfferState.hideAfterAccept);
        Wait(1.5f);
        Assert.False(offers.NeedShow());

        // Pushing the timestamp back by the hide period moves the offer to hideAfterCancel.
        UserData.instance.lastSpecialOfferTimestamp -= Controls.instance.deltaHideSpecialOffer;
        Wait(1.5f);
        Assert.Equal(SpecialOfferState.hideAfterCancel, offers.OfferController.Info.State);

        // Pushing it back by the cancel period as well brings the offer back and stores its shown
        // state.
        UserData.instance.lastSpecialOfferTimestamp -= Controls.instance.deltaHideAfterCancelSpecialOffer;
        Wait(1.5f);
        Assert.Equal(SpecialOfferState.show, offers.OfferController.Info.State);
        Assert.True(offers.NeedShow());
        Assert.Equal(SpecialOfferState.show, UserData.instance.lastSpecialOfferState);
    }

    [Fact]
    public void AFailPastDot50ShowsAnInterstitialThenTheThanksWindowWhichPaysTheServersRewardAndClosesItself()
    {
        Start();
        // Level 51 puts the player past dot 50, where the interstitial is shown on a fail.
        UserData.instance.levelStatistics.currentLevel = 51;
        int money = UserData.instance.money.GetCount("currency2");
        GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.GetItem(11), new List<int>());
        Wait(5f);

        Console("call Level/playPanel Fail");
        Wait(3f);
        Assert.NotNull(GameObject.Find("UI Root/Panel/WindowThanksForAdWatching(Clone)"));
        // The interstitial must have been shown within the last five seconds.
        Assert.InRange(PFExtension.GetTimestamp() - UserData.instance.lastHyperAdXShow, 0, 5);
        // The ads part of the server stand-in's sync answer names one bow.
        Assert.Equal(money + 1, UserData.instance.money.GetCount("currency2"));

        Wait(4f);
        // Four more seconds and the window has closed itself.
        Assert.Null(GameObject.Find("UI Root/Panel/WindowThanksForAdWatching(Clone)"));

        // Two shows before the first one's result pay one reward.
        AdvertisementManager.Instance.ShowInterstitial();
        AdvertisementManager.Instance.ShowInterstitial();
        Wait(3f);
        // Two shows add one bow in total over the first reward, giving money + 2.
        Assert.Equal(money + 2, UserData.instance.money.GetCount("currency2"));
    }

    [Fact]
    public void APlayerPastDot50SeesTheRemoveAdsButtonAndCanWatchAVideoForALife()
    {
        // Level 51 and the five lost lives are set before Play, so the map is built with them.
        Start(true, () => { UserData.instance.levelStatistics.currentLevel = 51; UserData.instance.life.ChangeCount(-5); });
        Assert.NotNull(GameObject.Find("UI Root/MapUI/cancelAdsBtn"));

        // Closes the daily bonus and notification windows, then opens the no-lives window and
        // watches its video.
        game.Run("tap UI Root/Panel/WindowDailyBonus(Clone)/closeBtn", "wait 2", "tap UI Root/Panel/WindowGameNotification(Clone)/notNowButton", "wait 2",
                 "tap UI Root/MapUI/livesBtn", "wait 2", "tap UI Root/Panel/WindowNoLives(Clone)/viewMainWindow/watchBtn", "wait 3");
        Assert.InRange(PFExtension.GetTimestamp() - UserData.instance.lastTimeLife, 0, 5);
        // After the video, the button reads 29 or 30 minutes until the next one.
        Assert.Matches(@"^(29|30):\d\d$", Label("UI Root/Panel/WindowNoLives(Clone)/viewMainWindow/watchBtn/label"));
    }

    [Fact]
    public void TheSupersaleButtonIsHiddenOnAnEnglishDeviceOfNoKnownCountry()
    {
        Start(true, () => Settings.Set("language", "English"));
        Assert.False(GameObject.Find("UI Root/MapUI").transform.Find("_supersaleButton").gameObject.activeSelf);
    }

    [Fact]
    public void TheSupersaleButtonOpensItsWindowWhoseRewardIsGivenOnceAndThenTheButtonHides()
    {
        Start(true);
        const string WINDOW = "UI Root/Panel/WindowSupersale(Clone)";

        Console("tap UI Root/MapUI/_supersaleButton/_button");
        Wait(1f);
        // The partner app counts as installed: the window offers the reward.
        GameObject.Find(WINDOW).transform.Find("_rewardButton").gameObject.SetActive(true);
        Console("tap " + WINDOW + "/_rewardButton");
        Wait(2f);
        Assert.Equal(SupersaleManager.Instance.RewardValue, UserData.instance.money.GetCount("currency2"));
        // The balance started at 0, so it equals one reward, and the button is gone afterwards.
        Assert.False(GameObject.Find("UI Root/MapUI").transform.Find("_supersaleButton").gameObject.activeSelf);

        WindowsManager.instance.ShowSupersaleOffer(null);
        Wait(1f);
        GameObject.Find(WINDOW).transform.Find("_rewardButton").gameObject.SetActive(true);
        Console("tap " + WINDOW + "/_rewardButton");
        Wait(2f);
        // Opening the window again and tapping the reward leaves the balance at a single reward.
        Assert.Equal(SupersaleManager.Instance.RewardValue, UserData.instance.money.GetCount("currency2"));
    }
}
