/*
 * Fills one orientation of the buy window with a boost, a buff or a boost pack: name, description,
 * price and icon, plus either a count badge or a grid of the pack's boosts. The close and buy
 * buttons only forward to the onCloseBtnClick and onBuyBtnClick actions that the controller
 * assigns. The buy button is hidden when there is no market item or when the user already has one
 * of its buffs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuyBoostWindowView : MonoBehaviour
{
	[SerializeField]
	private UISprite boostIcon;

	[SerializeField]
	private UILabel boostName;

	[SerializeField]
	private UILabel boostDescription;

	[SerializeField]
	private UIGrid boostsGrid;

	[SerializeField]
	private UILabel boostPrice;

	[SerializeField]
	private UILabel boostCountLabel;

	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private GameObject buyBtn;

	[SerializeField]
	private GameObject itemPrototype;

	public Action onCloseBtnClick;

	public Action onBuyBtnClick;

	public void SetBoost(BoostLibItem boost)
	{
		MarketLibItem itemByBoost = MarketLibrary.instance.GetItemByBoost(boost.id);
		boostName.text = LocaleManager.instance.GetItem(boost.title);
		boostDescription.text = LocaleManager.instance.GetItem(boost.description);
		boostPrice.text = itemByBoost.price.count.ToString();
		boostIcon.spriteName = boost.GetSpriteName();
		// Uses the quantity from the first market entry that holds only this boost. For example,
		// an entry giving 3 of it shows a badge reading 3, while a quantity of 1 or no matching
		// entry hides the badge.
		List<MarketLibItem> forMarket = MarketLibrary.instance.GetForMarket();
		int boostCount = 0;
		List<BoostDropItem> boostItems;
		if (forMarket != null)
		{
			for (int i = 0; i < forMarket.Count; i++)
			{
				boostItems = forMarket[i].drops.GetBoostItems();
				if (boostItems != null && boostItems.Count == 1 && boostItems[0].libItem == boost.id)
				{
					boostCount = boostItems[0].count;
					break;
				}
			}
		}
		if (boostCount > 1)
		{
			boostCountLabel.text = boostCount.ToString();
			boostCountLabel.gameObject.SetActive(true);
		}
		else
		{
			boostCountLabel.gameObject.SetActive(false);
		}
		SetBuyButtonActivity(itemByBoost);
	}

	public void SetBoost(MarketLibItem marketItem)
	{
		boostName.text = LocaleManager.instance.GetItem(marketItem.title);
		boostPrice.text = marketItem.price.count.ToString();
		boostIcon.spriteName = marketItem.GetSpriteName();
		// For packs, the description is hidden and the grid's parent, which holds the pack
		// contents, is shown in its place.
		boostDescription.gameObject.SetActive(false);
		boostsGrid.transform.parent.gameObject.SetActive(true);
		LoadBoosts(marketItem.drops.GetBoostItems());
		SetBuyButtonActivity(marketItem);
	}

	public void SetBuff(MarketLibItem marketItem)
	{
		boostName.text = LocaleManager.instance.GetItem(marketItem.title);
		boostPrice.text = marketItem.price.count.ToString();
		boostIcon.spriteName = marketItem.GetSpriteName();
		boostDescription.text = LocaleManager.instance.GetItem(marketItem.description);
		SetBuyButtonActivity(marketItem);
	}

	private void Start()
	{
		// Close reacts on press-down and buy on a full click.
		UIEventListener.Get(closeBtn).onPress += OnCloseBtnClick;
		UIEventListener.Get(buyBtn).onClick += OnBuyBtnClick;
	}

	private void SetBuyButtonActivity(MarketLibItem marketItem)
	{
		if (marketItem == null)
		{
			buyBtn.SetActive(false);
			return;
		}
		// Owning any single one of the item's buffs is enough to hide the button.
		foreach (BuffDropItem buffItem in marketItem.drops.GetBuffItems())
		{
			if (UserData.instance.buffs.ContainsKey(buffItem.id))
			{
				buyBtn.SetActive(false);
			}
		}
	}

	private void OnCloseBtnClick(GameObject button, bool isPressed)
	{
		if (isPressed && onCloseBtnClick != null)
		{
			onCloseBtnClick();
		}
	}

	private void OnBuyBtnClick(GameObject button)
	{
		if (onBuyBtnClick != null)
		{
			onBuyBtnClick();
		}
	}

	private void LoadBoosts(List<BoostDropItem> boosts)
	{
		foreach (BoostDropItem boost in boosts)
		{
			LoadBoost(boost);
		}
	}

	private void LoadBoost(BoostDropItem boost)
	{
		// Each boost gets its own copy of the prototype parented under the grid, placed at the
		// grid's local origin.
		GameObject item = PrefabHelper.InstantiatePrefab(itemPrototype, boostsGrid.gameObject, true);
		item.transform.localPosition = Vector3.zero;
		item.GetComponent<WindowBoostBuyItem>().Load(boost);
	}
}
