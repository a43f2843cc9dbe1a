/*
 * Shows the prize earned for watching a video ad, taken from the first drop of the video item, and
 * runs an optional callback when the window is dismissed. Both buttons close the window and then
 * run the callback, while escape only runs the callback. OnDestroy removes the click and escape
 * handlers.
 */
using System;
using UnityEngine;

public class VideoAdsRewardWindowController : WindowController
{
    [SerializeField]
    private GameObject _closeButton;

    [SerializeField]
    private GameObject _continueBtn;

    [SerializeField]
    private UISprite prizeImg;
    [SerializeField]
    private UILabel countLabel;

    private Action _closeCallback;
    private VideoAdsLibItem videoItem;

    public void Load(VideoAdsLibItem videoItem, Action closeCallback = null)
    {
        this.videoItem = videoItem;
        _closeCallback = closeCallback;

        UIEventListener.Get(_closeButton).onClick += OnCloseButtonClick;
        UIEventListener.Get(_continueBtn).onClick += OnCloseButtonClick;

        LoadDrop();
        Open();

        Main.instance.onEscapeClick += OnEscClose;
    }

    private void OnCloseButtonClick(GameObject btn)
    {
        Close();
        OnEscClose();
    }

    private void OnEscClose()
    {
        if (_closeCallback != null)
            _closeCallback();
    }

    private void LoadDrop()
    {
        countLabel.text = "+";
        string spr = string.Empty;
        // Only the first drop item is shown, so drops must hold at least one item.
        BaseDropItem item = videoItem.drops.items[0];
        if (item is BoostDropItem)
        {
            BoostDropItem boostItem = item as BoostDropItem;
            BoostLibItem boost = BoostLibrary.instance.GetItem(boostItem.libItem);
            spr = boost.GetSpriteName();
            // The count is appended to the "+", so a boost count of 3 reads "+3".
            countLabel.text += boostItem.count.ToString();
        }
        else if (item is MoneyDropItem)
        {
            MoneyDropItem moneyItem = item as MoneyDropItem;
            // Money drops always use one fixed bank icon.
            spr = "bank_ico_03_03";
            countLabel.text += moneyItem.count.ToString();
        }

        // For any other drop type the sprite name stays empty and the label reads just "+".
        prizeImg.spriteName = spr;
    }

    protected override void OnDestroy()
    {
        UIEventListener.Get(_closeButton).onClick -= OnCloseButtonClick;
        UIEventListener.Get(_continueBtn).onClick -= OnCloseButtonClick;

        Main.instance.onEscapeClick -= OnEscClose;

        base.OnDestroy();
    }
}
