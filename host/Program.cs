// The start: reads the settings, points the engine stand-in at src/Resources, loads the boot scene and runs the
// player loop with the console on standard input and output. None of the game's logic lives here.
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
        Assembly.Load("Game");
        Engine.LoadSceneNow(Settings.Get("boot_scene", "Boot"));
        GameConsole.Run(Console.In, Console.Out);
        return 0;
    }

    static string FindRoot(string dir)
    {
        for (; dir != null; dir = Path.GetDirectoryName(dir))
            if (File.Exists(Path.Combine(dir, "Game.sln"))) return dir;
        return null;
    }
}
