using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window's reward icons, in a landscape and a portrait layout; the one of the screen's
/// orientation is shown.
/// </summary>
public class RewardPanelController : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private BoostGridController _landscapeGrid;
    [SerializeField]
    private BoostGridController _portraitGrid;

    private List<BoostDropItem> _reward;
    #endregion

    #region Methods
    /// <summary>
    /// No reward hides the panel.
    /// </summary>
    public void Initialize(ScreenOrientation orientation, List<BoostDropItem> reward)
    {
        _reward = reward;
        gameObject.SetActive(_reward != null && _reward.Count > 0);
        UpdateOrientation(orientation);
    }

    public void UpdateOrientation(ScreenOrientation orientation)
    {
        if (_reward == null || _reward.Count == 0)
        {
            return;
        }

        bool portrait = orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown;
        _landscapeGrid.gameObject.SetActive(!portrait);
        _portraitGrid.gameObject.SetActive(portrait);
        (portrait ? _portraitGrid : _landscapeGrid).Initialize(_reward);
    }
    #endregion
}
