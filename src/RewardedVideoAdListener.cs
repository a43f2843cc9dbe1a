using System;
using AppodealAds.Unity.Common;

/// <summary>
/// Hears Appodeal's rewarded video callbacks: keeps whether one is loaded and passes the show's
/// results on (Started when shown; Finished, or Skipped when closed before its end).
/// </summary>
public class RewardedVideoAdListener : IRewardedVideoAdListener
{
    private Action<AdResult> _callback;

    public RewardedVideoAdListener(Action<AdResult> callback)
    {
        _callback = callback;
    }

    public bool IsReady { get; private set; }

    public void onRewardedVideoLoaded(bool isPrecache)
    {
        IsReady = true;
    }

    public void onRewardedVideoFailedToLoad()
    {
        IsReady = false;
    }

    public void onRewardedVideoShown()
    {
        IsReady = false;
        _callback(AdResult.Started);
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
    }

    public void onRewardedVideoClosed(bool finished)
    {
        _callback(finished ? AdResult.Finished : AdResult.Skipped);
    }

    public void onRewardedVideoExpired()
    {
        IsReady = false;
    }

    public void onRewardedVideoClicked()
    {
    }
}
