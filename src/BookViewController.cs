using UnityEngine;

/// <summary>
/// The book of an integration: its title, its text and its reward; Play takes the player to the
/// integration's zone on the map at its current level, Close closes the book.
/// </summary>
public class BookViewController : WindowController
{
    #region Fields
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private BoostGridController _rewardGrid;
    [SerializeField]
    private GameObject _playBtn;
    [SerializeField]
    private GameObject _closeBtn;

    private IntegrationLibItem _integration;
    #endregion

    #region Methods
    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(_playBtn).onClick += OnPlayClick;
        UIEventListener.Get(_closeBtn).onClick += OnCloseClick;
        Reposition();
    }

    public void Load(string integrationTextId)
    {
        IntegrationsManager.Instance.SetCurrentIntegration(integrationTextId);
        _integration = IntegrationsManager.Instance.currentIntegration;

        _title.text = LocaleManager.instance.GetItem(integrationTextId + "_startTitle");
        _text.text = LocaleManager.instance.GetItem(_integration.text);
        _rewardGrid.Initialize(_integration.drops.items);
        Open();
    }

    private void OnPlayClick(GameObject btn)
    {
        Close();
        ZoneLibItem zone = ZoneLibrary.instance.GetItem(_integration.zoneId);
        GlobalSceneManager.instance.ShowMap(UserData.instance.levelStatistics.GetCurrentLevelForZone(zone).id);
    }

    private void OnCloseClick(GameObject btn)
    {
        Close();
    }
    #endregion
}
