// Runs the game server stand-in on its own (when the host's setting server_start is false):
//     dotnet run --project stubs/GameServer [settings.ini]
// It reads server_port, server_data_path and resources_path from the host's settings file (GAME_<KEY> in the
// environment overrides each) and answers until its standard input ends.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = new Dictionary<string, string>();
            string path = args.Length > 0 ? args[0] : Path.Combine("host", "settings.ini");
            if (File.Exists(path))
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || eq < 0) continue;
                    settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            string Get(string key, string fallback) =>
                Environment.GetEnvironmentVariable("GAME_" + key.ToUpperInvariant())
                ?? (settings.TryGetValue(key, out string v) ? v : fallback);

            int port = int.Parse(Get("server_port", "8931"));
            using (StandInServer server = StandInServer.Start(port, Get("server_data_path", "data/server"), Get("resources_path", "src/Resources")))
            {
                server.AppVersion = Get("server_app_version", "1.0");
                server.Country = Get("server_country", "");
                Console.WriteLine("GameServer listening on " + server.Address);
                while (Console.In.ReadLine() != null) { }
            }
            return 0;
        }
    }
}
