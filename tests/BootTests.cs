using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    /// <summary>
    /// A device as the host's settings describe it, with a data folder of its own and the network on or off.
    /// </summary>
    public static void NewDevice(bool network)
    {
        Engine.Reset();
        string dir = Directory.GetCurrentDirectory();
        // Climbs from the working directory to the folder holding Game.sln, so the host settings
        // and resources are found wherever the test runner starts.
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Settings.Load(Path.Combine(dir, "host", "settings.ini"));
        Settings.Set("resources_path", Path.Combine(dir, "src", "Resources"));
        // A new GUID-named temp folder each time, so every device starts with no saved data of its
        // own.
        Settings.Set("data_path", Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid().ToString("N")));
        Settings.Set("network", network ? "true" : "false");
        // Prefs are read again once the data folder has changed.
        PlayerPrefs.Reload();
    }

    /// <summary>
    /// The game server stand-in on its own port, with the game's server names sent to it.
    /// </summary>
    static GameServer.StandInServer StartServer(int port)
    {
        GameServer.HostMap.Install("*.gamehost.example", "http://127.0.0.1:" + port + "/", Settings.GetBool("network", true));
        return GameServer.StandInServer.Start(port, Path.Combine(Settings.Get("data_path"), "server"), Settings.Get("resources_path"));
    }

    /// <summary>
    /// Frames until the condition holds (answers over HTTP come in real time, so each frame waits a little).
    /// </summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 30f)
    {
        // The deadline is measured in engine time. For example, with Time.time at 2 and the
        // default 30 seconds, frames stop at 32.
        float until = Time.time + seconds;
        // A requested quit also ends the loop, so a game that exits does not spin until the
        // deadline.
        while (!condition() && Time.time < until && !Engine.QuitRequested)
        {
            Engine.Frame();
            Thread.Sleep(2);
        }
        // The condition is checked once more, so one that becomes true on the last frame still
        // counts.
        return condition();
    }

    /// <summary>
    /// The app started (again) on the device: the boot scene, run until the loading is over.
    /// </summary>
    public static void Launch()
    {
        Engine.Reset();
        PlayerPrefs.Reload();
        Engine.LoadSceneNow("Boot");
        // Loading counts as over when the manager's load flag clears or the active scene is no
        // longer Boot.
        Assert.True(RunUntil(() => !GlobalSceneManager.instance.isLoad || SceneManager.GetActiveScene().name != "Boot"));
    }

    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    static void AssertStartScreen()
    {
        Assert.True(RunUntil(() => GameObject.Find("UI Root/StartScene/ui/startUI") != null));
        Assert.Null(GameObject.Find("UI Root/StartScene/ui/loadUI"));
        Assert.True(GlobalSceneManager.instance.IsStartScene());
        Assert.Equal("100%", Text("UI Root/StartScene/progressCountLabel"));
        Assert.Equal(LocaleManager.instance.GetItem("login-to-social-network-later"), Text("UI Root/StartScene/ui/playBtnLabel"));
    }

    [Fact]
    public void TheLoadingChainReachesTheStartScreen()
    {
        NewDevice(true);
        // The port was free when it was picked; the server binds it straight away.
        using (StartServer(GameRun.FreePort()))
        {
            Launch();

            AssertStartScreen();
            Assert.True(PlatformFB.isInit);
            Assert.True(IAPManager.Instance.IsInitialized());
            Assert.True(UserData.instance.isCloudChainInited);
        }
    }

    [Fact]
    public void WithoutNetworkTheChainSkipsTheServicesAndStillReachesTheStartScreen()
    {
        NewDevice(false);
        // The flag is static and can still be true from an earlier test, so it is cleared first;
        // the assert below can then show that this launch did not set it.
        PlatformFB.isInit = false;

        Launch();

        AssertStartScreen();
        Assert.False(PlatformFB.isInit);
        // Even offline, the chain records which platform the player is on.
        Assert.True(PlayerPrefs.HasKey(UserDataManager.CurrentPlatform));
    }

    [Fact]
    public void APlayerSignedInGoesStraightToTheMapOnTheNextStart()
    {
        NewDevice(true);
        using (StartServer(GameRun.FreePort()))
        {
            Launch();
            // A development build, whose log the game writes.
            Settings.Set("debug_build", "true");
            // Standard error is captured while the game logs, and the finally block always
            // restores the previous writer.
            var log = new StringWriter();
            TextWriter error = Console.Error;
            Console.SetError(log);
            try
            {
                GameConsole.Execute("tap UI Root/StartScene/ui/socialBtn", TextWriter.Null);
                Assert.True(RunUntil(() => GlobalSceneManager.instance.IsMapScene()));
            }
            finally { Console.SetError(error); }
            Assert.True(SettingsManager.IsSynchronized());
            // The session's access token stays out of the log.
            Assert.DoesNotContain(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, log.ToString());

            Launch();

            // The second start uses a shorter five-second limit, because the signed-in player
            // should skip the start screen.
            Assert.True(RunUntil(() => GlobalSceneManager.instance.IsMapScene(), 5f));
        }
    }

    [Fact]
    public void ASignInThatTheViralitySwitchRefusesHidesTheLoadingAndFreesTheButton()
    {
        using var game = new GameRun();
        // The switch is turned off after boot, so only the sign-in tap meets it.
        Controls.instance.isOnVirality = false;

        game.Run("tap UI Root/StartScene/ui/socialBtn", "wait 3");

        Assert.Null(Engine.Find("UI Root/Panel/WindowLoading(Clone)"));
        Assert.True(Engine.Find("UI Root/StartScene/ui/socialBtn").GetComponent<Collider>().enabled);
        Assert.False(Main.instance.saveBlock);
    }

    [Fact]
    public void AServerAskingForANewerAppStopsTheLoadingAndEscapeQuits()
    {
        NewDevice(true);
        // The responder thread captures this variable, so changing it later alters every answer
        // after that point.
        string version = "9.0";
        string address = "http://127.0.0.1:" + GameRun.FreePort() + "/";
        var server = new HttpListener();
        server.Prefixes.Add(address);
        server.Start();
        new Thread(() =>
        {
            try
            {
                // The loop ends when Stop makes GetContext throw HttpListenerException, which the
                // catch below swallows.
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("{\"response\":{\"data\":{\"version\":\"" + version + "\"}}}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        }) { IsBackground = true }.Start();
        GameServer.HostMap.Install("*.gamehost.example", address, true);
        try
        {
            // The Boot scene loads directly here, because NewDevice has already reset the engine.
            Engine.LoadSceneNow("Boot");
            Assert.True(RunUntil(() => GameObject.Find("UI Root/Panel/WindowInfo(Clone)") != null));
            Assert.True(AppVersionChecker.IsAppNeedUpdate);
            Assert.True(GlobalSceneManager.instance.isLoad);
            // The localized title and description of the update notice.
            Assert.Equal("Внимание", Text("WindowInfo(Clone)/titleLabel"));
            Assert.Equal("Вышла новая версия игры. Обнови игру, чтобы продолжить.", Text("WindowInfo(Clone)/descriptionLabel"));

            GameConsole.Execute("key escape", TextWriter.Null);

            Assert.True(Engine.QuitRequested);

            // The server asking for this very version: the loading goes on.
            version = Settings.Get("app_version");
            Launch();
            Assert.False(AppVersionChecker.IsAppNeedUpdate);
        }
        finally
        {
            server.Stop();
        }
    }
}
