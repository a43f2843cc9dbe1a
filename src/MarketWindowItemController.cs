/*
 * One market entry in the scroll list: Initialize fills title, price, icon and pack size from a
 * MarketLibItem and joins the item to the list's scroll view. Buying checks the price against the
 * player's money, opening the bank or a no-network notice when short; otherwise it charges, logs,
 * applies the drops and asks MarketUI to refresh every item's owned-boost label. The info button
 * opens the boost window with a callback doing the same refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarketWindowItemController : MonoBehaviour
{
    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private GameObject buyBtn;

    [SerializeField]
    private GameObject infoBtn;

    [SerializeField]
    private UILabel boostsCountLabel;

	[SerializeField]
	private UILabel priceLabel;

	[SerializeField]
	private UILabel countLabel;

    [SerializeField]
    private UISprite sprite;

    [SerializeField]
    private MarketLibItem marketData;

    [SerializeField]
    private UIDragScrollView dragScrollView;
    
	/// <summary>
	/// Owned-boost label colours: dark when the player holds the boost, grey at zero.
	/// </summary>
	private static Color darkColor = new Vector4(0.19f, 0.13f, 0.1f, 1f);
    
	private static Color greyColor = new Vector4(0.5f, 0.5f, 0.5f, 1f);

    private void Awake()
    {
        UIEventListener.Get(this.buyBtn).onClick += this.OnBuyClick;
        UIEventListener.Get(this.infoBtn).onClick += this.OnInfoClick;
    }

    public void Initialize(MarketLibItem marketData, UIScrollView scrollView)
    {
        this.marketData = marketData;
        // Lets drags on this item scroll the shared list.
        this.dragScrollView.scrollView = scrollView;
        this.titleLabel.text = LocaleManager.instance.GetItem(marketData.title);
        this.priceLabel.text = marketData.price.count.ToString();
        this.sprite.spriteName = marketData.GetSpriteName();
        List<BoostDropItem> boostItems = marketData.drops.GetBoostItems();
        // Pack size shows only for a single boost type with more than one unit; e.g. one boost of
        // count 3 shows "3", while a count of 1 or two boost types hides it.
        if (boostItems != null && boostItems.Count == 1 && boostItems[0].count > 1)
        {
            this.countLabel.text = marketData.drops.GetBoostItems()[0].count.ToString();
            this.countLabel.gameObject.SetActive(true);
        }
        else
        {
            this.countLabel.gameObject.SetActive(false);
        }
        this.RefreshBoostsCountLabel();
    }

    public void RefreshBoostsCountLabel()
    {
        // Only entries with exactly one boost type get an owned count; e.g. the localized prefix
        // followed by 2 when the player holds two.
        if (this.IsBoost())
        {
            this.boostsCountLabel.text = LocaleManager.instance.GetItem("market-window-boosts-count") + this.GetBoostsCount().ToString();
            this.ChangeColorByCount(this.GetBoostsCount());
            return;
        }
        this.boostsCountLabel.text = string.Empty;
    }

    private bool IsBoost()
    {
        return this.marketData.drops.GetBoostItems().Count == 1;
    }

    private int GetBoostsCount()
    {
        int result = 0;
        // TryGetValue leaves result at 0 when the player has none of this boost, which
        // ChangeColorByCount turns grey.
        UserData.instance.boosts.TryGetValue(this.marketData.drops.GetBoostItems()[0].libItem, out result);
        return result;
    }
    
	private void ChangeColorByCount(int count)
    {
        this.boostsCountLabel.color = ((count <= 0) ? greyColor : darkColor);
    }

    private void OnBuyClick(GameObject btn)
    {
        // Nothing is charged unless money covers the full price.
        if (!UserData.instance.money.TestCovers(this.marketData.price))
        {
            if (Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
            {
                WindowsManager.instance.ShowBank();
            }
            else
            {
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title", null), LocaleManager.instance.GetItem("internet-alert", null), null);
            }
            return;
        }
        // Money is taken before drops are applied, and the logged amount is price.count.
        UserData.instance.money.SubtractMoney(this.marketData.price);
        LogTable.AddTransactionBuy(UserData.instance.levelStatistics.currentLevel, LogTable.TransactionType.MARKET, this.marketData.id, this.marketData.price.count, null);
        FacebookEventManager.LogMoneySpent(LogTable.TransactionType.MARKET, this.marketData.id, this.marketData.price.count);
        UserData.instance.ApplyDrops(this.marketData.drops);
        // The buy button hides once the player owns any buff from this entry's drops.
        this.buyBtn.SetActive(!this.IfBuffAlreadyExist());
        WindowsManager.instance.ShowPopup(LocaleManager.instance.GetItem("buy-complete", null));
        MarketUI.Instance.RefreshBoostsCountLabels();
    }

    private bool IfBuffAlreadyExist()
    {
        foreach (BuffDropItem buff in this.marketData.drops.GetBuffItems())
        {
            if (UserData.instance.buffs.ContainsKey(buff.id))
            {
                return true;
            }
        }
        return false;
    }

    private void OnInfoClick(GameObject btn)
    {
        // Given to ShowBoostBuy; it re-checks the buy button and refreshes all labels as a direct
        // purchase does.
        Action callback = delegate
        {
            this.buyBtn.SetActive(!this.IfBuffAlreadyExist());
            MarketUI.Instance.RefreshBoostsCountLabels();
        };
        WindowsManager.instance.ShowBoostBuy(this.marketData, callback);
    }
}
