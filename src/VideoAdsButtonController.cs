using UnityEngine;

/// <summary>
/// The map's video button: it shows the bows the video gives.
/// </summary>
public class VideoAdsButtonController : MonoBehaviour
{
    [SerializeField]
    private UILabel _prizeLabel;

    public void SetPrize()
    {
        _prizeLabel.text = Controls.instance.freeBows.ToString();
    }
}
