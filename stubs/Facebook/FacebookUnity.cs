// Stands in for the Facebook SDK for Unity (namespace Facebook.Unity): FB, its results, delegates and constants.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { SEND, ASKFOR, TURN }

    public static class AppEventName
    {
        public const string SpentCredits = "fb_mobile_spent_credits";
        public const string CompletedTutorial = "fb_mobile_tutorial_completion";
    }

    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string ContentType = "fb_content_type";
        public const string Success = "fb_success";
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken =>
            FacebookAccount.User == null ? null : new AccessToken(FacebookAccount.Token, FacebookAccount.User.id, FacebookAccount.Permissions);

        AccessToken(string token, string userId, IEnumerable<string> permissions)
        {
            TokenString = token; UserId = userId; Permissions = permissions.ToList();
        }
        public string TokenString { get; }
        public string UserId { get; }
        public IEnumerable<string> Permissions { get; }
        /// <summary>
        /// Every token here expires at this one fixed time; a real token carries the expiry
        /// Facebook set for it.
        /// </summary>
        public DateTime ExpirationTime => new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public override string ToString() => "{UserId: " + UserId + ", TokenString: " + TokenString + ", Permissions: " + string.Join(",", Permissions) + "}";
    }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        internal Result(string raw, string error, bool cancelled = false)
        {
            RawResult = raw; Error = error; Cancelled = cancelled;
            AccessToken = error == null && !cancelled ? AccessToken.CurrentAccessToken : null;
        }
        public string Error { get; }
        public string RawResult { get; }
        public bool Cancelled { get; }
        public AccessToken AccessToken { get; }
        public IDictionary<string, object> ResultDictionary
        {
            get
            {
                try { return JObject.Parse(RawResult).ToObject<Dictionary<string, object>>(); }
                catch (Exception) { return new Dictionary<string, object>(); }
            }
        }
        public override string ToString() => RawResult;
    }

    public static class FB
    {
        public static bool IsInitialized => FacebookAccount.Initialized;
        public static bool IsLoggedIn => FacebookAccount.User != null;

        /// <summary>
        /// onHideUnity is never called here, unlike the real SDK, which calls it when a Facebook
        /// dialog covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) =>
            FacebookAccount.Init(() => onInitComplete?.Invoke());

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            FacebookAccount.LogIn(permissions, (raw, error, cancelled) => callback?.Invoke(new Result(raw, error, cancelled)));

        public static void LogOut() => FacebookAccount.LogOut();

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) =>
            FacebookAccount.Graph(query, method == HttpMethod.POST, formData, (raw, error) => callback?.Invoke(new Result(raw, error)));

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) =>
            FacebookAccount.Request(maxRecipients.HasValue && to != null ? to.Take(maxRecipients.Value) : to,
                (raw, error, cancelled) => callback?.Invoke(new Result(raw, error, cancelled)));

        /// <summary>
        /// actionType and objectId are ignored here; the real SDK sends them with the request, as a
        /// send or ask-for of that object.
        /// </summary>
        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null) =>
            FacebookAccount.Request(to, (raw, error, cancelled) => callback?.Invoke(new Result(raw, error, cancelled)));

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null) =>
            FacebookAccount.Share("link " + contentURL, (raw, error) => callback?.Invoke(new Result(raw, error)));

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) =>
            FacebookAccount.Share("feed to " + (string.IsNullOrEmpty(toId) ? "me" : toId), (raw, error) => callback?.Invoke(new Result(raw, error)));

        /// <summary>
        /// This and LogAppEvent only write to the Unity log here; the real SDK sends the events to
        /// Facebook.
        /// </summary>
        public static void ActivateApp() => Debug.Log("[facebook] app activated");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("[facebook] app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") +
                      (parameters != null ? " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}" : ""));
    }
}
