using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PFExtensions;
using TALTETRA;
using Garmerel.Native.Crossplatform;
using UnityEngine;

/// <summary>
/// The player's friends: those who play (appFriendsList, FriendData) and those to invite
/// (nonAppFriendsList, SocialFriendData), loaded from the current platform; the friends' levels and
/// stars come from the game server. Also keeps the friends already invited, with when, in a file.
/// </summary>
public static class FriendsManager
{
    #region Lists

    public static List<BaseFriendData> appFriendsList = new List<BaseFriendData>();

    public static List<BaseFriendData> nonAppFriendsList = new List<BaseFriendData>();

    /// <summary>
    /// App friends, then non-app friends.
    /// </summary>
    public static List<BaseFriendData> friendsList = new List<BaseFriendData>();

    /// <summary>
    /// The platform's entries of the app friends as the sign-in found them; their ids go to the
    /// server with a sync.
    /// </summary>
    public static List<JToken> appFriendsForSync = new List<JToken>();

    /// <summary>
    /// The app friends' ids, comma-separated, for the server's friend statistics.
    /// </summary>
    public static string pids = string.Empty;

    public static bool AreFriendsLoaded { get; private set; }

    /// <summary>
    /// Friends already invited, by social id, with the timestamp of the invite.
    /// </summary>
    private static Dictionary<string, int> friendsInviteLim = new Dictionary<string, int>();

    #endregion

    #region Loading

    /// <summary>
    /// Loads both lists from the current platform, then the friends' game data, and runs the
    /// callback. Lists already loaded are kept unless reload is set.
    /// </summary>
    public static void Get(bool reload, Action callback)
    {
        if (AreFriendsLoaded && !reload)
        {
            if (callback != null)
                callback();
            return;
        }

        PlatformCurrent.GetFriends(delegate(List<JToken> appFriends)
        {
            PlatformCurrent.GetFriendsInvite(delegate(List<JToken> nonAppFriends)
            {
                Fill(appFriends, nonAppFriends);
                AreFriendsLoaded = true;

                LoadFriends();

                if (callback != null)
                    callback();
            });
        });
    }

    private static void Fill(List<JToken> appFriends, List<JToken> nonAppFriends)
    {
        appFriendsList.Clear();
        nonAppFriendsList.Clear();
        friendsList.Clear();

        foreach (JToken friend in appFriends)
        {
            appFriendsList.Add(PlatformCurrent.GetFriendData(friend));
        }

        foreach (JToken friend in nonAppFriends)
        {
            nonAppFriendsList.Add(new SocialFriendData(friend));
        }

        friendsList.AddRange(appFriendsList);
        friendsList.AddRange(nonAppFriendsList);

        pids = string.Join(",", appFriendsList.Select(friend => friend.SocialId).ToArray());
    }

    /// <summary>
    /// Asks the server for the app friends' levels, stars and online state. Nothing is asked
    /// without app friends or a network.
    /// </summary>
    public static void LoadFriends()
    {
        if (appFriendsList.Count == 0 || !DeviceInfo.IsNetworkAvailable())
            return;

        RequestFriends.Get(OnFriendsDataGet);
    }

    /// <summary>
    /// The answer's data is a list of {pid, level, stars, online}; entries of players who are not
    /// app friends are skipped.
    /// </summary>
    private static void OnFriendsDataGet(Request.ResponseStatus status, string response)
    {
        if (status == Request.ResponseStatus.ERROR)
        {
            Debug.Log(response);
            return;
        }

        JToken responseToken;
        try
        {
            responseToken = JToken.Parse(response)["response"];
        }
        catch (Exception e)
        {
            Debug.LogError("FriendsManager: parse error: " + e.Message);
            return;
        }

        if (responseToken == null || responseToken["error"] != null || !(responseToken["data"] is JArray))
            return;

        foreach (JToken item in responseToken["data"])
        {
            FriendData friend = GetBySocialId((string)item["pid"]) as FriendData;
            if (friend == null)
                continue;

            friend.Level = Convert.ToInt32(item["level"]);
            friend.SumStars = Convert.ToInt32(item["stars"]);
            friend.IsOnline = Convert.ToInt32(item["online"]) != 0;
        }
    }

