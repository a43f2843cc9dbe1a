/*
 * Shows an offer popup built from IntegrationWindowData: its texts, a reward panel, and up to
 * three buttons whose visibility follows which callbacks are set. Start reads _data for the reward
 * panel, so Load is expected to run first. A social offer in a level scene with a synchronized
 * account replaces the right button with a friend-invite panel when a friend is found. A coroutine
 * polls every 0.1 seconds to redo this once the account syncs. Update pushes orientation changes
 * to the reward panel, and views and clicks go to popup statistics by data id.
 */
#pragma warning disable CS0162 // Unreachable code detected

using UnityEngine;
using System.Collections;

public class IntegrationOfferWindowController : WindowController
{
    #region Fields
    [SerializeField] UILabel _title;
    [SerializeField] UILabel _description;

    [SerializeField] UILabel _leftButtonTitle;
    [SerializeField] UILabel _rightButtonTitle;

    [SerializeField] GameObject _closeBtn;
    [SerializeField] GameObject _leftBtn;
    [SerializeField] GameObject _rightBtn;

    [SerializeField] UITexture _image;
    [SerializeField] RewardPanelController _rewardPanelController;
    [SerializeField] WindowSocialPanelView _socialPanel;
    [SerializeField] UIGrid _buttonsGrid;


    private IntegrationWindowData _data;
    private ScreenOrientation _windowOrientation;
    #endregion
    /// <summary>
    /// Set when a social lookup finds no friend, and it ends the polling coroutine.
    /// </summary>
    bool isNoFriend; //если друзей нету - это флажок
    #region Methods
    public void Load(IntegrationWindowData data)
    {
        // The orientation is captured here so Update can detect later changes.
        _windowOrientation = CurrentScreenOrientation;
        _data = data;
        ImportData();
        AssignButtonClickEvents();
        Open();
        UserData.instance.integrationStatistics.AddPopupStatistic(_data.id, true, false);
    }

    void ImportData()
    {
        _title.text = _data.title;
        _description.text = _data.description;
        _leftButtonTitle.text = _data.leftButtonTitle;
        _rightButtonTitle.text = _data.rightButtonTitle;

        SetButtonsActivity();
    }

    private void SetButtonsActivity()
    {
        // Everything is hidden first, so a repeat call from the coroutine starts from a known
        // state.
        _closeBtn.SetActive(false);
        _leftBtn.SetActive(false);
        _socialPanel.TurnOff();
        _rightBtn.SetActive(false);

        _closeBtn.SetActive(_data.closeButtonCallback != null);
        _leftBtn.SetActive(_data.leftButtonCallback != null);

        // Social mode also requires a level scene and a synchronized account; otherwise the plain
        // right button is used.
        bool isSocial = _data.isSocial && GlobalSceneManager.instance.IsLevelScene() && SettingsManager.IsSynchronized();

        if (isSocial) 
        {
            // Friends are loaded only when no invite friend is cached, and social mode is dropped
            // if none is found after loading.
            if (LevelScene.levelData.friendForInvite == null)
            {
                LevelScene.levelData.LoadFrendsForInvite();
                LevelScene.levelData.TryLoadRandomFriendForInvite();
            }
            isSocial = LevelScene.levelData.friendForInvite != null;
            isNoFriend = LevelScene.levelData.friendForInvite == null;
        }

        if (isSocial)
        {
            _socialPanel.Load();
        }
        else
        {
            _rightBtn.SetActive(_data.rightButtonCallback != null);
        }

        _buttonsGrid.Reposition();
    }

    void AssignButtonClickEvents()
    {
        UIEventListener.Get(_closeBtn).onClick += OnCloseButtonClick;
        UIEventListener.Get(_rightBtn).onClick += OnRightButtonClick;
        // The social panel's button shares the right-button handler, so both run the right
        // callback and record a click.
        UIEventListener.Get(_socialPanel.ButtonObject).onClick += OnRightButtonClick;
        UIEventListener.Get(_leftBtn).onClick += OnLeftButtonClick;
    }

    protected override void Start()
    {
        base.Start();
        ShowRewardPanel();
        Reposition();
        StartCoroutine(ChangeButtonAfterAuth());
        Main.instance.onEscapeClick += OnEscClose;
    }

    void Update()
    {
        if (_windowOrientation != CurrentScreenOrientation) 
        {
            _windowOrientation = CurrentScreenOrientation;
            UpdateOrientation();
        }
    }

    private IEnumerator ChangeButtonAfterAuth() 
    {
        while (true)
        {
            if (isNoFriend)
            {
                break;
            }
            // Re-runs the layout while the plain right button still shows for a social offer after
            // the account has synchronized. Once a friend is found, that button is hidden and the
            // check stops firing.
            if (_data.isSocial && _rightBtn.activeSelf && SettingsManager.IsSynchronized()) 
            {
                SetButtonsActivity();
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    void ShowRewardPanel()
    {
        _rewardPanelController.Initialize(_windowOrientation, _data.reward);
    }

    void OnCloseButtonClick(GameObject btn)
    {
        Close();
        if (_data.closeButtonCallback != null)
            _data.closeButtonCallback();
    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy, and it runs only the close callback.
    /// </summary>
    void OnEscClose()
    {
        if (_data.closeButtonCallback != null)
            _data.closeButtonCallback();
    }

    protected override void OnDestroy()
    {
        Main.instance.onEscapeClick -= OnEscClose;
        base.OnDestroy();
    }

    void OnRightButtonClick(GameObject btn)
    {
        // With dontCloseOnSuccess set, the window stays open after the callback.
        if (_data == null || !_data.dontCloseOnSuccess)
            Close();
        if (_data != null && _data.rightButtonCallback != null)
            _data.rightButtonCallback();
        UserData.instance.integrationStatistics.AddPopupStatistic(_data.id, false, true);
    }

    void OnLeftButtonClick(GameObject btn)
    {
        if (_data == null || !_data.dontCloseOnSuccess)
            Close();
        if (_data != null && _data.leftButtonCallback != null)
            _data.leftButtonCallback();
        UserData.instance.integrationStatistics.AddPopupStatistic(_data.id, false, true);
    }

    void UpdateOrientation()
    {
        _rewardPanelController.UpdateOrientation(_windowOrientation);
        Reposition();
    }
    #endregion

    #region Properties
    ScreenOrientation CurrentScreenOrientation
    {
        get { return Screen.orientation; }
    }
    #endregion
}
