using System;
using UnityEngine;

/// <summary>
/// Shown once a level when the moves run out: extra moves for money (the boost's market price), or
/// for free with a friend's help (signed in). Taking them runs the caller's onAction, which goes on
/// with the level with the moves added; refusing shows the fail window.
/// </summary>
public class AdditionalMovesWindowController : WindowController
{
    [SerializeField]
    private AdditionalMovesWindowView view;

    private LevelData levelData;

    private BoostLibItem boostLib;

    private MarketLibItem marketLib;

    private Action onAction;

    private AdditionalMovesSocialController socialController;

    /// <summary>
    /// Set when the moves were taken; otherwise closing the window shows the fail window.
    /// </summary>
    private bool isContinue;

    protected override void Start()
    {
        base.Start();
        view.onCloseBtnClick = OnCloseClick;
        view.onBuyBtnClick = OnBuyClick;
        view.onAskBtnClick = OnAskClick;
        Main.instance.onEscapeClick += OnCloseClick;
    }

    public void Load(LevelData levelData, BoostLibItem boostLoosing, Action onAction)
    {
        this.levelData = levelData;
        this.onAction = onAction;
        boostLib = boostLoosing;
        marketLib = MarketLibrary.instance.GetItemByBoost(boostLoosing.id);

        // The offer is made once a level; the fail window clears the flag for the next try.
        LevelScene.additionalMovesShowed = true;

        view.SetBoost(boostLib, marketLib);
        view.SetAskPanel(!levelData.helpAsked);

        socialController = new AdditionalMovesSocialController(levelData, view);
        socialController.TryLoadSocialFriend();

        Open(true);
    }

    private void OnCloseClick()
    {
        Close(false, true);
    }

    /// <summary>
    /// A player short of money is sent to the bank; this window stays under it.
    /// </summary>
    private void OnBuyClick()
    {
        if (!UserData.instance.money.TestCovers(marketLib.price))
        {
            if (Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
            {
                WindowsManager.instance.ShowBank();
            }
            else
            {
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"), null);
            }
            return;
        }

        UserData.instance.money.SubtractMoney(marketLib.price);
        LogTable.AddTransactionBuy(levelData.levelLib.id, LogTable.TransactionType.BOOST, marketLib.id, marketLib.price.count, null);
        FacebookEventManager.LogMoneySpent(LogTable.TransactionType.BOOST, marketLib.id, marketLib.price.count);
        UserData.instance.Save();

        Continue();
    }

    /// <summary>
    /// Signed in, the loaded friend is asked and a sent request gives the moves; otherwise the
    /// player signs in first and a friend is loaded.
    /// </summary>
    private void OnAskClick(GameObject btn)
    {
        if (!SettingsManager.IsSynchronized())
        {
            socialController.Auth(btn, socialController.TryLoadSocialFriend);
            return;
        }

        if (socialController.viralityFriendId == null)
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("no-friends-alert-title"), LocaleManager.instance.GetItem("no-friends-alert-description"));
            return;
        }

        socialController.AskFriend(Continue);
    }

    private void Continue()
    {
        isContinue = true;
        Close(false, true);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        if (isContinue)
        {
            if (onAction != null)
            {
                onAction();
            }
        }
        else
        {
            PlayPanel.instance.Fail();
        }
    }

    protected override void OnDestroy()
    {
        Main.instance.onEscapeClick -= OnCloseClick;
        base.OnDestroy();
    }
}
