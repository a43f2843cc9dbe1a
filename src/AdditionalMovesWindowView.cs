using System;
using UnityEngine;

/// <summary>
/// The extra-moves window's layout: the offered boost with its price, the friend to ask for help
/// (AdditionalMovesSocialController fills it); button presses are forwarded to the controller's
/// callbacks.
/// </summary>
public class AdditionalMovesWindowView : MonoBehaviour
{
    [SerializeField]
    private UISprite boostIcon;

    [SerializeField]
    private UILabel boostName;

    [SerializeField]
    private UILabel boostDescription;

    [SerializeField]
    private UILabel boostPrice;

    [SerializeField]
    private GameObject closeBtn;

    [SerializeField]
    private GameObject buyBtn;

    [SerializeField]
    private WindowSocialPanelView askPanel;

    [SerializeField]
    private DownloadTexTop viralityFriendAvatar;

    public Action onCloseBtnClick;

    public Action onBuyBtnClick;

    public Action<GameObject> onAskBtnClick;

    /// <summary>
    /// The panel with the friend's name and the ask button.
    /// </summary>
    public WindowSocialPanelView AskPanel
    {
        get { return askPanel; }
    }

    /// <summary>
    /// The friend's picture; it stays hidden until a friend is loaded.
    /// </summary>
    public DownloadTexTop ViralityFriendAvatar
    {
        get { return viralityFriendAvatar; }
    }

    private void Start()
    {
        UIEventListener.Get(closeBtn).onPress += OnCloseBtnClick;
        UIEventListener.Get(buyBtn).onClick += OnBuyBtnClick;
        UIEventListener.Get(askPanel.ButtonObject).onClick += OnAskBtnClick;
    }

    /// <summary>
    /// Without a market item the boost can't be bought, and the buy button is hidden.
    /// </summary>
    public void SetBoost(BoostLibItem boost, MarketLibItem marketItem)
    {
        boostIcon.spriteName = boost.GetSpriteName();
        boostName.text = LocaleManager.instance.GetItem(boost.title);
        boostDescription.text = LocaleManager.instance.GetItem(boost.description);

        if (marketItem == null)
        {
            buyBtn.SetActive(false);
            return;
        }
        boostPrice.text = marketItem.price.count.ToString();
    }

    /// <summary>
    /// The ask panel shows the prompt until a friend is loaded over it.
    /// </summary>
    public void SetAskPanel(bool isActive)
    {
        viralityFriendAvatar.gameObject.SetActive(false);
        askPanel.PanelLabel.text = LocaleManager.instance.GetItem("window-additional-moves-ask");
        askPanel.gameObject.SetActive(isActive);
    }

    private void OnCloseBtnClick(GameObject button, bool isPressed)
    {
        if (isPressed && onCloseBtnClick != null)
        {
            onCloseBtnClick();
        }
    }

    private void OnBuyBtnClick(GameObject button)
    {
        if (onBuyBtnClick != null)
        {
            onBuyBtnClick();
        }
    }

    private void OnAskBtnClick(GameObject button)
    {
        if (onAskBtnClick != null)
        {
            onAskBtnClick(button);
        }
    }
}
