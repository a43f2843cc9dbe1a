// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) on a device where no
// player is signed in: authentication answers false, reports fail, the UIs show nothing.
using System;
using StandIn;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IUserProfile also declares state and image; this stub leaves both out.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
    }

    /// <summary>
    /// Unity's ILocalUser also declares friends and LoadFriends; this stub has neither.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    /// <summary>
    /// Unity's ISocialPlatform declares more members than this stub, such as LoadAchievements,
    /// LoadScores and CreateLeaderboard.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The local player on a device where nobody is signed in.</summary>
    internal sealed class NotSignedInUser : ILocalUser
    {
        internal static readonly NotSignedInUser One = new NotSignedInUser();
        public string userName => "";
        public string id => "0";
        public bool isFriend => false;
        public bool authenticated => false;
        public bool underage => false;
        public void Authenticate(Action<bool> callback) => Authenticate((ok, error) => callback?.Invoke(ok));
        public void Authenticate(Action<bool, string> callback)
        {
            Debug.Log("[social] sign-in: not signed in");
            Later.Run(() => callback?.Invoke(false, "not signed in"));
        }
        internal static void Fail(string what, Action<bool> callback)
        {
            Debug.Log("[social] " + what + ": not signed in");
            if (callback != null) Later.Run(() => callback(false));
        }
    }

    /// <summary>Social.Active before a platform is activated.</summary>
    internal sealed class NoSocialPlatform : ISocialPlatform
    {
        public ILocalUser localUser => NotSignedInUser.One;
        public void Authenticate(ILocalUser user, Action<bool> callback) => NotSignedInUser.One.Authenticate(callback);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => NotSignedInUser.Fail("report progress " + achievementID, callback);
        public void ReportScore(long score, string board, Action<bool> callback) => NotSignedInUser.Fail("report score " + score, callback);
        public void ShowAchievementsUI() => Debug.Log("[social] achievements UI: not signed in");
        public void ShowLeaderboardUI() => Debug.Log("[social] leaderboard UI: not signed in");
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get => active ?? (active = new NoSocialPlatform()); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
