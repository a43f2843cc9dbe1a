using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The downloadable maps: a map that is not built into Resources comes in an asset bundle, which holds the map's SWF
/// ("map_N.swf.bytes"). A loaded bundle stays until the map is left, and its SWF can be used while it is loaded.
/// Here the map's prefab from the prefab table stands in for the downloaded bundle.
/// </summary>
public static class DLCManager
{
    private const string SWF_ASSET_SUFFIX = ".bytes";

    /// <summary>
    /// The SWF of each loaded bundle, by the bundle's url.
    /// </summary>
    private static readonly Dictionary<string, string> loadedBundles = new Dictionary<string, string>();

    /// <summary>
    /// Loads the bundle at url and hands its asset (name, e.g. "map_3.swf.bytes") to the callback with the bundle's
    /// library item; a bundle that cannot be had gives null.
    /// </summary>
    public static IEnumerator DownloadAssetBundle(string url, int version, string name, BundleLibItem libItem, Action<Object, BundleLibItem> callback)
    {
        Debug.Log(string.Format("DLCManager: loading bundle {0} (version {1}) for {2}", url, version, name));

        // The download takes at least a frame.
        yield return null;

        string swfName = name.EndsWith(SWF_ASSET_SUFFIX) ? name.Substring(0, name.Length - SWF_ASSET_SUFFIX.Length) : name;
        string swfFile = swfName.EndsWith(".swf") ? swfName.Substring(0, swfName.Length - 4) : swfName;

        GameObject bundle = Resources.Load<GameObject>("Maps/" + swfFile + "/map");
        if (bundle == null)
        {
            Debug.LogWarning(string.Format("DLCManager: bundle {0} not loaded", url));
            callback(null, libItem);
            yield break;
        }

        loadedBundles[url] = swfName;

        GameObject asset = Object.Instantiate(bundle);
        asset.name = swfFile;
        callback(asset, libItem);
    }

    /// <summary>
    /// Whether a loaded bundle holds the SWF (e.g. "map_3.swf").
    /// </summary>
    public static bool IsSwfAvailableInBundles(string swf)
    {
        return loadedBundles.ContainsValue(swf);
    }

    /// <summary>
    /// Lets the bundle at url go; its SWF is no longer available.
    /// </summary>
    public static void UnloadAssetBundle(string url)
    {
        loadedBundles.Remove(url);
    }
}
