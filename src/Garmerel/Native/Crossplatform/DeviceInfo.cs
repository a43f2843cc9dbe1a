/*
 * Exposes device and app facts on Android. Some come from Unity (the OS string, the app version,
 * reachability), and the rest come from static calls into a Java helper class. Init must run
 * first: it loads that class into the shared javaClass field and creates a GameObject carrying
 * this component, and members that use javaClass fail before then. Calls that need an activity
 * fetch the current Unity activity and dispose its wrapper after the call.
 */
using UnityEngine;

namespace Garmerel.Native.Crossplatform
{
public class DeviceInfo : MonoBehaviour
{
    #region Public enums
    public enum NETWORK_TYPE
    {
        GPRS = 1,
        EDGE = 2,
        UMTS = 3,
        HSDPA = 8,
        HSUPA = 9,
        HSPA = 10
    };
    #endregion

    #region Main methods
    public static void Init()
    {
        // Returning here makes repeated Init calls harmless, so they add no further DeviceInfo
        // GameObjects.
        if (javaClass != null)
            return;

        GameObject go = new GameObject("DeviceInfo");
        go.AddComponent<DeviceInfo>();

        javaClass = new AndroidJavaClass("com.GarmeRel.deviceinfo.Main");
    }
    #endregion

    public static string usedRamMemory
    {
        get
        {
            return javaClass.CallStatic<string>("UsedRamMemory");         
        }
    }

    private static AndroidJavaClass javaClass;
    /// <summary>
    /// The Android API level, read from the "API-NN" part of SystemInfo.operatingSystem; 0 when it
    /// has none.
    /// </summary>
    public static int SDKVersion
    {
        get
        {
            string os = SystemInfo.operatingSystem;
            int i = os.IndexOf("API-");
            int level = 0;
            if (i >= 0)
            {
                // Example: with "API-29 (build)" in the string, the text after the four-character
                // marker splits on spaces to "29"; if parsing fails, TryParse leaves level at 0.
                int.TryParse(os.Substring(i + 4).Split(' ')[0], out level);
            }
            return level;
        }
    }

    public static string BundleVersion
    {
        get
        {
            return Application.version;
        }
    }

    public static bool IsNetworkAvailable()
    {
        // Tells only whether Unity sees some network route, not whether a host answers;
        // InternetHelper performs the actual probe.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static bool IsAppInstalled(string bundleId)
    {
        using (AndroidJavaObject activity = Android.GetUnityActivity())
        {
            return javaClass.CallStatic<bool>("IsAppInstalled", activity, bundleId);
        }
    }

    public static string systemVersion
    {
        get
        {
            return string.Empty;
        }
    }

    public static string platform
    {
        get
        {
            // A fixed platform code, the same one RequestTPLog posts.
            return "and";
        }
    }

    public static string systemLanguage
    {
        get
        {
            return javaClass.CallStatic<string>("GetSystemLanguage");
        }
    }

    public static int NetworkType
    {
        get
        {
            using (AndroidJavaObject activity = Android.GetUnityActivity())
            {
                // Returns the Java side's raw int; InternetHelper compares it with 1, the value
                // NETWORK_TYPE names GPRS.
                return javaClass.CallStatic<int>("NetworkType", activity);
            }
        }
    }


    public static bool isWiFiConnected
    {
        get
        {
            using (AndroidJavaObject activity = Android.GetUnityActivity())
            {
                return javaClass.CallStatic<bool>("isWifiConnected", activity);
            }
        }
    }


    #region Android
    public class Android
    {
        #region Public methods
        public static AndroidJavaClass GetUnityPlayer()
        {
            return new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }
        #endregion

        public static AndroidJavaObject GetUnityActivity()
        {	
            // Only the UnityPlayer class wrapper is disposed here; the returned activity belongs
            // to the caller, which disposes it with using.
            using (AndroidJavaClass unityPlayer = GetUnityPlayer())
            {
                return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }
    #endregion
}
}
