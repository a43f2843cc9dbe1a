// Stands in for the Facebook service behind both Facebook SDKs: the signed-in account (setting fb_user), its
// friends (fb_friends) and liked pages (fb_likes), the session kept on the device, and the Graph API's answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;

namespace Facebook.Unity
{
    internal sealed class FacebookPerson
    {
        public string id, first, last, gender, birthday, location;
        public bool installed;

        /// <summary>fb_user "id:first:last:gender:birthday:location"; a friend in fb_friends "id:first:last:gender:installed".</summary>
        internal static FacebookPerson Parse(string text, bool friend)
        {
            string[] p = text.Trim().Split(new[] { ':' }, friend ? 5 : 6);
            if (p[0].Trim().Length == 0) return null;
            string At(int i) => i < p.Length ? p[i].Trim() : "";
            return new FacebookPerson
            {
                id = At(0), first = At(1), last = At(2), gender = At(3),
                birthday = friend ? "" : At(4), location = friend ? "" : At(5),
                installed = !friend || At(4).ToLowerInvariant() == "true",
            };
        }

        internal JObject ToJson(ICollection<string> fields, bool me)
        {
            string url = Settings.Get("fb_picture_url", "");
            url = url.Length > 0 ? url.Replace("{id}", id)
                : new Uri(Path.Combine(Application.persistentDataPath, "fb_pictures", id + ".jpg")).AbsoluteUri;
            var all = new JObject
            {
                ["id"] = id, ["first_name"] = first, ["last_name"] = last, ["name"] = (first + " " + last).Trim(),
                ["picture"] = new JObject { ["data"] = new JObject { ["url"] = url, ["is_silhouette"] = false, ["width"] = 50, ["height"] = 50 } },
                ["installed"] = installed,
            };
            if (gender.Length > 0) all["gender"] = gender;
            if (birthday.Length > 0) all["birthday"] = birthday;
            if (location.Length > 0) all["location"] = new JObject { ["id"] = "location_" + id, ["name"] = location };
            if (installed && !me) all["devices"] = new JArray(new JObject { ["os"] = "Android" });
            var answer = new JObject { ["id"] = id };
            foreach (string f in fields ?? new[] { "name" })
                if (all[f] != null) answer[f] = all[f];
            return answer;
        }
    }

    /// <summary>The state both SDKs share: one Facebook app on one device.</summary>
    internal static class FacebookAccount
    {
        internal static bool Initialized;
        internal static FacebookPerson User;          // signed in, or null
        internal static string Token = "";
        internal static List<string> Permissions = new List<string>();
        static int sequence;

        internal static FacebookPerson Configured => FacebookPerson.Parse(Settings.Get("fb_user", ""), false);
        internal static List<FacebookPerson> Friends =>
            Settings.Get("fb_friends", "").Split(';').Select(f => FacebookPerson.Parse(f, true)).Where(f => f != null).ToList();
        static string SessionFile => Path.Combine(Application.persistentDataPath, "fb_session.txt");
        internal static string NextId() => (100000000000000L + ++sequence).ToString();

        /// <summary>FB.Init: the SDK restores the session the device kept from an earlier log-in.</summary>
        internal static void Init(Action done)
        {
            Later.Run(() =>
            {
                Initialized = true;
                FacebookPerson account = Configured;
                if (User == null && account != null && File.Exists(SessionFile) && File.ReadAllText(SessionFile).Trim() == account.id)
                    SignIn(account, new[] { "public_profile" });
                Debug.Log("[facebook] init done" + (User != null ? ", session of " + User.id : ""));
                done?.Invoke();
            });
        }

        static void SignIn(FacebookPerson account, IEnumerable<string> permissions)
        {
            User = account;
            Token = "standin-token-" + account.id;
            // Every permission asked for counts as granted here; on Facebook the user can decline
            // some, and only the granted ones are reported.
            Permissions = (permissions ?? new string[0]).Select(p => p.Trim()).Where(p => p.Length > 0).Distinct().ToList();
        }

        /// <summary>Log-in: answers (raw JSON, error, cancelled) later (StandIn.Later).</summary>
        internal static void LogIn(IEnumerable<string> permissions, Action<string, string, bool> done)
        {
            var asked = permissions?.ToList();
            Later.Run(() =>
            {
                FacebookPerson account = Configured;
                if (!Later.Online) { done(Error("The Internet connection appears to be offline.", -1), "The Internet connection appears to be offline.", false); return; }
                // With no account set, log-in ends as cancelled at once; the real SDK shows a
                // log-in dialog where the user signs in.
                if (account == null) { Debug.Log("[facebook] log-in: no account (fb_user is empty), cancelled"); done("{\"cancelled\":true}", null, true); return; }
                SignIn(account, asked);
                try { File.WriteAllText(SessionFile, account.id); } catch (IOException) { }
                Debug.Log("[facebook] logged in as " + account.id);
                var raw = new JObject
                {
                    ["user_id"] = account.id, ["access_token"] = Token,
                    ["granted_permissions"] = string.Join(",", Permissions), ["expiration_timestamp"] = 4102444800L,
                };
                done(raw.ToString(Newtonsoft.Json.Formatting.None), null, false);
            });
        }

