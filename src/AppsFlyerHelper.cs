/*
 * Sets up AppsFlyer tracking once a unique user id exists, and sends purchase and level events.
 * TryInitialize asks SharedPrefs to generate the id and passes Initialize as the callback.
 * Initialize goes ahead only once, and only when SharedPrefs.UniqueId is non-empty. SendRevenue
 * needs SetCurrency to have stored a three-character code before it is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Garmerel.Native.Crossplatform;

public class AppsFlyerHelper
{
    public static string currency;
    private static bool _isInited;
    private static System.Action act;

    public static void TryInitialize()
    {
        if (!_isInited)
        {
            Debug.Log("Start AppsFlyer initialization");
            AppsFlyer.setIsDebug(Debug.isDebugBuild);
            // Initialize may also be called directly; its own _isInited check keeps the setup from
            // running twice.
            SharedPrefs.GenerateUniqueId(string.Empty, Initialize);
        }
    }

    public static void Initialize()
    {
        if (_isInited)
        {
            return;
        }

        if (string.IsNullOrEmpty(SharedPrefs.UniqueId))
        {
            Debug.Log("AppsFlyer SharedPrefs.UniqueId is empty!");
            return;
        }

        // Set before the SDK calls, so a second callback returns at the first check.
        _isInited = true;

        AppsFlyer.setCustomerUserID(SharedPrefs.UniqueId);
        Debug.Log("AppsFlyer CustomerUserID = " + SharedPrefs.UniqueId);
        Debug.Log("AppsFlyer unique install ID = " + AppsFlyer.getAppsFlyerId());

        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
    }

    public static void SendRevenue(string price, string id)
    {
        // Without a three-character currency the purchase is not sent; only a log line is written.
        if (currency != null && currency.Length == 3)
        {
            var eventValue = new Dictionary<string, string>();
            eventValue.Add("af_currency", currency);
            eventValue.Add("af_revenue", price);
            eventValue.Add("af_quantity", "1");
            eventValue.Add("af_content_id", id);
            AppsFlyer.trackRichEvent("af_purchase", eventValue);
            Debug.Log("af_purchase: " + price + " " + currency + " " + id);
        }
        else
        {
            Debug.Log("Currency is not in a legal format");
        }
    }

    public static void SendLevelAchieved(string level)
    {
        var eventValue = new Dictionary<string, string>();
        eventValue.Add("af_level", level);
        AppsFlyer.trackRichEvent("af_level_achieved", eventValue);
    }

    public static void SendLevelCompleted(string level)
    {
        var eventValue = new Dictionary<string, string>();
        eventValue.Add("af_level", level);
        // The event name includes the level itself, so level "5" sends "5_level_completed".
        AppsFlyer.trackRichEvent(level + "_level_completed", eventValue);
    }

    public static void SetCurrency(string cur)
    {
        // Replaces the stored value only while it is empty or not three characters long, so the
        // first valid code sticks. For example, after "USD" a later "EUR" is ignored.
        if (string.IsNullOrEmpty(currency) || currency.Length != 3)
        {
            currency = cur;
            Debug.Log("AppsFlyerHelper.currency = " + currency);
        }
    }
}
