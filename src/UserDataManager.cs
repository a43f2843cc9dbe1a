using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Where UserData is saved: one PlayerPrefs entry per account, keyed "userdata_PLATFORM_ID", and
/// what a sync sends the server from the save of a given account.
/// </summary>
public static class UserDataManager
{
    /// <summary>
    /// The PlayerPrefs key of the signed-in account's save.
    /// </summary>
    public static string CurrentPlatform
    {
        get { return GetKey(SettingsManager.GetPlatform(), SettingsManager.GetId()); }
    }

    public static bool HasLocalCopy
    {
        get { return PlayerPrefs.HasKey(CurrentPlatform); }
    }

    private static string GetKey(string platform, string id)
    {
        return "userdata_" + platform + "_" + id;
    }

    /// <summary>
    /// Null when the account has no save.
    /// </summary>
    private static JToken GetSave(string platform, string id)
    {
        string saved = PlayerPrefs.GetString(GetKey(platform, id));
        return string.IsNullOrEmpty(saved) ? null : JToken.Parse(saved);
    }

    /// <summary>
    /// The saved count of the first currency; 0 without a save.
    /// </summary>
    public static int GetMoneyToAuthorizeFromJson(string platform, string id)
    {
        JToken save = GetSave(platform, id);
        if (save == null || save["money"] == null || save["money"][CurrencyLibrary.CURRENCY[0]] == null)
        {
            return 0;
        }
        return Convert.ToInt32(save["money"][CurrencyLibrary.CURRENCY[0]]);
    }

    /// <summary>
    /// The saved level statistics in the server's form; "[]" without a save.
    /// </summary>
    public static string GetLevelStatisticToAuthorizeFromJson(string platform, string id)
    {
        JToken save = GetSave(platform, id);
        LevelStatisticsData statistics = new LevelStatisticsData();
        if (save != null && save["levelStatistics"] != null)
        {
            statistics.LoadFromSave(save["levelStatistics"]);
        }
        return statistics.ToAuthorizeJson();
    }

    /// <summary>
    /// The saved current level; "1" without a save.
    /// </summary>
    public static string GetCurrentLevel(string platform, string id)
    {
        JToken save = GetSave(platform, id);
        if (save == null || save["levelStatistics"] == null)
        {
            return "1";
        }
        return Convert.ToString(save["levelStatistics"]["currentLevel"]);
    }

    /// <summary>
    /// Gifts to and from friends are open to players registered up to Controls'
    /// registerDateForFreebie; 0 there opens them to everyone.
    /// </summary>
    public static bool CheckFreebieRegisterDate()
    {
        int lastDate = Controls.instance.registerDateForFreebie;
        return lastDate == 0 || UserData.instance.registerDate <= lastDate;
    }
}
