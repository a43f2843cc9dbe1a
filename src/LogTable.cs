using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PFExtensions;
using TALTETRA;
using UnityEngine;

/// <summary>
/// The player's action log: each action is one JSON line appended to ActionLogsTable.bin in the
/// persistent data path. CheckFileReadAndSendLogs sends the lines to the game server
/// (mobile_log / add, the lines as a JSON array in "logs") and empties the file once the server
/// has them.
/// </summary>
public static class LogTable
{
    private const string FILE_NAME = "/ActionLogsTable.bin";

    public enum TransactionType
    {
        MARKET,
        BOOST,
        DAILY_BONUS,
        VIRALITY,
        LEVEL_COMPLETE
    }

    public static void AddUser()
    {
        JObject entry = CreateEntry("user");
        entry.Add("uid", UserData.instance.uid);
        entry.Add("platform", SettingsManager.GetPlatform());
        entry.Add("social_id", SettingsManager.GetId());
        entry.Add("device_id", Garmerel.Native.Crossplatform.SharedPrefs.UniqueId);
        Write(entry);
    }

    /// <summary>
    /// A virality action between two players; inGame tells a friend who plays from one who was
    /// invited.
    /// </summary>
    public static void AddTransactionPlatformAction(int viralityId, bool inGame, string fromId, string toId, string action)
    {
        JObject entry = CreateEntry("platform_action");
        entry.Add("virality_id", viralityId);
        entry.Add("in_game", inGame);
        entry.Add("from", fromId);
        entry.Add("to", toId);
        entry.Add("action", action);
        Write(entry);
    }

    /// <summary>
    /// A level played to its end: the boosts and moves used, the moves it had, the stars and
    /// score, the seconds played and the matches of three the player made of all made.
    /// </summary>
    public static void AddTransactionLevel(int levelId, int useBoost, int useTurns, int turnsCount, TransactionType type, int stars, int score, int seconds, int match3Self, int match3All)
    {
        JObject entry = CreateEntry("level");
        entry.Add("level", levelId);
        entry.Add("transaction", type.ToString());
        entry.Add("use_boost", useBoost);
        entry.Add("use_turns", useTurns);
        entry.Add("turns_count", turnsCount);
        entry.Add("stars", stars);
        entry.Add("score", score);
        entry.Add("seconds", seconds);
        entry.Add("match3_self", match3Self);
        entry.Add("match3_all", match3All);
        Write(entry);
    }

    public static void AddTransactionBuy(int levelId, TransactionType type, int itemId, int price, string comment)
    {
        JObject entry = CreateEntry("buy");
        entry.Add("level", levelId);
        entry.Add("transaction", type.ToString());
        entry.Add("item_id", itemId);
        entry.Add("price", price);
        entry.Add("comment", comment);
        Write(entry);
    }

    /// <summary>
    /// A gift of boosts (boostId) or, with boostId 0, of money.
    /// </summary>
    public static void AddTransactionGifts(TransactionType type, int boostId, int count)
    {
        JObject entry = CreateEntry("gift");
        entry.Add("transaction", type.ToString());
        entry.Add("boost_id", boostId);
        entry.Add("count", count);
        Write(entry);
    }

    public static void AddTransactionMarketClick()
    {
        Write(CreateEntry("market_click"));
    }

    public static void AddTransactionBulbulatorStepClick(int step)
    {
        JObject entry = CreateEntry("bulbulyator_step_click");
        entry.Add("step", step);
        Write(entry);
    }

    /// <summary>
    /// Sends what the log file at path holds; the file is emptied only when the server answers.
    /// </summary>
    public static void CheckFileReadAndSendLogs(string path)
    {
        if (!FileManager.GetFileExists(path))
        {
            return;
        }
        string[] lines = File.ReadAllLines(path);
        if (lines.Length == 0)
        {
            return;
        }
        JArray logs = new JArray();
        foreach (string line in lines)
        {
            if (line.Length > 0)
            {
                logs.Add(JToken.Parse(line));
            }
        }

        Main.instance.server.SetServerType(ServerType.SERVER_TYPE_SOCIAL);
        Query q = new Query();
        q.Add("method", "mobile_log");
        q.Add("action", "add");
        q.Add("uid", UserData.instance.uid);
        q.Add("logs", logs.ToString(Formatting.None));
        Request.AddRequiredFieids(ref q);
        Main.instance.server.SendRequest(q, (Request.ResponseStatus status, string response) =>
        {
            if (status != Request.ResponseStatus.ERROR)
            {
                // Only the lines that were sent go; lines written meanwhile stay for the next time.
                string[] now = File.ReadAllLines(path);
                string[] rest = new string[Math.Max(0, now.Length - lines.Length)];
                Array.Copy(now, lines.Length, rest, 0, rest.Length);
                File.WriteAllLines(path, rest);
            }
        });
    }

    private static JObject CreateEntry(string name)
    {
        JObject entry = new JObject()
        {
            { "name", name },
            { "time", PFExtension.GetTimestamp() },
            { "session", UserData.instance.SessionID },
        };
        return entry;
    }

    private static void Write(JObject entry)
    {
        File.AppendAllText(FileManager.GetPersistentDataPath() + FILE_NAME, entry.ToString(Formatting.None) + "\n");
    }
}