    public static string[] GetAppFriendsSyncArray()
    {
        return appFriendsForSync.Select(friend => (string)friend["id"]).ToArray();
    }

    /// <summary>
    /// Forgets the friends of the account signed out of.
    /// </summary>
    public static void Clear()
    {
        appFriendsList.Clear();
        nonAppFriendsList.Clear();
        friendsList.Clear();
        appFriendsForSync.Clear();
        pids = string.Empty;
        AreFriendsLoaded = false;
    }

    #endregion

    #region Lookups

    /// <summary>
    /// An app or non-app friend; null for an unknown id.
    /// </summary>
    public static BaseFriendData GetBySocialId(string socialId)
    {
        return friendsList.Find(friend => friend.SocialId == socialId);
    }

    /// <summary>
    /// App friends who are at the level.
    /// </summary>
    public static List<FriendData> GetByLevel(int level)
    {
        return appFriendsList.OfType<FriendData>().Where(friend => friend.Level == level).ToList();
    }

    /// <summary>
    /// The best entry of a level's top ({pid, point}) when the score beats every entry; otherwise
    /// null.
    /// </summary>
    public static JToken CheckIfBestOnLevel(int score, JArray tops)
    {
        JToken best = null;
        int bestPoint = 0;
        foreach (JToken item in tops)
        {
            int point;
            int.TryParse((string)item["point"], out point);
            if (best == null || point > bestPoint)
            {
                best = item;
                bestPoint = point;
            }
        }

        return best != null && score > bestPoint ? best : null;
    }

    /// <summary>
    /// An app friend the player has just left behind by level: one at the level before the
    /// player's current one. Null if there is none.
    /// </summary>
    public static FriendData GetOutrunnedByLevelFriend()
    {
        int passedLevel = UserData.instance.CurrentUnlockedLevel.dotID - 1;
        return appFriendsList.OfType<FriendData>().FirstOrDefault(friend => friend.Level == passedLevel);
    }

    #endregion

    #region Request limits

    /// <summary>
    /// True when the requests sent in the last day (UserData.FriendsRequestLife) reach
    /// Controls.sendRequestLimit; 0 there sets no limit.
    /// </summary>
    public static bool CheckRequestLimitExceeded()
    {
        int limit = Controls.instance.sendRequestLimit;
        if (limit <= 0)
            return false;

        int dayAgo = PFExtension.GetTimestamp() - 24 * 60 * 60;
        int sent = UserData.instance.FriendsRequestLife.Values.Count(timestamp => timestamp > dayAgo);
        return sent >= limit;
    }

    /// <summary>
    /// The ids of the friends already invited.
    /// </summary>
    public static List<string> GetInviteFriends()
    {
        return new List<string>(friendsInviteLim.Keys);
    }

    public static Dictionary<string, int> GetFriendsInviteLim()
    {
        return friendsInviteLim;
    }

    /// <summary>
    /// Drops the invites older than the given number of days, so those friends can be invited
    /// again.
    /// </summary>
    public static void DeleteExpiredFriendLim(double days)
    {
        int oldest = PFExtension.GetTimestamp() - (int)(days * 24 * 60 * 60);
        foreach (string id in friendsInviteLim.Where(item => item.Value < oldest).Select(item => item.Key).ToList())
        {
            friendsInviteLim.Remove(id);
        }
    }

    /// <summary>
    /// Reads the invites written by WriteDicToFile (JSON, id to timestamp).
    /// </summary>
    public static void ReadDicFromFile(string path)
    {
        friendsInviteLim = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(path))
                           ?? new Dictionary<string, int>();
    }

    public static void WriteDicToFile(Dictionary<string, int> dic, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(dic));
    }

    #endregion
}
