using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MapTests
{
    static GameServer.StandInServer server;

    /// <summary>
    /// The game started on its own data folder and taken from the start screen to the map, as Play does, by a player who
    /// passed the levels up to passedDot (with 3, 2, 1... stars) and the map's tutorials.
    /// </summary>
    static void PlayToMap(int passedDot)
    {
        Engine.Reset();
        GameRun.NewApp();
        string dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Settings.Set("resources_path", Path.Combine(dir, "src", "Resources"));
        Settings.Set("data_path", Path.Combine(Path.GetTempPath(), "map-tests-" + Guid.NewGuid().ToString("N")));
        PlayerPrefs.Reload();
        UserData.instance.Init();
        server?.Dispose();
        // A free port of its own, so runs in other worktrees on this machine don't answer for it.
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        server = GameServer.StandInServer.Start(port, Path.Combine(Settings.Get("data_path"), "server"), Settings.Get("resources_path"));
        GameServer.HostMap.Install("*.gamehost.example", "http://127.0.0.1:" + port + "/", true);
        Engine.LoadSceneNow("Boot");
        Wait(12f);

        for (int dot = 1; dot <= passedDot; dot++)
        {
            LevelLibItem level = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, dot);
            UserData.instance.levelStatistics.AddCompletionResult(level, level.gradingPoints[Math.Max(0, 2 - (dot - 1) % 3)]);
        }
        UserData.instance.tutorial.PassScenario(1);
        UserData.instance.tutorial.PassScenario(100500);

        Tap("UI Root/StartScene/ui/playBtn");
        Wait(3f);
    }

    static void Wait(float seconds)
    {
        float until = Time.time + seconds;
        while (Time.time < until)
        {
            Engine.Frame();
        }
    }

    /// <summary>A touch on the object, as the console sends it.</summary>
    static void Tap(string path)
    {
        GameConsole.Execute("tap " + path, TextWriter.Null);
    }

    [Fact]
    public void TheMapOpensAtTheCurrentLevelWithAPillowForEachLevelOfItsMap()
    {
        PlayToMap(3);

        Pillow[] pillows = GameObject.Find("MapScene(Clone)/PillowsAndDots/Pillows").GetComponentsInChildren<Pillow>(true);
        int[] mapLevels = ZoneLibrary.instance.GetItem(1).levels.ToArray();
        Assert.Equal(mapLevels.OrderBy(id => id), pillows.Select(p => p.level.id).OrderBy(id => id));

        Pillow current = pillows.Single(p => p.level.id == 4);
        Assert.Equal(current.transform.localPosition.y, GameObject.Find("MapScene(Clone)/currentLevelLabel").transform.localPosition.y);
        Assert.Equal(current.transform.localPosition.y, GlobalSceneManager.instance.mainCamera.transform.localPosition.y, 0);
        Assert.True(pillows.Single(p => p.level.id == 1).transform.Find("star3").gameObject.activeSelf);
        Assert.False(pillows.Single(p => p.level.id == 2).transform.Find("star3").gameObject.activeSelf);
    }

    [Fact]
    public void OnlyAnOpenLevelOpensTheStartLevelWindow()
    {
        PlayToMap(3);
        Transform panel = GameObject.FindGameObjectWithTag("MainUI").transform.Find("Panel");

        Tap("pillow [5]");
        Assert.Empty(panel.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("WindowStartLevel")));

        Tap("pillow [4]");
        Assert.Single(panel.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("WindowStartLevel")));
    }

    [Fact]
    public void AfterAWinTheCurrentLevelMarkLeapsToTheNextLevel()
    {
        PlayToMap(3);
        Tap("pillow [4]");
        Wait(2f);
        Tap("UI Root/Panel/WindowStartLevel(Clone)/buttonsController/playBtn");
        Wait(6f);
        GameConsole.Execute("call Level/playPanel Win", TextWriter.Null);
        Wait(5f);
        Tap("UI Root/Panel/WindowLevelWin(Clone)/mainPartButtonsController/closeBtn");

        // The mark is seen on the won level's pillow before it lands on the next one.
        bool seenOnWon = false;
        for (float until = Time.time + 6f; Time.time < until; Engine.Frame())
        {
            GameObject mark = GameObject.Find("MapScene(Clone)/currentLevelLabel"), won = GameObject.Find("pillow [4]");
            seenOnWon |= mark != null && won != null && mark.transform.localPosition == won.transform.localPosition;
        }
        Assert.True(seenOnWon);
        Assert.Equal(GameObject.Find("pillow [5]").transform.localPosition, GameObject.Find("MapScene(Clone)/currentLevelLabel").transform.localPosition);
        Assert.Equal(5, UserData.instance.iLastLevelOpenedFromMap);
    }

    [Theory]
    [InlineData(3, 9)]
    [InlineData(9, 10)]
    public void TheNextMapButtonLeadsToThePlayersLevelOnTheNextMapOrItsFirst(int passedDot, int levelShown)
    {
        PlayToMap(passedDot);
        if (passedDot >= 8)
        {
            GlobalSceneManager.instance.ShowMap(1);
            Wait(3f);
        }
        Assert.Null(GameObject.Find("nextMapBtn"));

        GameConsole.Execute("drag MapScene(Clone) 0 -300", TextWriter.Null);
        Wait(1.5f);
        Tap("nextMapBtn");
        Wait(3f);

        Assert.Equal(2, MapScene.instance.currentZone.id);
        Assert.Equal(levelShown, MapScene.toLevelId);
    }
}
