/*
 * Tests the presents inbox of a signed-in player. The inbox is seeded by sending virality requests
 * to the server, then rows are accepted by SendMessage or by Get All. The checks cover lives, the
 * reward window, and the gift records exposed by game.Gifts.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class PresentsTests
{
    /// <summary>The signed-in player (the settings' fb_user) with a life from one friend and a life request from another.</summary>
    static GameRun InboxWithALifeAndARequest()
    {
        var game = new GameRun(signIn: true);
        // Player 100002 gives a life to the signed-in player 100001.
        game.Send("method=mobile_virality&action=give_life&virality_id=20&uid=100002&pids=100001");
        // Player 100003 asks the signed-in player for a life.
        game.Send("method=mobile_virality&action=ask_life&virality_id=1&uid=100003&pids=100001");
        game.Run("call GlobalSceneManager ShowPresents", "wait 5");
        return game;
    }

    /// <summary>
    /// Rows follow the grid's child order: row 0 is the given life and row 1 is the request.
    /// </summary>
    static GameObject Row(int index) => GameRun.Children("UI Root/PresentsUI/itemsGrid")[index].transform.Find("uiPortrait").gameObject;

    [Fact]
    public void AGiftAcceptedGivesItsLifeOnceAndIsReported()
    {
        using GameRun game = InboxWithALifeAndARequest();
        // Two lives are taken away first, so the life granted on acceptance shows in the count.
        UserData.instance.life.ChangeCount(-2);
        int lives = UserData.instance.life.count;

        Row(0).SendMessage("OnAcceptClick", null);
        game.Run("wait 2");

        Assert.Equal(lives + 1, UserData.instance.life.count);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowRewardInformer(Clone)"));

        // Leaving and reopening the inbox checks that acceptance is stored. The gift is marked
        // accepted, only the request's row remains, and the life count is unchanged, so nothing is
        // granted twice.
        game.Run("call UI Root/PresentsUI OnBackClick", "wait 3", "call GlobalSceneManager ShowPresents", "wait 5");

        Assert.Equal("accepted", (string)game.Gifts.Single(g => (string)g["from"] == "100002")["state"]);
        Assert.Single(GameRun.Children("UI Root/PresentsUI/itemsGrid"));
        Assert.Equal(lives + 1, UserData.instance.life.count);
    }

    [Fact]
    public void ALifeRequestAcceptedSendsALifeToItsSender()
    {
        using GameRun game = InboxWithALifeAndARequest();

        Row(1).SendMessage("OnAcceptClick", null);
        game.Run("wait 2");

        // Accepting the request creates a new gift from the player to 100003.
        JToken life = game.Gifts.Single(g => (string)g["to"] == "100003");
        Assert.Equal(("100001", "give", 20), ((string)life["from"], (string)life["action"], (int)life["virality_id"]));
    }

    [Fact]
    public void GetAllAcceptsEveryGift()
    {
        using GameRun game = InboxWithALifeAndARequest();
        UserData.instance.life.ChangeCount(-2);
        int lives = UserData.instance.life.count;

        game.Run("tap UI Root/PresentsUI/getAllButton", "wait 2", "call UI Root/PresentsUI OnBackClick", "wait 3");

        // Only the given life adds to the count, so lives rise by exactly one.
        Assert.Equal(lives + 1, UserData.instance.life.count);
        // Both incoming gifts to 100001 end accepted, while the life sent back to 100003 stays
        // "new".
        Assert.All(game.Gifts, g => Assert.Equal((string)g["to"] == "100001" ? "accepted" : "new", (string)g["state"]));
        // Three records in all: the two seeded ones plus the life sent back for the request.
        Assert.Equal(3, game.Gifts.Count);
    }

    [Fact]
    public void GetAllOfAGiftWithoutALifeGivesItsWholeDrop()
    {
        using var game = new GameRun(signIn: true);
        // Virality id 30 names a gift without a life, so its drop goes to the currency instead.
        game.Send("method=mobile_virality&action=give_life&virality_id=30&uid=100002&pids=100001");
        game.Run("call GlobalSceneManager ShowPresents", "wait 5");
        CurrencyLibItem bows = CurrencyLibrary.instance.GetItem(2);
        int money = UserData.instance.money.GetCount(bows);

        game.Run("tap UI Root/PresentsUI/getAllButton", "wait 2");

        // The system gift's drop is three bows.
        Assert.Equal(money + 3, UserData.instance.money.GetCount(bows));
    }
}
