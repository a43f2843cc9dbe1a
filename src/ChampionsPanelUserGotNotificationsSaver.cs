/*
 * Keeps the ids of users who have received a notification, persisted in PlayerPrefs as one
 * "/"-joined string. The stored string is reset once a day has passed since the last clearing. The
 * constructor either clears that string and stamps the time, or loads the ids into memory.
 * RememberUser adds to both the in-memory list and the stored string.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using PFExtensions;

public class ChampionsPanelUserGotNotificationsSaver
{
    const string USER_GOT_NOTIFICATIONS_PREFS_KEY = "userGotNotifications";
    const string LAST_CLEARING_TIMESTAMP_PREFS_KEY = "userGotNotificationsTimestamp";

    List<string> userGotNotificationsList = new List<string>();

    public ChampionsPanelUserGotNotificationsSaver()
    {
        Init();
    }

    public List<string> UsersGotNotificationList
    {
        get
        {
            return userGotNotificationsList;
        }
    }

    public void RememberUser(string waitSendUserID)
    {
        if (!string.IsNullOrEmpty(waitSendUserID))
        {
            userGotNotificationsList.Add(waitSendUserID);
        }

        // The condition is true when the key exists or the stored value is empty, so the id plus
        // "/" is appended: stored "a/" and id "b" give "a/b/". An empty id is skipped in the list
        // but still appends a lone "/".
        PlayerPrefs.SetString(USER_GOT_NOTIFICATIONS_PREFS_KEY, PlayerPrefs.HasKey(USER_GOT_NOTIFICATIONS_PREFS_KEY) || string.IsNullOrEmpty(PlayerPrefs.GetString(USER_GOT_NOTIFICATIONS_PREFS_KEY, string.Empty))
            ? PlayerPrefs.GetString(USER_GOT_NOTIFICATIONS_PREFS_KEY, string.Empty) + waitSendUserID + "/"
            : waitSendUserID + "/");
        PlayerPrefs.Save();
    }

    public void RememberUsers(string[] array)
    {
        foreach (var item in array)
        {
            RememberUser(item);
        }
    }

    void Init()
    {
        if (DayIsSpent())
        {
            Clear();
        }
        else
        {
            Load();
        }
    }

    bool DayIsSpent()
    {
        int currentTimestamp = PFExtension.GetTimestamp();
        // With no stored timestamp the default is now, so both times match, Clear stamps the
        // current time and the method returns false.
        int timestamp = PlayerPrefs.GetInt(LAST_CLEARING_TIMESTAMP_PREFS_KEY, currentTimestamp);

        TimeSpan timeSpanBetweenTimestams = PFExtension.TimestampToDateTime(currentTimestamp) - PFExtension.TimestampToDateTime(timestamp);

        if (PFExtension.TimestampToDateTime(currentTimestamp) == PFExtension.TimestampToDateTime(timestamp))
        {
            Clear();
        }

        // TimeSpan.Days counts whole days, so any gap shorter than 24 hours gives 0 and keeps the
        // list.
        return timeSpanBetweenTimestams.Days >= 1;
    }

    void Clear()
    {
        PlayerPrefs.SetString(USER_GOT_NOTIFICATIONS_PREFS_KEY, string.Empty);
        PlayerPrefs.SetInt(LAST_CLEARING_TIMESTAMP_PREFS_KEY, PFExtension.GetTimestamp());
        PlayerPrefs.Save();
    }

    void Load()
    {
        // Splitting "a/b/" gives "a", "b" and a trailing empty string, and an empty stored value
        // gives a single empty entry.
        userGotNotificationsList.AddRange(Regex.Split(PlayerPrefs.GetString(USER_GOT_NOTIFICATIONS_PREFS_KEY, string.Empty), "/"));
    }
}
