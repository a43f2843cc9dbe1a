// The start: reads the settings, points the engine stand-in at src/Resources, loads the boot scene and runs the
// player loop with the console on standard input and output. It also starts the game server stand-in (unless the
// settings say it runs elsewhere) and points the server names the game's code uses at it. None of the game's logic
// lives here.
using System;
using System.IO;
using System.Reflection;
using StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
        if (root == null) { Console.Error.WriteLine("Game.sln not found above the current folder"); return 1; }
        Directory.SetCurrentDirectory(root);
        Settings.Load(args.Length > 0 ? args[0] : Path.Combine("host", "settings.ini"));
        using GameServer.StandInServer server = StartGameServer();
        Assembly.Load("Game");
        Engine.LoadSceneNow(Settings.Get("boot_scene", "Boot"));
        GameConsole.Run(Console.In, Console.Out);
        return 0;
    }

    /// <summary>
    /// The game server stand-in on 127.0.0.1:server_port, in this process unless server_start is false; the host names
    /// in server_hosts then lead to it.
    /// </summary>
    static GameServer.StandInServer StartGameServer()
    {
        int port = Settings.GetInt("server_port", 8931);
        GameServer.StandInServer server = null;
        if (Settings.GetBool("server_start", true))
        {
            server = GameServer.StandInServer.Start(port, Settings.Get("server_data_path", "data/server"), Settings.Get("resources_path", "src/Resources"));
            server.AppVersion = Settings.Get("server_app_version", "1.0");
            server.Country = Settings.Get("server_country", "");
        }
        GameServer.HostMap.Install(Settings.Get("server_hosts", "*.gamehost.example"), "http://127.0.0.1:" + port + "/", Settings.GetBool("network", true));
        return server;
    }

    static string FindRoot(string dir)
    {
        for (; dir != null; dir = Path.GetDirectoryName(dir))
            if (File.Exists(Path.Combine(dir, "Game.sln"))) return dir;
        return null;
    }
}
