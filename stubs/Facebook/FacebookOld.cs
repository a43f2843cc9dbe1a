// Stands in for the older Facebook SDK for Unity (namespace Facebook): FB with Login/Logout/UserId/AccessToken,
// FBResult and its delegates; it shares the device's Facebook session with the newer SDK (Facebook.Unity).
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { GET, POST, DELETE }

    public class FBResult
    {
        internal FBResult(string text, string error) { Text = text; Error = error; }
        public string Text { get; }
        public string Error { get; }
        public override string ToString() => Text;
    }

    public static class FB
    {
        public static bool IsInitialized => FacebookAccount.Initialized;
        public static bool IsLoggedIn => FacebookAccount.User != null;
        public static string UserId => FacebookAccount.User != null ? FacebookAccount.User.id : "";
        public static string AccessToken => FacebookAccount.Token;

        /// <summary>
        /// onHideUnity is never called here; the real SDK calls it when a Facebook dialog hides or
        /// shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) =>
            FacebookAccount.Init(() => onInitComplete?.Invoke());

        public static void Login(string scope = "", FacebookDelegate callback = null) =>
            FacebookAccount.LogIn((scope ?? "").Split(','), (raw, error, cancelled) => callback?.Invoke(new FBResult(raw, error)));

        public static void Logout() => FacebookAccount.LogOut();

        public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) =>
            FacebookAccount.Graph(query, method == HttpMethod.POST, formData, (raw, error) => callback?.Invoke(new FBResult(raw, error)));

        public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) =>
            FacebookAccount.Request(maxRecipients.HasValue && to != null ? to.Take(maxRecipients.Value) : to,
                (raw, error, cancelled) => callback?.Invoke(new FBResult(raw, error)));
    }
}
