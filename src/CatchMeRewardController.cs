using UnityEngine;

/// <summary>
/// The popup of the map's queue after the kitten is caught: the reward that CatchMeManager has
/// already given, and a button that closes it.
/// </summary>
public class CatchMeRewardController : WindowController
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
    #endregion

    #region Methods
    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(_closeBtn).onClick += OnCloseClick;
    }

    public void Init()
    {
        _title.text = LocaleManager.instance.GetItem("catchMe_reward_title");
        _description.text = LocaleManager.instance.GetItem("catchMe_reward_description");
        _rewardGrid.Initialize(CatchMeManager.Instance.GetSettings().drops.items);
        Open();
    }

    private void OnCloseClick(GameObject btn)
    {
        Close();
    }
    #endregion
}
