/*
 * Fills one orientation's integration news panel and handles its enter button. Init makes
 * IntegrationsManager select the integration, loads its zone, and lets caseID pick the texts.
 * Values below 2 show start texts plus the drop grid and level and star progress. Values of 2 and
 * above show finish texts and hide that block. The enter button opens the map at the zone's
 * current level, or for caseID above 1 calls the navigate callback. For any nonzero case it also
 * logs popup statistics and an advertising request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IntegrationNewsController : MonoBehaviour
{
    #region FIELDS
    [SerializeField] UISprite _mainImage;
    [SerializeField] UIButton _enterWorldBtn;
    [SerializeField] UILabel _title;
    [SerializeField] UILabel _congratulationsText;
    [SerializeField] UILabel _pillowsCounter;
    [SerializeField] GameObject _pillowsCheckmark;
    [SerializeField] UILabel _starsCounter;
    [SerializeField] GameObject _starsCheckmark;
    [SerializeField] GameObject _integrationDropPrefab;
    [SerializeField] UIGrid _dropGrid;
    [SerializeField] UILabel _timerLabel;
    [SerializeField] GameObject _dropAndConditions;
    [SerializeField] UILabel _btnLabel;
    public UIButton _closeBtn;

    private IntegrationLibItem _currentIntegration;
    private ZoneLibItem _currentZone;
    /// <summary>
    /// Holds the zone's level ids and is filled only for start cases. finishedLevels and
    /// collectedStars are summed from it.
    /// </summary>
    List<int> levelsList = new List<int>();
    private int finishedLevels;
    private int collectedStars;
    private bool _completed;
    private Action<int> navigateUrl;
    private int _caseID;

    /// <summary>
    /// NGUI colour markup that tints only the first argument, so 3 and 10 render as a coloured 3
    /// followed by /10.
    /// </summary>
    private const string GREEN_COLOR = "[1af94b]{0}[-]/{1}";
    #endregion

    #region METHODS
    void Awake()
    {
        UIEventListener.Get(_enterWorldBtn.gameObject).onClick += OnEnterWorldBtnClick;
    }

    public void Init(string integrationTextId, string orientation, Action<int> navigate, int caseID = 0)
    {
        _caseID = caseID;
        navigateUrl = navigate;
        // The integration must be set on the manager before currentIntegration is read, since
        // every later step depends on it.
        IntegrationsManager.Instance.SetCurrentIntegration(integrationTextId);
        _currentIntegration = IntegrationsManager.Instance.currentIntegration;
        _currentZone = ZoneLibrary.instance.GetItem(_currentIntegration.zoneId);
        _mainImage.spriteName = integrationTextId + "_news_" + orientation;
        _congratulationsText.text = string.Empty;

        // Cases 0 and 1 are the start screen. The level list must be loaded before counting, and
        // counting must finish before the counters are filled.
        if (caseID < 2)
        {
            _title.text = LocaleManager.instance.GetItem(integrationTextId + "_startTitle");
            _timerLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_startDescription");
            _btnLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_startBtn");
            levelsList = IntegrationLibrary.instance.GetZoneLevels(_currentIntegration.zoneId);
            CountFinishedLevelsAndStars();
            FillDropGrid();
            FillStarsAndPillowsBlock();
        }
        else
        {
            _title.text = LocaleManager.instance.GetItem(integrationTextId + "_finishTitle");
            // Case 2 and any higher case differ only in their description and button texts.
            if (caseID == 2)
            {
                _timerLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_finishDescription");
                _btnLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_finishBtn");
            }
            else
            {
                _timerLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_finishDescriptionAfterDrop");
                _btnLabel.text = LocaleManager.instance.GetItem(integrationTextId + "_finishBtnAfterDrop");
            }
            _dropAndConditions.SetActive(false);
        }
    }

    void OnEnterWorldBtnClick(GameObject btn)
    {
        // An active lock on the highlighted-area hider is cleared and its input restrictions are
        // removed before navigating.
        if (HiderWithHighlightedAreaManager.Instance.IsLock)
        {
            HiderWithHighlightedAreaManager.Instance.IsLock = false;
            HiderWithHighlightedAreaManager.Instance.RemoveInputRestrictions();
        }

        // Case 0 goes to the map without statistics. Case 1 also goes to the map but sets
        // tryGoToIntegrationFromWindow. Cases above 1 hand the case id to the navigate callback.
        if (_caseID == 0)
        {
            GlobalSceneManager.instance.ShowMap(UserData.instance.levelStatistics.GetCurrentLevelForZone(_currentZone).id);
        }
        else
        {
            UserData.instance.integrationStatistics.AddPopupStatistic(_caseID, false, true);
            if (_caseID > 1)
            {
                navigateUrl(_caseID);
            }
            else
            {
                IntegrationsManager.Instance.tryGoToIntegrationFromWindow = true;
                GlobalSceneManager.instance.ShowMap(UserData.instance.levelStatistics.GetCurrentLevelForZone(_currentZone).id);
            }

            TALTETRA.RequestLog.Advertising(IntegrationsManager.Instance.currentIntegration.id, (respone, text) => { });
        }
    }

    void OnDestroy()
    {
        UIEventListener.Get(_enterWorldBtn.gameObject).onClick -= OnEnterWorldBtnClick;
    }

    void FillDropGrid()
    {
        // Only BoostDropItem rewards produce a grid entry, and other drop types are skipped. Each
        // entry shows the boost sprite and "x" plus the count, for example x3.
        foreach (var reward in _currentIntegration.drops.items)
        {
            if (reward is BoostDropItem)
            {
                var boostReward = (BoostDropItem)reward;
                var boostItem = BoostLibrary.instance.GetItem(boostReward.libItem);
                var drop = Instantiate(_integrationDropPrefab, _dropGrid.transform);
                drop.transform.localScale = Vector3.one;
                drop.GetComponentInChildren<UISprite>().spriteName = boostItem.GetSpriteName();
                drop.GetComponentInChildren<UILabel>().text = "x" + reward.count;
            }
        }
    }

    void FillStarsAndPillowsBlock()
    {
        // Each counter shows progress until its target is reached, then hides and shows its
        // checkmark instead. For example, 4 of 4 finished levels shows only the pillows checkmark.
        if (finishedLevels < levelsList.Count)
        {
            _pillowsCounter.text = string.Format(GREEN_COLOR, finishedLevels, levelsList.Count);
        }
        else
        {
            _pillowsCheckmark.SetActive(true);
            _pillowsCounter.gameObject.SetActive(false);
        }
        if (collectedStars < IntegrationsManager.Instance.currentIntegration.stars)
        {
            _starsCounter.text = string.Format(GREEN_COLOR, collectedStars, IntegrationsManager.Instance.currentIntegration.stars);
        }
        else
        {
            _starsCheckmark.SetActive(true);
            _starsCounter.gameObject.SetActive(false);
        }
    }

    void CountFinishedLevelsAndStars()
    {
        // A level counts as finished when any statistics exist for it, and its best star count is
        // added. Two played levels with 3 and 2 best stars give 2 finished levels and 5 stars.
        foreach (var item in levelsList)
        {
            var levelStatistics = UserData.instance.levelStatistics.GetStatistics(item);
            if (levelStatistics != null)
            {
                finishedLevels++;
                collectedStars += levelStatistics.bestStarCount;
            }
        }
    }

    void UpdateTimer()
    {
        if (_currentIntegration == null)
            return;
        // Seconds left until dateFinish, clamped at zero. A day or more left uses a different set
        // of format flags than less than a day.
        int timeLeft = Mathf.Max(0, (int)(_currentIntegration.dateFinish - PFExtensions.PFExtension.GetNonPluginLocalTimestamp()));

        if (timeLeft >= PFExtensions.PFExtension.secondsInDay)
        {
            _timerLabel.text = LocaleManager.instance.GetItem("timeLeft") + " " + PFExtensions.PFExtension.SecondsToTimeWithChars(timeLeft, true, true, false);
        }
        else
        {
            _timerLabel.text = LocaleManager.instance.GetItem("timeLeft") + " " + PFExtensions.PFExtension.SecondsToTimeWithChars(timeLeft, false, true, true);
        }
    }
    #endregion
}
