using System.IO;
using System.Linq;
using Garmerel.Native.Crossplatform;
using GameServer;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// A first start on an empty data folder, as the host makes it: the game server stand-in on a port of its own (none
    /// when serverUp is false: the port then answers nothing), its data and resources folders, the Facebook stand-in's
    /// account. The boot scene is loaded but no frame has run.
    /// </summary>
    static (StandInServer server, string serverData) Start(string resourcesPath, bool serverUp = true)
    {
        Engine.Reset();
        string root = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(root, "Game.sln")))
        {
            root = Path.GetDirectoryName(root);
        }
        string dataPath = Path.Combine(Path.GetTempPath(), "server-tests-" + System.Guid.NewGuid().ToString("N"));
        Settings.Load(Path.Combine(root, "host", "settings.ini"));
        Settings.Set("resources_path", Path.Combine(root, "src", "Resources"));
        Settings.Set("data_path", dataPath);
        Settings.Set("fb_user", "100001:Ivan:Petrov:male:05/14/1990:Russia, Moscow");
        Settings.Set("fb_friends", "100002:Anna:Smirnova:female:true;100003:Oleg:Ivanov:male:true;100004:Maria:Kuznetsova:female:false");
        PlayerPrefs.Reload();

        int port = GameRun.FreePort();
        string serverData = Path.Combine(dataPath, "server");
        StandInServer server = serverUp ? StandInServer.Start(port, serverData, resourcesPath ?? Settings.Get("resources_path")) : null;
        HostMap.Install("*.gamehost.example", "http://127.0.0.1:" + port + "/", true);
        return (server, serverData);
    }

    /// <summary>Runs the boot scene's loading chain until the start screen shows (at most 30 s of game time).</summary>
    static void Load()
    {
        Engine.LoadSceneNow("Boot");
        for (int i = 0; i < 900 && GlobalSceneManager.instance.isLoad; i++)
        {
            Engine.Frame();
        }
        Assert.False(GlobalSceneManager.instance.isLoad);
    }

    [Fact]
    public void TheSyncStoresThePlayerAndItsLibraryAddressIsLoaded()
    {
        // The server serves a library of its own, so the game's rules change only if it loads what lib_url names.
        string served = Path.Combine(Path.GetTempPath(), "server-tests-lib-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(served);
        (StandInServer server, string serverData) = Start(served);
        JObject library = JObject.Parse(File.ReadAllText(Path.Combine(Settings.Get("resources_path"), "library.json")));
        library["controls"]["shellHitScore"] = 77;
        File.WriteAllText(Path.Combine(served, "library.json"), library.ToString());
        using (server)
        {
            Load();
        }

        JObject user = (JObject)((JObject)JObject.Parse(File.ReadAllText(Path.Combine(serverData, "store.json")))["users"])
            .Properties().Single().Value;
        Assert.Equal(SharedPrefs.UniqueId, (string)user["device_id"]);
        Assert.Equal((string)user["uid"], UserData.instance.uid);
        Assert.Equal(77, Controls.instance.shellHitScore);
    }

    [Fact]
    public void SigningInWithFacebookFillsTheProfileAndTheAppFriends()
    {
        (StandInServer server, string serverData) = Start(null);
        using (server)
        {
            Load();
            GameConsole.Execute("tap UI Root/StartScene/ui/socialBtn", TextWriter.Null);
            for (int i = 0; i < 60; i++)
            {
                Engine.Frame();
            }
        }

        Assert.Equal(("100001", "Ivan", "Petrov", "male"), (UserData.instance.socialID, UserData.instance.firstName, UserData.instance.lastName, UserData.instance.sex));
        Assert.Equal(new[] { "Anna", "Oleg" }, FriendsManager.appFriendsList.Select(friend => friend.FirstName));
        JToken stored = JObject.Parse(File.ReadAllText(Path.Combine(serverData, "store.json")))["users"]["pid:100001"];
        Assert.Equal(new[] { "100002", "100003" }, stored["app_friends"].Select(id => (string)id));
    }

    [Fact]
    public void AWonLevelOfASignedInPlayerReachesItsFriendsTop()
    {
        // A new player who signs in is taken to the first level.
        using var game = new GameRun(signIn: true);

        game.Run("call Level/playPanel Win", "wait 4");

        JToken top = game.Send("method=mobile_contacts&action=top&pid=100002&level=1&pids=100001")["response"]["data"];
        Assert.Equal(("100001", LevelScene.levelData.score), ((string)top.Single()["pid"], (int)top.Single()["point"]));
    }

    [Fact]
    public void WithTheServerDownTheLocalSaveIsKept()
    {
        Start(null, serverUp: false);
        UserData.instance.Init();
        UserData.instance.money.AddCount("currency2", 40);
        UserData.instance.Save(true);

        Load();

        Assert.Equal(40, UserData.instance.money.GetCount("currency2"));
        Assert.Equal(string.Empty, UserData.instance.uid);
    }
}