        internal static void LogOut()
        {
            User = null; Token = ""; Permissions = new List<string>();
            try { File.Delete(SessionFile); } catch (IOException) { }
            Debug.Log("[facebook] logged out");
        }

        static string Error(string message, int code) =>
            new JObject { ["error"] = new JObject { ["message"] = message, ["type"] = "OAuthException", ["code"] = code } }.ToString(Newtonsoft.Json.Formatting.None);

        /// <summary>A Graph call: answers (raw JSON, error) later (StandIn.Later).</summary>
        internal static void Graph(string query, bool post, IDictionary<string, string> form, Action<string, string> done)
        {
            Later.Run(() =>
            {
                string error = !Initialized ? "FB.Init has not been called" : !Later.Online ? "The Internet connection appears to be offline."
                    : User == null ? "An active access token must be used to query information about the current user." : null;
                string raw = error != null ? Error(error, error.StartsWith("An active") ? 2500 : -1) : Answer(query, post, out error);
                Debug.Log("[facebook] " + (post ? "POST " : "GET ") + query + " -> " + (error ?? "ok"));
                done(raw, error);
            });
        }

        static string Answer(string query, bool post, out string error)
        {
            error = null;
            string[] pq = (query ?? "").Split(new[] { '?' }, 2);
            string[] path = pq[0].Trim('/').Split('/');
            List<string> fields = null;
            foreach (string arg in pq.Length > 1 ? pq[1].Split('&') : new string[0])
                if (arg.StartsWith("fields="))
                    fields = Uri.UnescapeDataString(arg.Substring(7)).Split(',').Select(f => f.Split('.', '{', '(')[0].Trim()).Where(f => f.Length > 0).ToList();
            JToken answer = null;
            FacebookPerson who = path[0] == "me" ? User : path[0] == User.id ? User : Friends.FirstOrDefault(f => f.id == path[0]);
            // Any POST succeeds here with a new id, whatever its path and form; the real Graph API
            // checks both.
            if (post) answer = new JObject { ["id"] = User.id + "_" + NextId() };
            else if (who != null && path.Length == 1) answer = who.ToJson(fields, who == User);
            else if (who == User && path.Length >= 2 && (path[1] == "friends" || path[1] == "invitable_friends"))
            {
                bool app = path[1] == "friends";
                answer = new JObject { ["data"] = new JArray(Friends.Where(f => f.installed == app).Select(f => f.ToJson(fields, false))) };
            }
            else if (who == User && path.Length >= 2 && path[1] == "likes")
            {
                var likes = Settings.Get("fb_likes", "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim())
                    .Where(l => path.Length < 3 || l == path[2]).Select(l => new JObject { ["id"] = l, ["name"] = "Page " + l });
                answer = new JObject { ["data"] = new JArray(likes) };
            }
            if (answer != null) return answer.ToString(Newtonsoft.Json.Formatting.None);
            // Only a user, a friend, friends, invitable_friends and likes are answered here, and
            // anything else gets code 100; the real Graph API answers many more paths.
            error = "Unsupported get request: " + pq[0];
            return Error(error, 100);
        }

        /// <summary>An app request (or an old-SDK request): answers (raw JSON, error, cancelled) later (StandIn.Later).</summary>
        internal static void Request(IEnumerable<string> to, Action<string, string, bool> done)
        {
            var ids = (to ?? new string[0]).Where(t => !string.IsNullOrEmpty(t)).ToList();
            Later.Run(() =>
            {
                if (!Later.Online) { done(Error("The Internet connection appears to be offline.", -1), "The Internet connection appears to be offline.", false); return; }
                // No recipients counts as cancelled here; the real SDK then shows a dialog for the
                // user to pick friends.
                if (ids.Count == 0) { done("{\"cancelled\":true}", null, true); return; }
                var raw = new JObject { ["request"] = NextId(), ["to"] = string.Join(",", ids) };
                Debug.Log("[facebook] app request to " + raw["to"]);
                done(raw.ToString(Newtonsoft.Json.Formatting.None), null, false);
            });
        }

        /// <summary>A share or feed dialog: answers (raw JSON, error) later (StandIn.Later).</summary>
        internal static void Share(string what, Action<string, string> done)
        {
            Later.Run(() =>
            {
                if (!Later.Online) { done(Error("The Internet connection appears to be offline.", -1), "The Internet connection appears to be offline."); return; }
                // The post succeeds at once here while online; the real dialog lets the user edit
                // or cancel it.
                string id = (User != null ? User.id : "0") + "_" + NextId();
                Debug.Log("[facebook] " + what + " posted " + id);
                done(new JObject { ["postId"] = id }.ToString(Newtonsoft.Json.Formatting.None), null);
            });
        }
    }
}
