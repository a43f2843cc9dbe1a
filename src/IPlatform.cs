/*
 * Declares what a social platform must offer: the player's name and user id, friend lists, wall
 * posts, invites and notifications, group membership, sign-in, log-out and sync. Many of these
 * return nothing and report their outcome through callback parameters, so callers carry on inside
 * those callbacks rather than after the call returns.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// A social platform the player signs in with (PlatformFB, PlatformVK, PlatformOK, PlatformLocal),
/// as PlatformCurrent reaches it.
/// </summary>
public interface IPlatform
{
    void Init(Action callback);
    void GetMe();
    string GetName();
    string GetUserId();
    void GetFriends();
    void GetFriends(Action<List<JToken>> callback);
    void GetFriendsInvite(Action<List<JToken>> callback);
    FriendData GetFriendData(JToken data);
    void ChangeProfile();
    void WallPost(string[] param, Action callback);
    void Invite(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback);
    void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback);
    void IsMemberGroup(string groupId, string userId, Action<bool> callback);
    void JoinGroup(string groupId, Action<bool> callback);
    /// <summary>
    /// SignIn and Sync take the same callback pair: success receives a flag and a string, and
    /// failure receives a flag.
    /// </summary>
    void SignIn(Action<bool, string> successCallback, Action<bool> failCallback);
    void LogOut();
    void ChangeMe();
    void OnGetAppFriendsDone(List<JToken> friends);
    void Sync(Action<bool, string> successCallback, Action<bool> failCallback);
}
