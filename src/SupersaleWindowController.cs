/*
 * Shows the supersale offer, filling localized texts with the reward value from SupersaleManager
 * and choosing one of two views. When the promoted app is already installed, the reward button is
 * shown. Otherwise the store button invites the player to install the app. Every button path runs
 * the close callback first and then closes the window.
 */
using System;
using UnityEngine;

public class SupersaleWindowController : WindowController
{
    /// <summary>
    /// This placeholder in localized strings is replaced with the reward value, so "Get {count}"
    /// with a reward of 50 becomes "Get 50".
    /// </summary>
    private const string MONEY_TEMPLATE = "{count}";
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UILabel _moneyCountOnButtonLabel;
    [SerializeField]
    private GameObject _closeButton;
    [SerializeField]
    private GameObject _rewardButton;
    [SerializeField]
    private GameObject _playStoreButton;
    [SerializeField]
    private GameObject _appStoreButton;

    private Action _onClose;
    public void Show(Action onClose)
    {
        _onClose = onClose;
        ShowView();
        Open();
    }

    private void ShowView()
    {
        string descriptionText = LocaleManager.instance.GetItem("supersale_conditions_text");
        descriptionText = descriptionText.Replace(MONEY_TEMPLATE, SupersaleManager.Instance.RewardValue.ToString());
        _descriptionLabel.text = descriptionText;
        _moneyCountOnButtonLabel.text = SupersaleManager.Instance.RewardValue.ToString();
        SetView();
        InitializeButtonsEvents();
    }

    private void SetView()
    {
        // The installed view shows the window title and the reward button, and the default view
        // shows the offer title and the store button.
        if (SupersaleManager.Instance.IsAppInstalled)
        {
            ShowAppInstalledView();
        }
        else
        {
            ShowDefaultView();
        }
    }
    
    private void ShowDefaultView()
    {
        string title = LocaleManager.instance.GetItem("supersale_offer_text");
        title = title.Replace(MONEY_TEMPLATE, SupersaleManager.Instance.RewardValue.ToString());
        _titleLabel.text = title;
        ShowStoreButton(true);
        _rewardButton.SetActive(false);
    }

    private void ShowStoreButton(bool isActive)
    {
        // This toggles only _playStoreButton, so _appStoreButton keeps the active state set in the
        // prefab.
        _playStoreButton.SetActive(isActive);
    }
    
    private void ShowAppInstalledView()
    {
        _titleLabel.text = LocaleManager.instance.GetItem("supersale_window_title");
        ShowStoreButton(false);
        _rewardButton.SetActive(true);
    }

    private void InitializeButtonsEvents()
    {
        // The null checks let a prefab omit any button, and both store buttons share one handler.
        if (_closeButton != null)
        {
            UIEventListener.Get(_closeButton).onClick += OnCloseButtonClick;
        }
        if (_rewardButton != null)
        {
            UIEventListener.Get(_rewardButton).onClick += OnRewardButtonClick;
        }
        if (_playStoreButton != null)
        {
            UIEventListener.Get(_playStoreButton).onClick += OnStoreButtonClick;
        }
        if (_appStoreButton != null)
        {
            UIEventListener.Get(_appStoreButton).onClick += OnStoreButtonClick;
        }
    }

    private void OnCloseButtonClick(GameObject btn)
    {
        CloseWindow();
    }

    private void OnRewardButtonClick(GameObject btn)
    {
        // The reward is granted before the window closes.
        SupersaleManager.Instance.GiveReward();
        CloseWindow();
    }

    private void OnStoreButtonClick(GameObject btn)
    {
        Application.OpenURL(SupersaleManager.Instance.AppUrl);
        CloseWindow();
    }

    private void CloseWindow()
    {
        // The callback runs before Close here, whereas RewardInformerController closes first.
        if (_onClose != null)
            _onClose();
        Close();
    }
}
