/*
 * Market screen: on start it switches music from level to the map theme, fills the scroll grid
 * with one item per MarketLibrary market entry and keeps every item controller found afterwards,
 * so RefreshBoostsCountLabels can update all boost counts after a purchase. An orientation change
 * replays the screen's entry animation behind the splash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarketUI : ScrollableUI
{
	private const string MARKET_ITEM_PREFAB_NAME = "Windows/WindowMarket/WindowMarketItem";
    private MarketWindowItemController[] marketItemControllerList;

    public static MarketUI Instance
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    protected override void Start()
    {
        base.Start();
        AudioManager.instance.RemoveMusic("level");
        // The map theme starts only if none is registered, so an already playing map theme is not
        // restarted.
        if (!AudioManager.instance.HasMusic("map"))
        {
            GameObject gameObject = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
            AudioManager.instance.AddMusic("map", gameObject);
        }
        this.LoadItems();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override IEnumerator ChangeOrientationCoroutine()
    {	    
        GlobalSceneManager.instance.ShowSplash();
		this.HideAnimatedElements();
		// The scroll view is reset halfway through the splash while it hides the screen; e.g.
		// splashDuration 1 gives 0.5 s before and after.
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);
		this.ResetScrollView();
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration / 2f);
		GlobalSceneManager.instance.HideSplash();
        System.Array.ForEach<TweenPosition>(this.animatorsList, delegate(TweenPosition f)
        {
            f.Restart();
        });
        // Screen.height * Ratio equals uiRoot.activeHeight, so the target y is -activeHeight in UI
        // units whatever the pixel height.
        this.scrollViewAnimator.AnimateToCurrentPosition(new Vector2(0f, Screen.height * -this.Ratio), 0f, 0.25f);
		this.ShowAnimatedElements();
    }

    private void LoadItems()
    {
        foreach (MarketLibItem marketLibItem in MarketLibrary.instance.GetForMarket())
        {
            GameObject grid = this.itemsGrid.gameObject;
            GameObject prefab = PrefabHelper.GetPrefab(MARKET_ITEM_PREFAB_NAME);
            MarketWindowItemController controller = prefab.GetComponent<MarketWindowItemController>();
            controller.Initialize(marketLibItem, this.scrollView);
            NGUITools.AddChild(grid, prefab);
        }
        // Collects every active MarketWindowItemController in the scene after the loop;
        // RefreshBoostsCountLabels depends on this list, so it can only run after LoadItems.
        this.marketItemControllerList = UnityEngine.Object.FindObjectsOfType<MarketWindowItemController>();
    }

    public void RefreshBoostsCountLabels()
    {
        System.Array.ForEach<MarketWindowItemController>(this.marketItemControllerList, delegate(MarketWindowItemController f)
        {
            f.RefreshBoostsCountLabel();
        });
    }
}
