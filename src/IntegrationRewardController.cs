using System;
using UnityEngine;

/// <summary>
/// The popup of the map's queue once an integration is finished: the reward IntegrationsManager
/// has given. The callback runs when it is closed.
/// </summary>
public class IntegrationRewardController : WindowController
{
    #region Fields
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _description;
    [SerializeField]
    private BoostGridController _rewardGrid;
    [SerializeField]
    private GameObject _closeBtn;

    private Action _onClose;
    #endregion

    #region Methods
    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(_closeBtn).onClick += OnCloseClick;
    }

    public void Init(IntegrationLibItem integration, Action onClose)
    {
        _onClose = onClose;
        _title.text = LocaleManager.instance.GetItem(integration.integrationId + "_finishTitle");
        _description.text = LocaleManager.instance.GetItem(integration.integrationId + "_finishDescription");
        _rewardGrid.Initialize(integration.drops.items);
        Open();
    }

    private void OnCloseClick(GameObject btn)
    {
        Close();
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        if (_onClose != null)
        {
            _onClose();
        }
    }
    #endregion
}
