/*
 * Checks the market's buy buttons, which are pressed by SendMessage or by console taps. The
 * assertions cover the balance of currency 2, the boost counts, and which window opens.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MarketTests
{
    [Fact]
    public void BuyingAnItemPaysAndAddsItsBoostsOrOpensTheBankWhenShort()
    {
        using var game = new GameRun();
        game.Run("call GlobalSceneManager ShowMarket", "wait 3");
        var items = MarketLibrary.instance.GetForMarket();
        // Picks an item with exactly one boost drop, so the boost count after purchase is that
        // drop's count. If no item qualifies, the index is -1 and the lookup below throws.
        int index = items.FindIndex(item => item.drops.GetBoostItems().Count == 1);
        MarketLibItem bought = items[index];
        BoostDropItem boost = bought.drops.GetBoostItems()[0];
        // Takes the grid child at the same index as the library item.
        GameObject buy = GameRun.Children("UI Root/MarketScene/ui/itemsGrid")[index].transform.Find("buyBtn").gameObject;

        // Price plus one leaves a balance of 1 after one purchase, which is too little for a
        // second.
        UserData.instance.money.AddCount("currency2", bought.price.count + 1);
        buy.SendMessage("OnClick");
        game.Run("wait 1");

        Assert.Equal(1, UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2)));
        Assert.Equal(boost.count, UserData.instance.boosts[boost.libItem]);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowPopup(Clone)"));

        // With a balance of 1, this second click buys nothing and opens the bank instead.
        buy.SendMessage("OnClick");
        game.Run("wait 3");

        Assert.Equal(boost.count, UserData.instance.boosts[boost.libItem]);
        Assert.NotNull(Engine.Find("UI Root/Panel/WindowBank(Clone)"));
    }

    [Fact]
    public void AnItemIsBoughtAgainAfterTheBankWindowCloses()
    {
        using var game = new GameRun();
        game.Run("call GlobalSceneManager ShowMarket", "wait 3");
        // Gives exactly enough for two purchases of the first item, so buying twice ends at 0.
        UserData.instance.money.AddCount("currency2", 2 * MarketLibrary.instance.GetForMarket()[0].price.count);
        string buy = "tap UI Root/MarketScene/ui/itemsGrid/WindowMarketItem(Clone)/buyBtn";

        // Buys once, then opens and closes the bank, then buys again. The zero balance shows the
        // second purchase went through.
        game.Run(buy, "wait 3", "tap UI Root/MarketScene/ui/bankButton", "wait 3", "tap UI Root/Panel/WindowBank(Clone)/viewPortraitNormal/closeBtn", "wait 3", buy, "wait 1");

        Assert.Null(Engine.Find("UI Root/Panel/WindowBank(Clone)"));
        Assert.Equal(0, UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2)));
    }
}
