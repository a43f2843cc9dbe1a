// The stand-ins' settings: one plain "key = value" file read by the host; GAME_<KEY> in the environment
// overrides any value (GAME_SCREEN_WIDTH for screen_width).
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Settings
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void Load(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        public static void Set(string key, string value) => values[key] = value;

        public static string Get(string key, string fallback = "")
        {
            string env = Environment.GetEnvironmentVariable("GAME_" + key.ToUpperInvariant());
            if (env != null) return env;
            return values.TryGetValue(key, out string v) ? v : fallback;
        }

        public static int GetInt(string key, int fallback) => int.TryParse(Get(key), out int v) ? v : fallback;
        public static bool GetBool(string key, bool fallback)
        {
            string v = Get(key).ToLowerInvariant();
            return v == "" ? fallback : v == "true" || v == "1" || v == "on" || v == "yes";
        }
    }
}
