using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;


/// <summary>
/// The whole game as the host starts it: the host's settings, a fresh data folder, the game server stand-in in this
/// process on a port of its own, the boot scene; commands go through the console.
/// </summary>
public sealed class GameRun : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
    public readonly int Port;
    readonly GameServer.StandInServer server;

    public GameRun(bool signIn = false)
    {
        Engine.Reset();
        NewApp();
        string root = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root);
        Settings.Load(Path.Combine(root, "host", "settings.ini"));
        Settings.Set("data_path", DataPath);
        Settings.Set("resources_path", Path.Combine(root, "src", "Resources"));
        PlayerPrefs.Reload();
        Port = FreePort();
        server = GameServer.StandInServer.Start(Port, Path.Combine(DataPath, "server"), Settings.Get("resources_path"));
        GameServer.HostMap.Install(Settings.Get("server_hosts"), "http://127.0.0.1:" + Port + "/", true);
        Engine.LoadSceneNow("Boot");
        Run("wait 10");
        if (signIn) Run("tap UI Root/StartScene/ui/socialBtn", "wait 8");
    }

    /// <summary>The app quits and starts again on the same data folder and server: the start screen, or the map for a signed-in player.</summary>
    public void Restart()
    {
        Engine.Reset();
        NewApp();
        Engine.LoadSceneNow("Boot");
        Run("wait 10");
    }

    /// <summary>Console commands; what they print.</summary>
    public string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines) GameConsole.Execute(line, output);
        return output.ToString();
    }

    /// <summary>A request to the server stand-in, as another player's game would send it.</summary>
    public JToken Send(string query)
    {
        using var http = new HttpClient();
        return JToken.Parse(http.GetStringAsync("http://127.0.0.1:" + Port + "/?" + query).Result);
    }

    /// <summary>The gifts and life requests the server stand-in holds.</summary>
    public JArray Gifts => (JArray)JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "server", "store.json")))["gifts"];

    public static GameObject[] Children(string path) =>
        Enumerable.Range(0, Engine.Find(path).transform.childCount).Select(i => Engine.Find(path).transform.GetChild(i).gameObject).ToArray();

    public void Dispose()
    {
        Engine.Reset();
        server.Dispose();
    }

    /// <summary>A port on this machine that nothing listens on now.</summary>
    public static int FreePort()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return port;
    }

    /// <summary>
    /// The player's data, the offer and ad managers, the friends, the tutorial cat's state and the feedback flag live as
    /// long as the app; each test starts a new app.
    /// </summary>
    public static void NewApp()
    {
        foreach ((Type type, string field) in new[] { (typeof(SaleManager), "_instance"), (typeof(AdvertisementManager), "_instance"), (typeof(AppodealController), "_instance"), (typeof(AppodealController), "_created") })
        {
            FieldInfo f = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
            f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
        }
        UserData.instance.Init();
        FriendsManager.Clear();
        TutorialCatAnimationSlide.catOpened = false;
        TutorialController.CanToShowCat = false;
        TutorialController.instance.Clear();
        Main.feedBackShow = false;
    }
}
