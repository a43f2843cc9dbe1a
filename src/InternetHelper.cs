/*
 * Decides whether the internet is reachable by fetching a small text file over HTTP and looking
 * for "OK", first from a main host and then from a fallback. The answer is cached in static fields
 * and reused until INTERNET_CHECK_TIMEOUT has passed, so frequent calls don't repeat traffic.
 * Requests run synchronously on the caller's thread.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using Garmerel.Native.Crossplatform;

public class InternetHelper : MonoBehaviour
{
    private const string URL_MAIN = "http://cache.gamehost.example/ping.txt";
    private const string URL_ALTERNATIVE = "http://cdn3.gamehost.example/ping.txt";
    /// <summary>
    /// HttpWebRequest.Timeout is in milliseconds, so each ping waits at most 2.5 s for a response.
    /// </summary>
    private const int REQUEST_TIMEOUT = 2500;
    private const int INTERNET_CHECK_TIMEOUT = 5;

    private static int _prevTimestamp;
    private static bool _lastResult;
    private static Func<string, bool> _pingFunc;

    public static bool Available()
    {
        if (!HasInternetCheckTimeoutPassed())
        {
            return _lastResult;
        }

        // Value 1 with no Wi-Fi fails the check at once, without sending any request.
        if (DeviceInfo.NetworkType == 1 && !DeviceInfo.isWiFiConnected)
        {
            _lastResult = false;
            return false;
        }

        SetPingFunction();

        var result = _pingFunc(URL_MAIN);

        if (!result)
        {
            result = _pingFunc(URL_ALTERNATIVE);
        }

        PrintPingResult(result);
        _lastResult = result;
        return result;        
    }

    private static bool HasInternetCheckTimeoutPassed()
    {
        var timestamp = PFExtensions.PFExtension.GetTimestamp();

        // Example: checks at times 100 and 103 differ by 3, under 5, so the second reuses the
        // cached result, while a check at 105 runs again. _prevTimestamp only moves when a check
        // goes ahead.
        if(timestamp - _prevTimestamp < INTERNET_CHECK_TIMEOUT)
        {
            return false;
        }

        _prevTimestamp = timestamp;
        return true;
    }


    private static void SetPingFunction()
    {
            _pingFunc = Ping;
    }


    private static bool Ping(string url)
    {
		string str = string.Empty;
        HttpWebRequest objReq = (HttpWebRequest)WebRequest.Create(url);
        objReq.Timeout = REQUEST_TIMEOUT;
        try
        {
            using (HttpWebResponse objResp = (HttpWebResponse)objReq.GetResponse())
            {
                var result = ((int)objResp.StatusCode < 299) && ((int)objResp.StatusCode >= 200);
                if (!result)
                {
                    return false;
                }
                using (StreamReader sr = new StreamReader(objResp.GetResponseStream()))
                {
					// Only the first 80 characters are read; unfilled slots stay '\0' and are
					// appended too, which doesn't affect the "OK" search.
					char[] cs = new char[80];
					sr.Read(cs, 0, cs.Length);
					foreach (char ch in cs)
					{
						str += ch;
					}
					return str.Contains("OK");
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a timeout or a DNS error, is logged and reported as
            // unavailable.
            Debug.Log(ex.Message);
        }

        return false;
    }

    private static void PrintPingResult(bool isAvbl)
    {
        Debug.Log(isAvbl
            ? "Ping has been successfully done, internet is <color=green>available</color>"
            : "Ping failed, internet is <color=red>not available</color>");
    }
}
