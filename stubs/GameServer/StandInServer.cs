// Stands in for the game's server (the TALTETRA requests): HTTP on 127.0.0.1, one request at a time. Everything it
// knows (users, level statistics, friends, gifts, filters, logs, the ads part of the sync answer) is kept in store.json
// in its data folder and every answer is made from that; it serves the game's own library file at the lib_url it
// returns.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class StandInServer : IDisposable
    {
        /// <summary>A friend who has not synced for this long is one to bring back (get_filter "retantion").</summary>
        const int RETENTION_SECONDS = 7 * 24 * 60 * 60;
        /// <summary>A player who synced this recently counts as online.</summary>
        const int ONLINE_SECONDS = 10 * 60;
        const string SYSTEM_USER = "0";

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly string storePath;
        readonly string libraryPath;
        readonly JObject store;

        public int Port { get; }
        /// <summary>The lowest app version the server serves (the answer to the app's version check).</summary>
        public string AppVersion { get; set; } = "1.0";
        /// <summary>The country a player's sync is located in (a server finds it from the device's address).</summary>
        public string Country { get; set; } = "";
        public string Address => "http://127.0.0.1:" + Port + "/";

        /// <summary>Starts answering on 127.0.0.1:port; the store is read from (and written to) dataPath/store.json.</summary>
        public static StandInServer Start(int port, string dataPath, string resourcesPath) => new StandInServer(port, dataPath, resourcesPath);

        StandInServer(int port, string dataPath, string resourcesPath)
        {
            Port = port;
            Directory.CreateDirectory(dataPath);
            storePath = Path.Combine(dataPath, "store.json");
            libraryPath = Path.Combine(resourcesPath, "library.json");
            store = File.Exists(storePath) ? JObject.Parse(File.ReadAllText(storePath)) : new JObject();
            foreach (string key in new[] { "users", "filters", "feedback" })
                if (!(store[key] is JObject)) store[key] = new JObject();
            foreach (string key in new[] { "gifts", "logs", "billing_offers", "news" })
                if (!(store[key] is JArray)) store[key] = new JArray();
            if (store["next_id"] == null) store["next_id"] = 1;
            // The ads every player gets: status 0 (all kinds) and the rewards a watched interstitial draws from by weight.
            if (!(store["ads"] is JObject))
                store["ads"] = new JObject { ["status"] = 0, ["drops"] = new JArray(new JObject { ["weight"] = 1, ["drops"] = new JObject { ["currency2"] = 1 } }) };

            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e);
                    Reply(context, 500, "text/plain", e.Message);
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path == "/ping.txt") { Reply(context, 200, "text/plain", "OK"); return; }
            if (path == "/library.json")
            {
                Console.Error.WriteLine("GameServer: library.json");
                if (File.Exists(libraryPath)) Reply(context, 200, "application/json", File.ReadAllText(libraryPath));
                else Reply(context, 404, "text/plain", "no library at " + libraryPath);
                return;
            }

            NameValueCollection q = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    q.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));

            string baseUrl = "http://" + request.Url.Authority + "/";
            JToken answer;
            lock (store)
            {
                answer = path == "/mobile_billing_offer.php" ? BillingOffer(q) : Dispatch(q, baseUrl);
                File.WriteAllText(storePath + ".tmp", store.ToString(Formatting.Indented));
                File.Move(storePath + ".tmp", storePath, true);
            }
            Console.Error.WriteLine("GameServer: " + (q["method"] ?? path) + " " + q["action"]);
            if (q["no_response"] == "1") { Reply(context, 200, "application/json", ""); return; }
            Reply(context, 200, "application/json", answer.ToString(Formatting.None));
        }

        static void Reply(HttpListenerContext context, int status, string type, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>Every answer: {"response": {"data": ..., "timestamp": now}}, or "error" in place of "data".</summary>
        static JObject Data(JToken data) => new JObject { ["response"] = new JObject { ["data"] = data, ["timestamp"] = Now } };
        static JObject Error(string code, string message) =>
            new JObject { ["response"] = new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message }, ["timestamp"] = Now } };

        JToken Dispatch(NameValueCollection q, string baseUrl)
        {
            string method = q["method"], action = q["action"];
            switch (method + "/" + action)
            {
                case "mobile_sync/default": return Sync(q, baseUrl);
                case "mobile_sync/level_complete": return LevelComplete(q, baseUrl);
                case "mobile_contacts/get": return ContactsGet(q);
                case "mobile_contacts/top": return ContactsTop(q);
                case "mobile_contacts/previous_score": return ContactsPreviousScore(q);
                case "mobile_virality/get": return ViralityGet(q);
                case "mobile_virality/accept":
                case "mobile_virality/cancel": return ViralityClose(q, action);
                case "mobile_virality/ask_life": return ViralitySend(q, "ask");
                case "mobile_virality/give_life": return ViralitySend(q, "give");
                case "mobile_virality/set_filter": return SetFilter(q);
                case "mobile_virality/get_filter": return GetFilter(q);
                case "mobile_bank/get": return Bank(q);
                case "mobile_time/get": return Data(new JObject { ["timestamp"] = Now });
                case "app_version/check": return Data(new JObject { ["version"] = AppVersion });
                case "mobile_feedback/check": return FeedbackCheck(q);
                case "mobile_log/add": return LogAdd(q);
                case "mobile_log/advertising": return LogAdvertising(q);
                default: return Error("unknown_method", "unknown method " + method + " / " + action);
            }
        }

        #region Users

        JObject Users => (JObject)store["users"];

        int NextId()
        {
            int id = (int)store["next_id"];
            store["next_id"] = id + 1;
            return id;
        }

        /// <summary>
        /// A social account is kept under its pid; a local player under the device it first synced from, and found again
        /// by the device id this server gave it.
        /// </summary>
        string UserKey(NameValueCollection q)
        {
            string pid = q["pid"] ?? "";
            if (q["local"] != "1" && pid.Length > 0 && pid != "0") return "pid:" + pid;
            string device = q["device_id"];
            if (!string.IsNullOrEmpty(device))
                foreach (JProperty user in Users.Properties())
                    if (user.Name.StartsWith("device:") && (string)user.Value["device_id"] == device) return user.Name;
            return "device:" + (string.IsNullOrEmpty(device) ? q["old_device_id"] ?? "" : device);
        }

        JObject UserByPid(string pid) => pid == null ? null : Users["pid:" + pid] as JObject;

        JToken Sync(NameValueCollection q, string baseUrl)
        {
            string key = UserKey(q);
            if (!(Users[key] is JObject user))
            {
                int id = NextId();
                user = new JObject
                {
                    ["uid"] = "mob_" + id,
                    ["device_id"] = string.IsNullOrEmpty(q["device_id"]) ? Guid.NewGuid().ToString("N") : q["device_id"],
                    ["social_id"] = key.StartsWith("pid:") ? q["pid"] : "0",
                    ["register_date"] = Now,
                    ["paid"] = 0,
                    ["level"] = 1,
                    ["currency"] = new JObject(),
                    ["level_statistics"] = new JObject(),
                    ["app_friends"] = new JArray(),
                };
                Users[key] = user;
            }

            foreach (var (field, param) in new[] { ("first_name", "first_name"), ("last_name", "last_name"), ("sex", "sex"),
                ("birthdate", "birthdate"), ("language", "language"), ("app_version", "app_version"), ("device_name", "device_name"),
                ("device_os", "device_os"), ("gcm_id", "gcm_id") })
                if (!string.IsNullOrEmpty(q[param])) user[field] = q[param];
            if (!string.IsNullOrEmpty(q["avatar_info"]))
            {
                JArray photos = JArray.Parse(q["avatar_info"]);
                if (photos.Count > 0) user["avatar"] = (string)photos[0]["link"];
            }
            if (int.TryParse(q["currency"], out int currency)) user["currency"]["currency2"] = currency;
            if (int.TryParse(q["level"], out int level) && level > (int)user["level"]) user["level"] = level;
            if (!string.IsNullOrEmpty(q["level_statistics"])) MergeStatistics(user, JArray.Parse(q["level_statistics"]));
            // The game sends the friends its sign-in found; a sync without them (after a restart) keeps those stored.
            if (!string.IsNullOrEmpty(q["app_friends"]))
                user["app_friends"] = new JArray(q["app_friends"].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            user["last_seen"] = Now;
            user["country"] = Country;

            return Data(UserData(user, baseUrl));
        }

        /// <summary>Per level the best of what is stored and what came: score, count, stars, time.</summary>
        static void MergeStatistics(JObject user, JArray statistics)
        {
            JObject stored = (JObject)user["level_statistics"];
            foreach (JToken item in statistics)
            {
                string id = (string)item["id"];
                if (string.IsNullOrEmpty(id) || id == "0") continue;
                JObject row = stored[id] as JObject ?? new JObject { ["id"] = Convert.ToInt32(id), ["point"] = 0, ["count"] = 0, ["new_stars"] = 0, ["stamp"] = 0 };
                foreach (string field in new[] { "point", "count", "new_stars", "stamp" })
                    row[field] = Math.Max((int)row[field], Convert.ToInt32((string)item[field] ?? "0"));
                stored[id] = row;
            }
        }

        /// <summary>The sync answer's data: the stored user, its money and level statistics, the library, the news and the ads.</summary>
        JObject UserData(JObject user, string baseUrl)
        {
            var profile = new JObject();
            foreach (string field in new[] { "uid", "device_id", "social_id", "first_name", "last_name", "sex", "birthdate", "avatar",
                "register_date", "paid", "country" })
                if (user[field] != null) profile[field] = user[field];
            string lib = baseUrl + "library.json";
            return new JObject
            {
                ["user"] = profile,
                ["currency"] = user["currency"].DeepClone(),
                ["level_statistics"] = new JArray(((JObject)user["level_statistics"]).Properties().Select(p => p.Value.DeepClone())),
                ["lib_url"] = lib,
                ["try_lib_url"] = lib,
                ["library_url"] = lib,
                ["news"] = store["news"].DeepClone(),
                ["ads"] = store["ads"].DeepClone(),
            };
        }

        JToken LevelComplete(NameValueCollection q, string baseUrl)
        {
            JObject user = UserByPid(q["social_id"]);
            if (user == null) return Error("unknown_user", "no user " + q["social_id"]);
            if (int.TryParse(q["level"], out int level) && level + 1 > (int)user["level"]) user["level"] = level + 1;
            user["last_seen"] = Now;
            return Data(UserData(user, baseUrl));
        }

        /// <summary>The level a player is at: the stored one, or the one after the highest level with statistics.</summary>
        static int CurrentLevel(JObject user)
        {
            int level = (int)user["level"];
            foreach (JProperty row in ((JObject)user["level_statistics"]).Properties())
                level = Math.Max(level, (int)row.Value["id"] + 1);
            return level;
        }

        #endregion

        #region Contacts

        static IEnumerable<string> List(string csv) =>
            (csv ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).Distinct();

        /// <summary>The player's own record and its friends' (the app friends of its last sync): {pid, level, stars, online}.</summary>
        JToken ContactsGet(NameValueCollection q)
        {
            JObject me = UserByPid(q["pid"]);
            if (me == null) return Error("unknown_user", "no user " + q["pid"]);
            var result = new JArray();
            foreach (string pid in new[] { q["pid"] }.Concat(me["app_friends"].Select(t => (string)t)))
            {
                JObject user = UserByPid(pid);
                if (user == null) continue;
                result.Add(new JObject
                {
                    ["pid"] = pid,
                    ["level"] = CurrentLevel(user),
                    ["stars"] = ((JObject)user["level_statistics"]).Properties().Sum(p => (int)p.Value["new_stars"]),
                    ["online"] = Now - (int)(user["last_seen"] ?? 0) < ONLINE_SECONDS ? 1 : 0,
                });
            }
            return Data(result);
        }

        /// <summary>The given friends' stored best scores on the level, best first: [{pid, point}].</summary>
        IEnumerable<(string pid, int point)> Scores(NameValueCollection q)
        {
            string level = q["level"];
            foreach (string pid in List(q["pids"]))
            {
                if (pid == q["pid"]) continue;
                if (UserByPid(pid)?["level_statistics"]?[level] is JObject row) yield return (pid, (int)row["point"]);
            }
        }

        JToken ContactsTop(NameValueCollection q) =>
            Data(new JArray(Scores(q).OrderByDescending(s => s.point).Select(s => new JObject { ["pid"] = s.pid, ["point"] = s.point })));

        /// <summary>The friend the given score has just passed: the best stored score below it, or [] when there is none.</summary>
        JToken ContactsPreviousScore(NameValueCollection q)
        {
            int.TryParse(q["point"], out int point);
            var passed = Scores(q).Where(s => s.point < point).OrderByDescending(s => s.point).ToList();
            if (passed.Count == 0) return Data(new JArray());
            return Data(new JObject { ["pid"] = passed[0].pid, ["point"] = passed[0].point });
        }

        #endregion

        #region Virality

        JArray Gifts => (JArray)store["gifts"];

        /// <summary>The pending gifts and life requests sent to uid.</summary>
        JToken ViralityGet(NameValueCollection q)
        {
            var result = new JArray();
            foreach (JToken gift in Gifts.Where(g => (string)g["to"] == q["uid"] && (string)g["state"] == "new"))
                result.Add(new JObject
                {
                    ["id"] = gift["id"], ["virality_id"] = gift["virality_id"], ["type"] = gift["type"],
                    ["from_user_id"] = gift["from"], ["creation"] = gift["creation"], ["action"] = gift["action"],
                });
            return Data(result);
        }

        JToken ViralityClose(NameValueCollection q, string action)
        {
            var ids = new HashSet<string>(List(q["ids"]));
            var closed = new JArray();
            foreach (JToken gift in Gifts.Where(g => (string)g["to"] == q["uid"] && (string)g["state"] == "new" && ids.Contains((string)g["id"])))
            {
                gift["state"] = action == "accept" ? "accepted" : "cancelled";
                closed.Add(gift["id"]);
            }
            return Data(new JObject { ["ids"] = closed });
        }

        /// <summary>A life request ("ask") or a life ("give") from uid to each of pids.</summary>
        JToken ViralitySend(NameValueCollection q, string action)
        {
            if (string.IsNullOrEmpty(q["uid"]) || q["uid"] == SYSTEM_USER) return Error("unknown_user", "no sender");
            int.TryParse(q["virality_id"], out int viralityId);
            var created = new JArray();
            foreach (string pid in List(q["pids"]))
            {
                var gift = new JObject
                {
                    ["id"] = NextId().ToString(), ["virality_id"] = viralityId, ["type"] = ViralityType(viralityId),
                    ["from"] = q["uid"], ["to"] = pid, ["action"] = action, ["creation"] = Now, ["state"] = "new",
                };
                Gifts.Add(gift);
                created.Add(gift["id"]);
            }
            return Data(new JObject { ["ids"] = created });
        }

        /// <summary>The virality's type in the game's library; its id when the library does not name it.</summary>
        int ViralityType(int viralityId)
        {
            if (File.Exists(libraryPath))
                foreach (JToken item in JObject.Parse(File.ReadAllText(libraryPath))["viralities"] ?? new JArray())
                    if ((int)item["id"] == viralityId && item["type"] != null) return (int)item["type"];
            return viralityId;
        }

        JArray Filter(string uid, string type)
        {
            JObject filters = (JObject)store["filters"];
            if (!(filters[uid] is JObject byType)) filters[uid] = byType = new JObject();
            if (!(byType[type] is JArray list)) byType[type] = list = new JArray();
            return list;
        }

        /// <summary>Friends uid has already asked (invited, or called back) are left out of get_filter from now on.</summary>
        JToken SetFilter(NameValueCollection q)
        {
            JArray list = Filter(q["uid"] ?? "", q["type"] ?? "");
            foreach (string pid in List(q["pids"]))
                if (!list.Any(t => (string)t == pid)) list.Add(pid);
            return Data(list.DeepClone());
        }

        /// <summary>
        /// Up to count of the given friends to ask: for "retantion" players who have not synced for a week, for "invite"
        /// those who never played; friends in uid's filter of that type are left out.
        /// </summary>
        JToken GetFilter(NameValueCollection q)
        {
            string type = q["type"] ?? "";
            var filtered = new HashSet<string>(Filter(q["uid"] ?? "", type).Select(t => (string)t));
            int.TryParse(q["count"], out int count);
            var result = new JArray();
            foreach (string pid in List(q["pids"]))
            {
                if (result.Count >= count || filtered.Contains(pid)) continue;
                JObject user = UserByPid(pid);
                bool wanted = type == "invite" ? user == null
                    : user != null && Now - (int)(user["last_seen"] ?? 0) >= RETENTION_SECONDS;
                if (wanted) result.Add(pid);
            }
            return Data(result);
        }

        #endregion

        #region Bank, feedback, logs

        /// <summary>The bank's products, from the game's library.</summary>
        JToken Bank(NameValueCollection q)
        {
            JToken items = File.Exists(libraryPath) ? JObject.Parse(File.ReadAllText(libraryPath))["bank"] : null;
            return Data(new JObject { ["user_id"] = q["user_id"], ["items"] = items ?? new JArray() });
        }

        JToken FeedbackCheck(NameValueCollection q) =>
            Data(new JObject { ["used"] = store["feedback"][q["uid"] ?? ""] != null ? "yes" : "no" });

        JToken LogAdd(NameValueCollection q)
        {
            JArray logs = JArray.Parse(string.IsNullOrEmpty(q["logs"]) ? "[]" : q["logs"]);
            foreach (JToken entry in logs)
                ((JArray)store["logs"]).Add(new JObject { ["uid"] = q["uid"], ["received"] = Now, ["entry"] = entry });
            return Data(new JObject { ["count"] = logs.Count });
        }

        JToken LogAdvertising(NameValueCollection q)
        {
            ((JArray)store["logs"]).Add(new JObject
            {
                ["uid"] = q["uid"], ["received"] = Now,
                ["entry"] = new JObject { ["name"] = "advertising", ["integration_id"] = q["integration_id"] },
            });
            return Data(new JObject { ["count"] = 1 });
        }

        /// <summary>/mobile_billing_offer.php: an offer-wall credit the game reports (uid, amount, transaction_id, platform).</summary>
        JToken BillingOffer(NameValueCollection q)
        {
            ((JArray)store["billing_offers"]).Add(new JObject
            {
                ["uid"] = q["uid"], ["amount"] = q["amount"], ["transaction_id"] = q["transaction_id"], ["platform"] = q["platform"],
                ["received"] = Now,
            });
            return Data(new JObject { ["transaction_id"] = q["transaction_id"] });
        }

        #endregion
    }
}
