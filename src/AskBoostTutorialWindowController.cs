/*
 * Load fills the boost's icon, name and description from BoostLibrary and opens the window. The OK
 * button and the back key both close it, and the stored callback runs from OnClosed after the base
 * close work, whichever of the two closed it.
 */
using System;
using UnityEngine;

/// <summary>
/// The tutorial's window about asking friends for a boost: it shows the boost, and the callback runs
/// when it closes.
/// </summary>
public class AskBoostTutorialWindowController : WindowController
{
    [SerializeField]
    private UISprite boostIcon;

    [SerializeField]
    private UILabel boostName;

    [SerializeField]
    private UILabel boostDescription;

    [SerializeField]
    private GameObject okBtn;

    private Action callback;

    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(okBtn).onClick += OnOkClick;
        Main.instance.onEscapeClick += OnEscapeClick;
    }

    public void Load(int boostId, Action callback)
    {
        this.callback = callback;

        BoostLibItem boost = BoostLibrary.instance.GetItem(boostId);
        boostIcon.spriteName = boost.GetSpriteName();
        boostName.text = LocaleManager.instance.GetItem(boost.title);
        boostDescription.text = LocaleManager.instance.GetItem(boost.description);

        Open(true);
    }

    private void OnOkClick(GameObject btn)
    {
        Close(false, true);
    }

    private void OnEscapeClick()
    {
        Close(false, true);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        // A null callback is allowed; the window then just closes.
        if (callback != null)
        {
            callback();
        }
    }

    protected override void OnDestroy()
    {
        // The handler added in Start is removed here, so Main's back-key event stops calling this
        // window once it is destroyed.
        Main.instance.onEscapeClick -= OnEscapeClick;
        base.OnDestroy();
    }
}
