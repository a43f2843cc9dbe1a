using System;
using AppodealAds.Unity.Common;

/// <summary>
/// Hears Appodeal's interstitial callbacks: keeps whether one is loaded and passes the show's
/// results on (Started when shown, Finished when closed).
/// </summary>
public class InterstitialAdListener : IInterstitialAdListener
{
    private Action<AdResult> _callback;

    public InterstitialAdListener(Action<AdResult> callback)
    {
        _callback = callback;
    }

    public bool IsReady { get; private set; }

    public void onInterstitialLoaded(bool isPrecache)
    {
        IsReady = true;
    }

    public void onInterstitialFailedToLoad()
    {
        IsReady = false;
    }

    public void onInterstitialShown()
    {
        IsReady = false;
        _callback(AdResult.Started);
    }

    public void onInterstitialClosed()
    {
        _callback(AdResult.Finished);
    }

    public void onInterstitialClicked()
    {
    }

    public void onInterstitialExpired()
    {
        IsReady = false;
    }
}
