// Stands in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): a device where the
// player is not signed in; sign-in answers false, reports and UIs do nothing.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    /// <summary>Success values are positive, failures negative.</summary>
    public enum ResponseStatus { Success = 1, SuccessWithStale = 2, LicenseCheckFailed = -1, InternalError = -2, NotAuthorized = -3, VersionUpdateRequired = -4, Timeout = -5 }

    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { EnableSavedGames = savedGames };
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;

        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.configuration = configuration ?? PlayGamesClientConfiguration.DefaultConfiguration;
            Debug.Log("[gpgs] initialized" + (Instance.configuration.EnableSavedGames ? " with saved games" : ""));
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => NotSignedInUser.One;
        public bool IsAuthenticated() => false;
        public void Authenticate(Action<bool> callback) => localUser.Authenticate(callback);
        /// <summary>
        /// The silent flag is ignored in this stub, unlike the real plugin, which uses it to try
        /// signing in without showing the sign-in UI.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent) => localUser.Authenticate(callback);
        public void Authenticate(ILocalUser user, Action<bool> callback) => localUser.Authenticate(callback);
        public void SignOut() => Debug.Log("[gpgs] sign-out");
        public string GetUserId() => "0";
        public string GetUserDisplayName() => "";

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            NotSignedInUser.Fail("report progress " + achievementID + " " + progress, callback);
        public void ReportScore(long score, string board, Action<bool> callback) =>
            NotSignedInUser.Fail("report score " + score + " to " + board, callback);
        public void ShowAchievementsUI() => Debug.Log("[gpgs] achievements UI: not signed in");
        public void ShowLeaderboardUI() => Debug.Log("[gpgs] leaderboard UI: not signed in");
        /// <summary>
        /// The leaderboard id is ignored in this stub, unlike the real plugin, which opens the UI
        /// of that one board rather than the list of all boards.
        /// </summary>
        public void ShowLeaderboardUI(string leaderboardId) => ShowLeaderboardUI();
    }
}
