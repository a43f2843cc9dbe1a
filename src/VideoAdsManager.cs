using System;
using System.Collections;
using UnityEngine;
using PFExtensions;

/// <summary>
/// The video for free bows that the map offers: it is there again once Controls.deltaWatch seconds
/// have passed since the last one watched (UserData.lastTimeBank, the same wait as the bank's
/// free-bows video). A timer on Main tells the map when that wait ends.
/// </summary>
public class VideoAdsManager
{
    #region Fields
    public const int UPDATE_INTERVAL = 1;

    private static VideoAdsManager _instance;

    private bool _timerStarted;

    private bool _canShow;
    #endregion

    #region Properties
    public static VideoAdsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new VideoAdsManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raised when the wait for the next video ends.
    /// </summary>
    public event Action onDayChanged;
    #endregion

    #region Methods
    /// <summary>
    /// Starts the timer once; later calls do nothing.
    /// </summary>
    public void StartTimer()
    {
        if (_timerStarted)
        {
            return;
        }
        _timerStarted = true;
        _canShow = CanShowVideoAds();
        Main.instance.StartCoroutine(UpdateTimer());
    }

    public bool CanShowVideoAds()
    {
        return PFExtension.GetTimestamp() - UserData.instance.lastTimeBank >= Controls.instance.deltaWatch;
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(UPDATE_INTERVAL);

            bool canShow = CanShowVideoAds();
            if (canShow && !_canShow && onDayChanged != null)
            {
                onDayChanged();
            }
            _canShow = canShow;
        }
    }
    #endregion
}
