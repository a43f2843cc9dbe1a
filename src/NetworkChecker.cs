using System;
using Garmerel.Native.Crossplatform;
using UnityEngine;

/// <summary>
/// Runs an action only when the game can reach the internet; otherwise tells the player so and
/// runs the failure action instead.
/// </summary>
public static class NetworkChecker
{
    /// <summary>
    /// The connection counts when the device has a network and the ping through InternetHelper
    /// answers.
    /// </summary>
    public static void CheckConnection(Action onConnected, Action onFail = null)
    {
        if (DeviceInfo.IsNetworkAvailable() && InternetHelper.Available())
        {
            if (onConnected != null)
                onConnected();
            return;
        }

        WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"),
                                         LocaleManager.instance.GetItem("internet-alert"), null);

        if (onFail != null)
            onFail();
    }
}
