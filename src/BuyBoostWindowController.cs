/*
 * Buys a boost, a buff or a boost pack with in-game money and shows it in matching landscape and
 * portrait views. One of the two Load overloads picks the boost or market item, both views display
 * it, and both views' buttons call back into this controller. A purchase either deducts the price
 * and applies the drops, or, when money is short, closes the window and opens the bank or a
 * no-internet message. The close callback runs from OnClosed, except on the short-money path,
 * where it is cleared first.
 */
using System;
using UnityEngine;

public class BuyBoostWindowController : OrientableWindowController
{
	[SerializeField]
	private BuyBoostWindowView landscapeView;

	[SerializeField]
	private BuyBoostWindowView portraitView;

	/// <summary>
	/// Set only by the boost-ID overload of Load. While it is null, a completed purchase is not
	/// logged against any level.
	/// </summary>
	private LevelLibItem levelLibItem;

	private BoostLibItem boostLib;

	private MarketLibItem marketLib;

	private Action closeCallback;

	protected override void Start()
	{
		base.Start();
		landscapeView.onCloseBtnClick = OnCloseClick;
		portraitView.onCloseBtnClick = OnCloseClick;
		landscapeView.onBuyBtnClick = OnBuyClick;
		portraitView.onBuyBtnClick = OnBuyClick;
		Open(true);
	}

	public void Load(LevelLibItem levelLib, int boostID, Action closeCallback)
	{
		this.closeCallback = closeCallback;
		levelLibItem = levelLib;
		boostLib = BoostLibrary.instance.GetItem(boostID);
		marketLib = MarketLibrary.instance.GetItemByBoost(boostID);
		portraitView.SetBoost(boostLib);
		landscapeView.SetBoost(boostLib);
	}

	public void Load(MarketLibItem marketItem, Action closeCallback)
	{
		this.closeCallback = closeCallback;
		// A market item with exactly one boost is shown as that single boost. Otherwise, an item
		// with any buffs is shown as a buff, and anything else is shown as a pack listing its
		// boosts.
		int count = marketItem.drops.GetBoostItems().Count;
		if (count == 1)
		{
			boostLib = BoostLibrary.instance.GetItem(marketItem.drops.GetBoostItems()[0].libItem);
			// In the single-boost case, the price and drops come from the market entry looked up
			// by boost ID, not from the item passed in.
			marketLib = MarketLibrary.instance.GetItemByBoost(boostLib.id);
			portraitView.SetBoost(boostLib);
			landscapeView.SetBoost(boostLib);
		}
		else if (marketItem.drops.GetBuffItems().Count != 0)
		{
			marketLib = marketItem;
			portraitView.SetBuff(marketItem);
			landscapeView.SetBuff(marketItem);
		}
		else
		{
			marketLib = marketItem;
			portraitView.SetBoost(marketItem);
			landscapeView.SetBoost(marketItem);
		}
	}

	private string GetBoostPreviewName(BoostLibItem data)
	{
		switch (data.id)
		{
		case 7:
			return "item_9";
		case 8:
			return "item_8";
		case 9:
			return "item_3";
		case 10:
			return "item_6";
		default:
			return string.Empty;
		}
	}

	private void OnBuyClick()
	{
		if (marketLib == null)
		{
			Debug.LogWarning("marketLib is null!");
		}
		else if (!UserData.instance.money.TestCovers(marketLib.price))
		{
			// Clearing the callback before Close keeps OnClosed from running it while the bank or
			// error window takes over.
			closeCallback = null;
			Close(false, true);
			if (Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
			{
				WindowsManager.instance.ShowBank();
			}
			else
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
			}
		}
		else
		{
			// Money is subtracted before the drops are applied. Logging only happens when a level
			// item was given in Load.
			UserData.instance.money.SubtractMoney(marketLib.price);
			UserData.instance.ApplyDrops(marketLib.drops);
			if (levelLibItem != null)
			{
				LogTable.AddTransactionBuy(levelLibItem.id, LogTable.TransactionType.BOOST, marketLib.id, marketLib.price.count, null);
				FacebookEventManager.LogMoneySpent(LogTable.TransactionType.BOOST, marketLib.id, marketLib.price.count);
			}
			WindowsManager.instance.ShowPopup(LocaleManager.instance.GetItem("buy-complete"));
			Close(false, true);
		}
	}

	private void OnCloseClick()
	{
		Close(false, true);
	}

	protected override void OnClosed()
	{
		if (closeCallback != null)
		{
			closeCallback();
		}
		base.OnClosed();
	}
}
