/*
 * The level-failed window. Start switches from the level music to the lose theme and wires the
 * close, replay and ask buttons plus the escape key. Load builds the goal items, best score and
 * level number, then opens the window. Once it is open, an interstitial ad is shown only if every
 * condition in OnOpened holds. Each button sets a flag and closes the window, and OnClosed acts on
 * those flags.
 */
using PFExtensions;
using Garmerel;
using Garmerel.Native.Crossplatform;
using System.Collections.Generic;
using UnityEngine;

public class LevelFailWindowController : WindowController
{
	private LevelData levelData;

	[SerializeField]
	private GameObject closeBtn;

	[SerializeField]
	private GameObject replayBtn;

	[SerializeField]
	private GameObject askBtn;

	[SerializeField]
	private GameObject goalsContent;

	[SerializeField]
	private GameObject conditionItemPrefab;

	[SerializeField]
	private UILabel recordLabel;

	[SerializeField]
	private BitmapNumber levelIdTitle;

	/// <summary>
	/// OnClosed checks isReplay, then isClose, then isMarket, so the first flag that is set decides
	/// what happens after closing.
	/// </summary>
	private bool isReplay;

	private bool isClose;

	private bool isMarket;

	protected override void Start()
	{
		AudioManager.instance.RemoveMusic("level");
		AudioManager.instance.PlayLooped("lose_theme_1_1", true, gameObject);
		base.Start();
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(replayBtn).onClick += OnReplayClick;
		UIEventListener.Get(askBtn).onClick += OnAskClick;
		// The escape hook is removed in OnDestroy, not when the window closes.
		Main.instance.onEscapeClick += OnCloseClick;
	}

	public void Load(LevelData levelData)
	{
		this.levelData = levelData;
		// The level scene is told about the failure before the content is built. Open is called
		// here rather than in Start.
		LevelScene.instance.onFailConfirm();
		LoadConditions();
		LoadRecord();
		LoadLevelIdTitle();
		Open(true);
	}

	protected override void OnOpened()
	{
		// An ad needs every one of these: the lose-ad switch on, a gap since the last ad larger
		// than the cooldown, network access, video not disabled, a ready ad, the current unlocked
		// level's dotID above 50, and adsStatus equal to 0. With a cooldown of 300, a gap of 200
		// blocks the ad and 301 allows it.
		int secondsSinceLastAd = PFExtension.GetTimestamp() - UserData.instance.lastHyperAdXShow;
		bool isAdReady = AdvertisementManager.Instance.CheckReadyFlag();
		if (Controls.instance.hyperadxLose && secondsSinceLastAd > Controls.instance.hyperadxCooldown && DeviceInfo.IsNetworkAvailable() && !Controls.instance.doNotShowVideo && isAdReady && UserData.instance.CurrentUnlockedLevel.dotID > 50 && AdvertisementManager.Instance.adsStatus == 0)
		{
			Debug.Log("appodeal: show advertisement on level fail");
			AdvertisementManager.Instance.ShowInterstitial();
		}
	}

	/// <summary>
	/// The escape path; unlike the button handler below, it has no press state to check.
	/// </summary>
	private void OnCloseClick()
	{
		Close(false, true);
		isClose = true;
	}

	private void LoadLevelIdTitle()
	{
		// The title shows the level's dotID, not its internal id.
		levelIdTitle.value = levelData.levelLib.dotID;
		levelIdTitle.spacing = -10;
		levelIdTitle.Render();
	}

	private void LoadConditions()
	{
		List<LevelFailConditionItemController> list = CreateItems();
		float widthAccumulator = 0f;
		foreach (LevelFailConditionItemController item in list)
		{
			// The items are laid left to right and overlap by 5 units. For example, three 100-wide
			// items sit at 0, 95 and 190, and widthAccumulator ends at 285.
			item.transform.localPosition = new Vector3(widthAccumulator, 0f, 0f);
			widthAccumulator += item.GetWidth() - 5f;
		}
		// Centers the row around the container. With widthAccumulator at 285, the container moves
		// left by 285 × 0.5 − 20 = 122.5 units.
		goalsContent.transform.localPosition += new Vector3(-widthAccumulator * 0.5f + 20f, 0f, 0f);
	}

	private List<LevelFailConditionItemController> CreateItems()
	{
		List<LevelFailConditionItemController> list = new List<LevelFailConditionItemController>();
		// The first item is built with no condition. Each condition then adds one item, except
		// color-combo conditions, which add one item per combo key. One plain condition plus a
		// combo with two keys gives 1 + 1 + 2 = 4 items.
		list.Add(CreateCondition());
		foreach (BaseLevelCondition condition in levelData.levelLib.conditions.allConditions)
		{
			if (condition is ColorComboLevelCondition)
			{
				foreach (ColorComboStruct key in (condition as ColorComboLevelCondition).comboCount.Keys)
				{
					list.Add(CreateColorComboCondition(key, (condition as ColorComboLevelCondition).comboCount[key]));
				}
			}
			else
			{
				list.Add(CreateCondition(condition));
			}
		}
		return list;
	}

	private LevelFailConditionItemController CreateColorComboCondition(ColorComboStruct str, int value)
	{
		LevelFailConditionItemController item = NGUITools.AddChild(goalsContent, conditionItemPrefab).GetComponent<LevelFailConditionItemController>();
		item.LoadColorCombo(str, value, levelData);
		return item;
	}

	private LevelFailConditionItemController CreateCondition(BaseLevelCondition condition = null)
	{
		LevelFailConditionItemController item = NGUITools.AddChild(goalsContent, conditionItemPrefab).GetComponent<LevelFailConditionItemController>();
		item.Load(condition, levelData);
		return item;
	}

	private void LoadRecord()
	{
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(levelData.levelLib.id);
		// A level with no stored statistics shows a best score of 0.
		recordLabel.text = ((statistics != null) ? statistics.bestScore : 0).ToString();
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false, true);
			isClose = true;
		}
	}

	private void OnReplayClick(GameObject btn)
	{
		// With zero lives, the no-lives window opens and this window stays open.
		if (UserData.instance.life.count == 0)
		{
			WindowsManager.instance.ShowNoLives();
			return;
		}
		Close(false, true);
		// Past the zero check, any positive count sets isReplay and clears isClose; only a
		// negative count would set isClose instead.
		isReplay = (UserData.instance.life.count > 0);
		isClose = !isReplay;
	}

	private void OnAskClick(GameObject btn)
	{
		isMarket = true;
		Close(false, true);
	}

	protected override void OnClosed()
	{
		base.OnClosed();
		// Reset on every close, whichever button caused it.
		LevelScene.additionalMovesShowed = false;
		if (isReplay)
		{
			PlayPanel.instance.Replay();
		}
		else if (isClose)
		{
			// Bonus levels, and usual levels that are neither the current nor the last passed
			// level, reopen the map at that level with the saved camera position. Every other
			// level opens the map with 0 and null.
			if (levelData.levelLib.isBonusType || (levelData.levelLib.isUsualType && levelData.levelLib.id != UserData.instance.levelStatistics.currentLevel && levelData.levelLib.id != UserData.instance.levelStatistics.lastPassedLevel))
			{
				GlobalSceneManager.instance.ShowMap(levelData.levelLib.id, UserData.instance.lastCamPosition);
			}
			else
			{
				GlobalSceneManager.instance.ShowMap(0, null);
			}
		}
		else if (isMarket)
		{
			GlobalSceneManager.instance.ShowMarket();
		}
	}

	protected override void OnDestroy()
	{
		Main.instance.onEscapeClick -= OnCloseClick;
		base.OnDestroy();
	}
}
