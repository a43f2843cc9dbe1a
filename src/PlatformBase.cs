/*
 * Runs the shared sign-in and server-sync sequence that each social platform subclass plugs into.
 * SignIn records the previously saved platform and id. The subclass LogIn then reports back to
 * OnLoginSuccess, which asks for the user's own profile through PlatformCurrent. PlatformFB
 * continues through TryGetFriends into OnGetAppFriendsDone, which starts Sync. Sync asks the
 * server for the saved user state and OnSyncGet applies it, updating the library first when it
 * can. Each failure after the request ends in SyncError, which restores local data. The callbacks
 * and change flags are static, so all platform instances share them and each new SignIn or Sync
 * overwrites them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TALTETRA;
using Garmerel.Native.Crossplatform;
using UnityEngine;

public abstract class PlatformBase : IPlatform
{
    /// <summary>
    /// Stored by SignIn and Sync and invoked at the end of a successful OnSyncGet; the bool
    /// receives profileChange and the string receives GetName().
    /// </summary>
    public static Action<bool, string> onSyncSuccess;
    /// <summary>
    /// Invoked with false from OnLoginFail and SyncError.
    /// </summary>
    public static Action<bool> onSyncFail;

    /// <summary>
    /// Platform and id saved before the current login; OnLoginSuccess compares them with the new
    /// values to detect an account switch.
    /// </summary>
    public static string oldPlatform;
    public static string oldId;
    /// <summary>
    /// True when the login moved to another platform or account and the previous platform was not
    /// the local one; OnSyncGet then resets UserData before applying server data.
    /// </summary>
    public static bool profileChange;
    /// <summary>
    /// Set by ChangeMe; while true, OnGetAppFriendsDone stores the friends but does not start Sync.
    /// </summary>
    public static bool meChange;

    public abstract void Init(Action callback);
    protected abstract void LogIn(Action successCallback = null, Action failCallback = null);
    public abstract void GetMe();
    public abstract string GetName();
    public abstract string GetUserId();
    public abstract void GetFriends();
    public abstract void GetFriends(Action<List<JToken>> callback);
    public abstract void GetFriendsInvite(Action<List<JToken>> callback);
    public abstract FriendData GetFriendData(JToken data);
    public abstract void ChangeProfile();
    public abstract void WallPost(string[] param, Action callback);
    public abstract void Invite(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback);
    public abstract void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback);
    public abstract void IsMemberGroup(string groupId, string userId, Action<bool> callback);
    public abstract void JoinGroup(string groupId, Action<bool> callback);

    /// <summary>
    /// Pending level statistics are cleared and the old platform and id are captured before LogIn,
    /// because a successful login overwrites the saved platform and id (PlatformFB does this in
    /// ChangeProfile).
    /// </summary>
    public void SignIn(Action<bool, string> successCallback, Action<bool> failCallback)
    {
        UserData.instance.levelStatistics.levelsForSynchronize.Clear();
        onSyncSuccess = successCallback;
        onSyncFail = failCallback;

        oldPlatform = SettingsManager.GetPlatform();
        oldId = SettingsManager.GetId();

        LogIn(OnLoginSuccess, OnLoginFail);
    }

    private void OnLoginSuccess()
    {
        string platform = SettingsManager.GetPlatform();
        string id = SettingsManager.GetId();

        SettingsManager.SetSynchronized(true);

        Debug.Log(string.Format("oldPlatform: {0} platform: {1} oldID: {2} id: {3}",
            oldPlatform, platform, oldId, id));

        // Example: old "fb"/"123" and new "fb"/"456" gives true. Any old value equal to
        // PlatformLocal.name gives false whatever the new values are, so UserData is not reset for
        // it.
        profileChange = (oldPlatform != platform || oldId != id) &&
                        oldPlatform != PlatformLocal.name;

        TryGetMe();
    }

    private void OnLoginFail()
    {
        onSyncFail?.Invoke(false);
    }

    public virtual void LogOut()
    {
        SettingsManager.SetSynchronized(false);
    }

    public void ChangeMe()
    {
        meChange = true;
        TryGetMe();
    }

    /// <summary>
    /// Goes through PlatformCurrent so that the platform now saved in settings answers. If the call
    /// throws, the profile and friends steps are skipped and the server sync runs directly.
    /// </summary>
    private void TryGetMe()
    {
        try
        {
            PlatformCurrent.GetMe();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            Sync(onSyncSuccess, onSyncFail);
        }
    }

    /// <summary>
    /// A friends request that throws is treated as an empty friends list, so the sign-in chain
    /// still reaches OnGetAppFriendsDone.
    /// </summary>
    protected void TryGetFriends()
    {
        try
        {
            PlatformCurrent.GetFriends();
        }
        catch (Exception e)
        {
            Debug.Log(e);
            OnGetAppFriendsDone(new List<JToken>());
        }
    }

    /// <summary>
    /// Final step of the profile chain: publishes the friends for sync and, unless the run came
    /// from ChangeMe, starts Sync with the callbacks stored earlier.
    /// </summary>
    public virtual void OnGetAppFriendsDone(List<JToken> friends)
    {
        FriendsManager.appFriendsForSync = friends;
        SettingsManager.SetSynchronized(true);

        if (!meChange)
            Sync(onSyncSuccess, onSyncFail);
    }

    /// <summary>
    /// Can be called on its own through PlatformCurrent.Sync or from the login chain. It replaces
    /// the stored callbacks, so an earlier caller's callbacks are no longer invoked.
    /// </summary>
    public void Sync(Action<bool, string> successCallback, Action<bool> failCallback)
    {
        onSyncSuccess = successCallback;
        onSyncFail = failCallback;
        
        Debug.Log("LOGIN sync");

        string platform = SettingsManager.GetPlatform();
        string id = SettingsManager.GetId();

        try
        {
            RequestSync.Default(
                platform,
                id,
                OnSyncGet,
                false,
                false
            );
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            // A request that throws before a response arrives is handled like a failed response.
            SyncError();
        }
    }

    private void OnSyncGet(Request.ResponseStatus status, string response)
    {
        Debug.Log("OnSyncGet");

        if (status == Request.ResponseStatus.ERROR)
        {
            Debug.Log(response);
            SyncError();
            return;
        }

        JToken syncToken;
        try
        {
            // The reply must be JSON with a top-level "response" object; malformed JSON and a
            // missing key both end in SyncError.
            syncToken = JToken.Parse(response)["response"];
        }
        catch
        {
            Debug.LogError("OnSyncGet: Parse error: " + response);
            SyncError();
            return;
        }

        if (syncToken == null)
        {
            Debug.LogError("OnSyncGet: syncToken == null, response: " + response);
            SyncError();
            return;
        }

        // Deferred so it can run after the library update. Order matters: a switched profile is
        // reset first, the local save is loaded, the server "data" is applied over it and saved,
        // and only then is success reported.
        Action syncAction = () =>
        {
            ServerTimestampHandler.ProcessResponse(status, response);

            if (profileChange)
                UserData.instance.Init();

            if (UserDataManager.HasLocalCopy)
            {
                UserData.instance.LoadFromSave();
            }

            JToken data = syncToken["data"];

            UserData.instance.DataForLoad(data);
            UserData.instance.Load(data);
            NewsManager.instance.Load(syncToken["data"]["news"]);
            UserData.instance.Save(true);
            LogTable.AddUser();
            onSyncSuccess?.Invoke(profileChange, GetName());
        };

        if (syncToken["error"] == null)
        {
            try
            {
                // The server's device id is adopted and persisted only when none is stored yet and
                // SharedPrefs.isInvoked is false.
                if (string.IsNullOrEmpty(SharedPrefs.UniqueId) && !SharedPrefs.isInvoked)
                {
                    SharedPrefs.UniqueId = (string) syncToken["data"]["user"]["device_id"];
                    SharedPrefs.Save("/Garmerel",
                        "IndikotFb_100.id",
                        SharedPrefs.UniqueId);
                }

                // Debug builds read try_lib_url instead of lib_url; UpdateLibrary receives
                // syncAction to run when it is done.
                string urlLibrary = (string) syncToken["data"]["lib_url"];
                if (Debug.isDebugBuild)
                    urlLibrary = (string) syncToken["data"]["try_lib_url"];

                LibraryManager.instance.UpdateLibrary(urlLibrary, syncAction);
            }
            catch (Exception e)
            {
                // A failure while reading these fields or starting the update still applies the
                // sync data, so the sync can succeed without the library step.
                Debug.LogError("OnSyncGet: library update error!");
                Debug.LogError(e.Message);

                syncAction.Invoke();
            }
        }
        else
        {
            // An error reported by the server is treated like a failed request.
            Debug.LogError("OnSyncGet: Error != null");
            Debug.LogError(syncToken["error"]);
            SyncError();
        }
    }

    /// <summary>
    /// Fallback for failed syncs: loads the last local save, or starts fresh UserData when there is
    /// none, saves it, and reports failure with false.
    /// </summary>
    private void SyncError()
    {
        if (UserDataManager.HasLocalCopy)
        {
            UserData.instance.LoadFromSave();
        }
        else
        {
            UserData.instance.Init();
        }

        UserData.instance.Save(true);
        onSyncFail?.Invoke(false);
    }
}
