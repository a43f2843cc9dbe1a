using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Platform used without a social network. Requests finish at once, on the caller's thread, with
/// empty data.
/// </summary>
public class PlatformLocal : PlatformBase
{
    /// <summary>
    /// Hides the inherited static name. Only GetName returns "local".
    /// </summary>
    public new static string name = "local";

    private static PlatformLocal _instance;
    public PlatformLocal ()
    {
    }

    public static PlatformLocal instance
    {
        get
        {
            // Created on the first read and reused on every later read.
            return _instance??(_instance = new PlatformLocal ());
        }
    }

    /// <summary>
    /// The callback runs before Init returns. A null callback is skipped.
    /// </summary>
    public override void Init (Action callback)
    {
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Login always succeeds immediately; failCallback is never called.
    /// </summary>
    protected override void LogIn (Action successCallback = null, Action failCallback = null)
    {
        if (successCallback!=null)successCallback();
    }

    public override string GetName ()
    {
        return name;
    }

    public override string GetUserId ()
    {
        return String.Empty;
    }

    public override void ChangeProfile ()
    {
        SettingsManager.SetPlatform(GetName());
        SettingsManager.SetId(GetUserId());
    }

    /// <summary>
    /// The local player has no profile to fetch, so the sign-in chain goes straight on to the
    /// friends.
    /// </summary>
    public override void GetMe ()
    {
        TryGetFriends();
    }

    /// <summary>
    /// The local player has no friends: every friend list is empty.
    /// </summary>
    public override void GetFriends ()
    {
        OnGetAppFriendsDone(new List<JToken>());
    }

    /// <summary>
    /// Each call builds a new empty list, so a callback may keep or change it freely.
    /// </summary>
    public override void GetFriends (Action<List<JToken>> callback)
    {
        if (callback != null)
            callback(new List<JToken>());
    }

    public override void GetFriendsInvite (Action<List<JToken>> callback)
    {
        if (callback != null)
            callback(new List<JToken>());
    }

    public override FriendData GetFriendData (JToken data)
    {
        return new FriendData(data);
    }

    /// <summary>
    /// Nothing is posted; the callback runs as after a post.
    /// </summary>
    public override void WallPost (string[] param, Action callback)
    {
        if (callback != null)
            callback();
    }

    /// <summary>
    /// There is nobody to send to, so the callback gets no responses.
    /// </summary>
    public override void Invite (string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback)
    {
        if (callback != null)
            callback(new List<SocialResponse>());
    }

    /// <summary>
    /// Same as Invite: there is nobody to notify, so the response list is empty.
    /// </summary>
    public override void Notification (string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback)
    {
        if (callback != null)
            callback(new List<SocialResponse>());
    }

    public override void IsMemberGroup (string groupId, string userId, Action<bool> callback)
    {

    }

    public override void JoinGroup (string groupId, Action<bool> callback)
    {

    }
}
