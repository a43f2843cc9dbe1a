using System;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using PFExtensions;

public class LevelWinWindowController : SocialFriendsWindowController
{
    private LevelLibItem _nextLevel;
    private bool _showNextLevel = false;

    [SerializeField]
    private LevelWinStarsContentController _starsController;

    [SerializeField]
    private LevelWinLevelIdController _idController;

    [SerializeField]
    private LevelWinRecordLabelController _recordController;

    public LevelData LevelData { get; protected set; }

    /// <summary>
    /// Start only locks the layers. base.Start is called from Load instead, after LevelData has
    /// been assigned.
    /// </summary>
    protected override void Start()
    {
		WindowsManager.instance.LockForLayers(new[] { "Windows", "UI" });
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // These checks must run before ShowNextWindow, because CommonNextLevelConditions reads the
        // NeedShow flags they set.
        MapUI.CheckNeedShowBulbulyator (LevelData.levelLib.dotID);

        MapUI.CheckNeedShowRateApp(LevelData.levelLib.dotID);

        if (LevelData.levelLib.isAdvType)
        {
            IntegrationsManager.Instance.TryGiveRewardForCurrentIntegration();
        }
        else
        {
            // Clearing the integration for non-ad levels means GoToMap and AdvNextLevelConditions
            // do not see an integration left over from earlier.
            IntegrationsManager.Instance.SetCurrentIntegration(string.Empty);
        }

        CatchMeManager.Instance.TryGiveReward(LevelData.levelLib.dotID);

        ShowNextWindow();
    }

    private void ShowNextWindow()
    {
        // When an integration is active, the next level opens even past level_design or with map
        // popups pending.
        if (CommonNextLevelConditions() || AdvNextLevelConditions())
        {
            ShowStartLevelWindow();
        }
        else
        {
            GoToMap();
        }
    }

    private void GoToMap()
    {
        AddLevelInDesignAlert();

        if (IntegrationsManager.Instance.currentIntegration != null
            && IntegrationsManager.Instance.currentIntegration.type == "map"
            && !MapUI.NeedShowIntegrationReward)
        {
            // A map-type integration with no pending reward returns the map focused on this level.
            GlobalSceneManager.instance.ShowMap(LevelData.levelLib.id);
        }
        else if (LevelData.levelLib.isBonusType
                || (LevelData.levelLib.isUsualType && LevelData.levelLib.id != UserData.instance.levelStatistics.currentLevel
                        && LevelData.levelLib.id != UserData.instance.levelStatistics.lastPassedLevel))
        {
            // Bonus levels, and replays of usual levels that are neither current nor last passed,
            // restore the saved camera position.
            GlobalSceneManager.instance.ShowMap(LevelData.levelLib.id, UserData.instance.lastCamPosition);
        }
        else
        {
            GlobalSceneManager.instance.ShowMap();
        }
    }

    private void AddLevelInDesignAlert()
    {
        if (LevelData.levelLib.isBonusType)
        {
            return;
        }

        // Shows an alert when the next level is at or beyond the level_design limit. Bonus levels
        // never show it.
        if (_nextLevel != null && _nextLevel.dotID >= Controls.instance.level_design)
        {
            MapAlerts.instance.Add(LocaleManager.instance.GetItem("level_desing_title"), LocaleManager.instance.GetItem("level_desing"));
        }
    }

    private void ShowStartLevelWindow()
    {
        WindowsManager.instance.ShowStartLevel (_nextLevel);

        if (NeedShowAuth ()) {
            Action action = () => WindowsManager.instance.ShowAuthorize ();
            // The authorize window follows half a second after the start-level window is
            // requested.
            GlobalSceneManager.instance.Invoke (0.5f, action);
        }
    }

    private bool CommonNextLevelConditions()
    {
        return _showNextLevel && _nextLevel != null &&
            _nextLevel.dotID < Controls.instance.level_design &&
            !MapUI.NeedShowBulbulyator &&
            !MapUI.NeedShowRateApp;
    }

    private bool AdvNextLevelConditions()
    {
        return IntegrationsManager.Instance.currentIntegration != null
            && _showNextLevel && _nextLevel != null;
    }

    public void Load(LevelData levelData, LevelLibItem nextLevel)
    {
        // Play time is truncated to whole seconds.
        int seconds = (int)(Time.realtimeSinceStartup - PlayPanel.levelTimeStart);
        
		LogTable.AddTransactionLevel(levelData.levelLib.id, levelData.useBoost, levelData.useTurns, levelData.turnsCount,
			LogTable.TransactionType.LEVEL_COMPLETE, levelData.levelLib.GetCompleteStarsCount (levelData.score), levelData.score, seconds, PlayPanel.match3Self, PlayPanel.match3All);

        Main.instance.pfevents.LogSend();
        
		LevelData = levelData;
        _nextLevel = nextLevel;

        StartCoroutine(OpenCoroutine());
        base.Start();
        AudioManager.instance.RemoveMusic("level");
        AudioManager.instance.PlayLooped("win_theme_1_1", true, gameObject);

        PlayPanel.canShowAvailableTurn = false;

        if (LevelData.levelLib.dotID == 10)
        {
            AppsFlyerHelper.SendLevelCompleted(LevelData.levelLib.dotID.ToString());
        }

        // Escape closes through OnClosed. The handler is removed again in OnDestroy.
        Main.instance.onEscapeClick += OnClosed;

        _starsController.AnimateStarsForMainPart(LevelData);
        _idController.LoadLevelId();
        _recordController.LoadRecord();
    }

    public void RunNextLevel()
    {
        // The flag must be set before Close, because OnClosed reads it to decide between the next
        // level and the map. Any other close path leaves it false.
        _showNextLevel = true;
        Close();
    }

    protected override void OnDestroy()
    {
        Main.instance.onEscapeClick -= OnClosed;
        base.OnDestroy();
    }

    protected override void OnOpened()
    {
        base.OnOpened();

        int hadDeltaTime = PFExtension.GetTimestamp() - UserData.instance.lastHyperAdXShow;
        Debug.Log(string.Format("hyperads: Controls.instance.hyperadxWin = {0}, hadDeltaTime = {1}, Controls.instance.hyperadxCooldown = {2}", Controls.instance.hyperadxWin, hadDeltaTime, Controls.instance.hyperadxCooldown));
        // The interstitial needs the feature enabled, a cooldown strictly exceeded since the last
        // show, and a network connection.
        if (Controls.instance.hyperadxWin && hadDeltaTime > Controls.instance.hyperadxCooldown && DeviceInfo.IsNetworkAvailable())
        {
            Debug.Log("appodeal: show advertisement on level win");
            AdvertisementManager.Instance.ShowInterstitial();
        }
    }

    bool NeedShowAuth ()
    {
        return LevelScene.IsItFirstWinForCurrentLevel 
            && !SettingsManager.IsSynchronized ()
            && Controls.instance.authTriggerEnabled 
            && Controls.instance.authTriggerLevel == LevelData.levelLib.dotID;
    }
}
