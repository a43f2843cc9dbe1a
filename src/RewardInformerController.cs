/*
 * Shows a grid of dropped rewards with an optional money count, and runs the supplied callback
 * when the player dismisses it. Each button that is present closes the window and then runs the
 * callback. Escape runs only the callback, without calling Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PFExtensions;

public class RewardInformerController : WindowController
{
    [SerializeField]
    private GameObject _closeButton;

    [SerializeField]
    private GameObject _continueBtn;

    [SerializeField]
    private BoostGridController _gridController;

    private Action _closeCallback;

	public void Load(List<BaseDropItem> dropsItems, Action closeCallback, int moneyCount = 0)
    {
        _closeCallback = closeCallback;
        _gridController.Initialize(dropsItems, moneyCount);

        // Either button may be unassigned, and the null checks let a prefab omit it.
        if (_closeButton != null)
        {
            UIEventListener.Get(_closeButton).onClick += OnCloseButtonClick;
        }

        if (_continueBtn != null)
        {
            UIEventListener.Get(_continueBtn).onClick += OnCloseButtonClick;
        }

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
        if(_closeCallback != null)
            _closeCallback();
    }

    protected override void OnDestroy()
    {
        Main.instance.onEscapeClick -= OnEscClose;
        base.OnDestroy();
    }
}
