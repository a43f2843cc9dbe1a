// Stands in for the AppsFlyer SDK (AppsFlyerSDK.AppsFlyer, and the plugin's global AppsFlyer the game calls):
// records each call in the Unity log; a device without the service has no AppsFlyer id.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AppsFlyerSDK
{
    public class AppsFlyer
    {
        protected AppsFlyer() { }
        static void Record(string call) => Debug.Log("[appsflyer] " + call);
        public static void setIsDebug(bool debug) => Record("setIsDebug " + debug);
        public static void setCustomerUserID(string id) => Record("setCustomerUserID " + id);
        public static void init(string devKey) => Record("init");
        public static void setAppID(string appId) => Record("setAppID " + appId);
        public static string getAppsFlyerId() => "";
        public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
            Record("event " + eventName + " {" + string.Join(", ", (eventValues ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)) + "}");
    }
}

/// <summary>The plugin's global name for the same calls.</summary>
public class AppsFlyer : AppsFlyerSDK.AppsFlyer
{
    AppsFlyer() { }
}
