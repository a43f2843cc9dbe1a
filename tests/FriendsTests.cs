using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class FriendsTests
{
    /// <summary>
    /// Path of the friends window once it is open.
    /// </summary>
    const string Window = "UI Root/Panel/TabFriendsWindow(Clone)";

    /// <summary>
    /// The settings' account signed in after the server stand-in knows it at level 14 and its friends Anna (levels 1-10
    /// played) and Oleg (1-11), all on the second map; the player registered before the freebie date, so gifts are open.
    /// </summary>
    static GameRun SignedInWithFriendsOnTheServer()
    {
        var game = new GameRun();
        // Each sync stores a player's played levels; 13 played puts the signed-in player on level
        // 14.
        game.Send("method=mobile_sync&action=default&pid=100001&level_statistics=" + Statistics(13));
        game.Send("method=mobile_sync&action=default&pid=100002&level_statistics=" + Statistics(10));
        game.Send("method=mobile_sync&action=default&pid=100003&level_statistics=" + Statistics(11));
        game.Run("tap UI Root/StartScene/ui/socialBtn", "wait 10");
        // Set after sign-in, when the sign-in has already loaded the player's data.
        UserData.instance.registerDate = 1400000000;
        return game;
    }

    /// <summary>
    /// URL-escaped JSON array with one entry per level. For example, Statistics(2) gives ids 1 and
    /// 2, each with 1000 points and 3 stars.
    /// </summary>
    static string Statistics(int levels) => System.Uri.EscapeDataString(new JArray(Enumerable.Range(1, levels).Select(id =>
        new JObject { ["id"] = id, ["point"] = 1000, ["count"] = 1, ["new_stars"] = 3, ["stamp"] = 1700000000 })).ToString());

    /// <summary>
    /// Only active children with an item behaviour count as rows, so other children under the
    /// scroll view are skipped.
    /// </summary>
    static GameObject[] Rows(string tab) =>
        GameRun.Children(Window + "/" + tab).Where(row => row.activeSelf && row.GetComponent<InfiniteItemBehavior>() != null).ToArray();

    [Fact]
    public void AskingAFriendForALifePutsARequestInThatFriendsInbox()
    {
        using GameRun game = SignedInWithFriendsOnTheServer();
        game.Run("tap UI Root/MapUI/friendsBtn", "wait 5");
        Assert.Equal(new[] { "Anna Smirnova", "Oleg Ivanov" },
            Rows("inGameFriendsScrollViewController").Select(row => row.transform.Find("nameLabel").GetComponent<UILabel>().text));
        // The lists can be loaded again.
        Engine.Find(Window).GetComponent<TabFriendsWindowController>().LoadScrollViews();
        game.Run("wait 3");
        // Reloading does not add duplicate rows.
        Assert.Equal(2, Rows("inGameFriendsScrollViewController").Length);

        // After the all-checkbox and then the second row's checkbox, the asserts below expect only
        // the second friend, 100003, to receive the request.
        game.Run("tap " + Window + "/portraitView/checkAllBtn");
        Rows("inGameFriendsScrollViewController")[1].transform.Find("checkFieldBtn").SendMessage("OnClick", null);
        game.Run("tap " + Window + "/portraitView/sendBtn", "wait 3");

        Assert.Null(Engine.Find(Window));
        JToken inbox = game.Send("method=mobile_virality&action=get&uid=100003")["response"]["data"];
        // Exactly one inbox entry, sent by the signed-in player, with the action ask.
        Assert.Equal(("100001", "ask"), ((string)inbox.Single()["from_user_id"], (string)inbox.Single()["action"]));
        Assert.Empty(game.Send("method=mobile_virality&action=get&uid=100002")["response"]["data"]);
    }

    [Fact]
    public void FriendsArePlacedOnTheMapAtTheirLevels()
    {
        using GameRun game = SignedInWithFriendsOnTheServer();

        // A friend stands on the level after their last played one: Anna played 10, so 11, and
        // Oleg played 11, so 12.
        foreach (var (name, level) in new[] { ("Anna", 11), ("Oleg", 12) })
        {
            GameObject friend = GameRun.Children("MapScene(Clone)/Friends")
                .Single(f => f.GetComponent<MapFriend>().transform.Find("nameLabel").GetComponent<UILabel>().text == name);
            Vector3 pillow = Engine.Find("MapScene(Clone)/PillowsAndDots/Pillows/pillow [" + level + "]").transform.localPosition;
            // Each friend sits 10 units above the pillow of that level.
            Assert.Equal(pillow + new Vector3(0, 10, 0), friend.transform.localPosition);
        }
    }

    [Fact]
    public void ARestartKeepsTheFriendsOnTheMap()
    {
        using GameRun game = SignedInWithFriendsOnTheServer();

        game.Restart();

        // The friends are sorted by name before comparing, so their order under the map does not
        // matter.
        Assert.Equal(new[] { "Anna", "Oleg" }, GameRun.Children("MapScene(Clone)/Friends")
            .Select(friend => friend.transform.Find("nameLabel").GetComponent<UILabel>().text).OrderBy(name => name));
    }

    [Fact]
    public void InvitesCountTowardsTheRequestLimitThatHidesAskingFriends()
    {
        using GameRun game = SignedInWithFriendsOnTheServer();
        Controls.instance.sendRequestLimit = 2;
        // The second tab lists the friends who do not play.
        game.Run("call UI Root/MapUI/friendsBtn OnClick", "wait 5", "call " + Window + " SwitchTabToNotGameFriends", "wait 2");
        Assert.Equal(new[] { "Maria Kuznetsova", "Pavel Sokolov" },
            Rows("allFriendsScrollViewController").Select(row => row.transform.Find("nameLabel").GetComponent<UILabel>().text));

        // Inviting both friends makes two requests, which reaches the limit of 2 set above.
        game.Run("tap " + Window + "/portraitView/inviteBtn", "wait 3");

        Assert.Null(Engine.Find(Window));
        Assert.True(FriendsManager.CheckRequestLimitExceeded());
        game.Run("call WindowsManager ShowNoLives", "wait 3");
        // With the limit reached, the no-lives window hides its ask-friends part.
        Assert.False(Engine.Find("UI Root/Panel/WindowNoLives(Clone)").transform.Find("viewMainWindow/LivesAsk").gameObject.activeSelf);
    }
}
