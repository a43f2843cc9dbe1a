using System;
using Newtonsoft.Json.Linq;
using TALTETRA;
using UnityEngine;

/// <summary>
/// The build's constants and the events the game reports; added on Main.
/// </summary>
public class PFEvents : MonoBehaviour
{
    /// <summary>
    /// The integration shown only to adult players in Russia.
    /// </summary>
    public const string GALVEZA_INTEGRATION = "galveza";

    /// <summary>
    /// Build names: social network and store.
    /// </summary>
    public const string FB_AND = "fb_and";
    public const string VK_AND = "vk_and";
    public const string VK_IOS = "vk_ios";

    /// <summary>
    /// Requests go to the test ("try") servers instead of the live ones.
    /// </summary>
    public static bool MakeTryRequests = false;

    /// <summary>
    /// This build: Facebook on Android.
    /// </summary>
    public string BuildName()
    {
        return FB_AND;
    }

    /// <summary>
    /// Sends the player's action log kept in the persistent data folder.
    /// </summary>
    public void LogSend()
    {
        if (Garmerel.Native.Crossplatform.DeviceInfo.IsNetworkAvailable())
        {
            LogTable.CheckFileReadAndSendLogs(Application.persistentDataPath + "/ActionLogsTable.bin");
        }
    }

    /// <summary>
    /// False when the touch at pos is taken by the UI, so the map behind it must not react.
    /// </summary>
    public bool CheckMouseInput(Vector3 pos)
    {
        return UICamera.hoveredObject == null || UICamera.hoveredObject == UICamera.fallThrough;
    }

    /// <summary>
    /// Has the game server check a Google Play purchase; callback gets the product id only when the
    /// server accepts it.
    /// </summary>
    public void PurchaseAndroid(string purchaseToken, string packageName, string productId, Action<string> callback)
    {
        Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);

        Query q = new Query();
        q.Add("method", "mobile_bank");
        q.Add("action", "purchase_android");
        q.Add("platform", SettingsManager.GetPlatform());
        q.Add("uid", UserData.instance.uid);
        q.Add("purchase_token", purchaseToken);
        q.Add("package_name", packageName);
        q.Add("product_id", productId);

        Main.instance.server.SendRequest(q, (Request.ResponseStatus status, string response) =>
        {
            if (status != Request.ResponseStatus.SUCCESS)
            {
                Debug.LogError("Purchase check failed: " + response);
                return;
            }

            JToken answer = JToken.Parse(response)["response"];
            if (answer == null || answer["error"] != null)
            {
                Debug.LogError("Purchase not accepted: " + response);
                return;
            }

            if (callback != null)
            {
                callback(productId);
            }
        });
    }
}
