/*
 * Gives DateTime, int and IList the timestamp, time-text and random-pick helpers as extension
 * methods. Each passes its arguments straight through with no checks of its own.
 */
using System;
using System.Collections.Generic;
using PFExtensions;

namespace DorbeVans
{
    /// <summary>
    /// The older home of the time helpers; each one answers as its PFExtension namesake.
    /// </summary>
    public static class DorbeVan
    {
        public static int GetTimestamp()
        {
            return PFExtension.GetTimestamp();
        }

        public static int GetTimestamp(this DateTime date)
        {
            return PFExtension.GetTimestamp(date);
        }

        public static DateTime TimestampToDate(this int timestamp)
        {
            return PFExtension.TimestampToDateTime(timestamp);
        }

        /// <summary>
        /// The show flags pass through as given. By default the text has minutes and seconds but no
        /// hours.
        /// </summary>
        public static string SecondsToTime(this int seconds, bool showHours = false, bool showMinutes = true, bool showSeconds = true)
        {
            return PFExtension.SecondsToTime(seconds, showHours, showMinutes, showSeconds);
        }

        public static T GetRandomElement<T>(this IList<T> list)
        {
            return PFExtension.GetRandomElement(list);
        }
    }
}
