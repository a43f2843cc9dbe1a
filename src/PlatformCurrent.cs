/*
 * Static facade that forwards each social call to the IPlatform matching the platform code
 * currently saved in SettingsManager. The platform is looked up again on every call. Once a login
 * saves a new code, later calls in the same sequence therefore reach the new implementation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Assets.Game.Scripts.SocialNetworking.VK;

public class PlatformCurrent
{
    public static string GetName()
    {
        return GetCurrentPlatform().GetName();
    }

    public static string GetUserId()
    {
        return GetCurrentPlatform().GetUserId();
    }

    /// <summary>
    /// Both callbacks default to null; PlatformBase invokes them with ?. so passing null is
    /// accepted.
    /// </summary>
    public static void SignIn(Action<bool, string> successCallback = null, Action<bool> failCallback = null)
    {
        GetCurrentPlatform().SignIn(successCallback, failCallback);
    }

    public static void GetMe()
    {
        GetCurrentPlatform().GetMe();
    }

    public static void GetFriends()
    {
        GetCurrentPlatform().GetFriends();
    }

    public static void GetFriends(Action<List<JToken>> callback)
    {
        GetCurrentPlatform().GetFriends(callback);
    }

    public static void GetFriendsInvite(Action<List<JToken>> callback)
    {
        GetCurrentPlatform().GetFriendsInvite(callback);
    }

    public static FriendData GetFriendData(JToken data)
    {
        return GetCurrentPlatform().GetFriendData(data);
    }

    /// <summary>
    /// Re-runs the server sync with the current platform and id, without logging in again.
    /// </summary>
    public static void Sync(Action<bool, string> successCallback, Action<bool> failCallback)
    {
        GetCurrentPlatform().Sync(successCallback, failCallback);
    }

    public static void LogOut()
    {
        GetCurrentPlatform().LogOut();
    }

    /// <summary>
    /// "fb" and "vk" select their singletons. "ok", as well as any other or unknown code, keeps the
    /// PlatformLocal default set above.
    /// </summary>
    private static IPlatform GetCurrentPlatform()
    {
        IPlatform platform = PlatformLocal.instance;

        switch (SettingsManager.GetPlatform())
        {
            case "fb":
                platform = PlatformFB.Instance;
                break;
            case "vk":
                platform = PlatformVK.instance;
                break;
            case "ok":
                break;
        }

        return platform;
    }

    public static void Invite(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback)
    {
        GetCurrentPlatform().Invite(message, friendsId, notificationLabel, callback);
    }

    public static void WallPost(string[] param, Action callback)
    {
        GetCurrentPlatform().WallPost(param, callback);
    }

    public static void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback)
    {
        GetCurrentPlatform().Notification(message, friendsId, notificationLabel, callback);
    }

    public static void IsMemberGroup(string groupId, string userId, Action<bool> callback)
    {
        GetCurrentPlatform().IsMemberGroup(groupId, userId, callback);
    }

    public static void JoinGroup(string groupId, Action<bool> callback)
    {
        GetCurrentPlatform().JoinGroup(groupId, callback);
    }
}
