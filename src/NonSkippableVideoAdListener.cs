using System;
using AppodealAds.Unity.Common;

/// <summary>
/// Hears Appodeal's non-skippable video callbacks: keeps whether one is loaded and passes the
/// show's results on (Started when shown; Finished, or Skipped when closed before its end).
/// </summary>
public class NonSkippableVideoAdListener : INonSkippableVideoAdListener
{
    private Action<AdResult> _callback;

    public NonSkippableVideoAdListener(Action<AdResult> callback)
    {
        _callback = callback;
    }

    public bool IsReady { get; private set; }

    public void onNonSkippableVideoLoaded(bool isPrecache)
    {
        IsReady = true;
    }

    public void onNonSkippableVideoFailedToLoad()
    {
        IsReady = false;
    }

    public void onNonSkippableVideoShown()
    {
        IsReady = false;
        _callback(AdResult.Started);
    }

    public void onNonSkippableVideoFinished()
    {
    }

    public void onNonSkippableVideoClosed(bool finished)
    {
        _callback(finished ? AdResult.Finished : AdResult.Skipped);
    }

    public void onNonSkippableVideoExpired()
    {
        IsReady = false;
    }
}
