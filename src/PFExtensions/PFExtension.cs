using System;
using System.Collections.Generic;
using UnityEngine;

namespace PFExtensions
{
    /// <summary>
    /// Time helpers (Unix seconds, UTC) and small extensions used across the game.
    /// </summary>
    public static class PFExtension
    {
        public const int secondsInDay = 60 * 60 * 24;

        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The device clock as Unix seconds.
        /// </summary>
        public static int GetTimestamp()
        {
            return DateTime.UtcNow.GetTimestamp();
        }

        public static int GetTimestamp(this DateTime date)
        {
            return (int)(date.ToUniversalTime() - epoch).TotalSeconds;
        }

        /// <summary>
        /// The device clock read by .NET rather than through a native plugin.
        /// </summary>
        public static long GetNonPluginLocalTimestamp()
        {
            return (long)(DateTime.UtcNow - epoch).TotalSeconds;
        }

        public static DateTime TimestampToDateTime(int timestamp)
        {
            return epoch.AddSeconds(timestamp);
        }

        public static DateTime TimestampToDate(this int timestamp)
        {
            return TimestampToDateTime(timestamp);
        }

        /// <summary>
        /// "HH:MM:SS" with the parts asked for, each two digits. Without hours the minutes hold
        /// the whole hours too, e.g. 3725 s without hours is "62:05".
        /// </summary>
        public static string SecondsToTime(this int seconds, bool showHours = false, bool showMinutes = true, bool showSeconds = true)
        {
            seconds = Mathf.Max(0, seconds);
            List<string> parts = new List<string>();
            int rest = seconds;
            if (showHours)
            {
                parts.Add((rest / 3600).ToString("00"));
                rest %= 3600;
            }
            if (showMinutes)
            {
                parts.Add((rest / 60).ToString("00"));
                rest %= 60;
            }
            if (showSeconds)
            {
                parts.Add(rest.ToString("00"));
            }
            return string.Join(":", parts.ToArray());
        }

        /// <summary>
        /// "1d 2h 5m" with the parts asked for; the first part shown holds what the hidden
        /// larger parts would have.
        /// </summary>
        public static string SecondsToTimeWithChars(int seconds, bool showDays, bool showHours, bool showMinutes)
        {
            seconds = Mathf.Max(0, seconds);
            List<string> parts = new List<string>();
            int rest = seconds;
            if (showDays)
            {
                parts.Add(rest / secondsInDay + "d");
                rest %= secondsInDay;
            }
            if (showHours)
            {
                parts.Add(rest / 3600 + "h");
                rest %= 3600;
            }
            if (showMinutes)
            {
                parts.Add(rest / 60 + "m");
            }
            return string.Join(" ", parts.ToArray());
        }

        /// <summary>
        /// A uniformly random element; default(T) for an empty list.
        /// </summary>
        /// <summary>
        /// The value kept between min and max.
        /// </summary>
        public static float ToLimited(this float value, float min, float max)
        {
            return Mathf.Clamp(value, min, max);
        }

        public static T GetRandomElement<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// A random item, each as likely as its weight; null when no item has a positive weight.
        /// </summary>
        public static AdvDropListItem GetRandomElementByWeight(this AdvDropListItem[] items)
        {
            int total = 0;
            foreach (AdvDropListItem item in items)
            {
                total += Mathf.Max(0, item.weight);
            }
            if (total <= 0)
            {
                return null;
            }
            int roll = UnityEngine.Random.Range(0, total);
            foreach (AdvDropListItem item in items)
            {
                roll -= Mathf.Max(0, item.weight);
                if (roll < 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The elements joined by the separator, for logs.
        /// </summary>
        public static string toString<T>(this IEnumerable<T> elements, string separator)
        {
            List<string> parts = new List<string>();
            foreach (T element in elements)
            {
                parts.Add(element == null ? "null" : element.ToString());
            }
            return string.Join(separator, parts.ToArray());
        }
    }
}
